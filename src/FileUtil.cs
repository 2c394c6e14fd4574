using UnityEngine;

/// <summary>
/// Paths for loading files with WWW: streamingAssetPath is the StreamingAssets folder's file:// URL.
/// </summary>
public static class FileUtil
{
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
