using UnityEngine;

/// <summary>
/// Paths for loading files with WWW.
/// </summary>
public static class FileUtil
{
    /// <summary>file:// URL of the StreamingAssets folder, ending in "/".</summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
