using System;
using System.Collections.Generic;

using UnityEngine;


#region 划痕任务
/// <summary>
/// 划痕任务数据，【任务id -> 格子大小 -> 检测点数据】
/// </summary>
[Serializable]
public class ScribbleCheckData : ScriptableObject
{
    public Vector2 gridSize; //格子大小
    /// <summary>
    /// Positions tested to decide whether the player has scratched an area.
    /// </summary>
    public List<Vector2> checkPoints; //检测点数据
}
#endregion
