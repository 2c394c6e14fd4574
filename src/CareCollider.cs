/*
 * Removes its own game object when it stops overlapping a 2D trigger collider whose object is
 * named LeaveColliderCheak.
 */
using DG.Tweening;
using JigsawPuzzle;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CareCollider :  MonoBehaviour
{

    private void OnTriggerExit2D(Collider2D other)
    {
        //消除屏幕碰撞体,销毁
        if (other.gameObject.name.Equals("LeaveColliderCheak"))
        {
            Destroy(gameObject);
        }
    }
}
