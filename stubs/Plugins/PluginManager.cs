// Plain stand-in for the phone's native SDK bridge. It answers as an unpaid desktop: no ad removal, purchase or video
// reward unless a test sets IsAdRemovedByIAP / purchaseSucceeds / rewardVideoGranted; the photo permission is granted.
// SaveImage writes persistentDataPath/<album>/photo_<n>.jpg; sharing has no service here, so it is recorded and fails.
using System;
using System.IO;
using UnityEngine;

public class PluginManager : MonoBehaviour
{
    static PluginManager s_instance;

    public static PluginManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("PluginManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<PluginManager>();
            }
            return s_instance;
        }
    }

    public bool IsAdRemovedByIAP;
    public bool rewardVideoGranted, purchaseSucceeds;
    public int rewardVideoCount, purchaseCount, permissionCount;

    public InternalSDK internalSDk = new InternalSDK();
    public SharePlugin sharePlugin = new SharePlugin();

    public event Action OnImageSaveSuccessed, OnImageSaveFailed, OnShareDidSuccessed, OnShareDidFailed;
    public Action<bool> OnPermissionAction;

    public void RequestPermission()
    {
        permissionCount++;
        if (OnPermissionAction != null) OnPermissionAction(true);
    }

    public void ShowRewardVideo(Action<bool> onFinished)
    {
        rewardVideoCount++;
        if (onFinished != null) onFinished(rewardVideoGranted);
    }

    public void BuyFullVersion(Action<bool> onResult)
    {
        purchaseCount++;
        if (onResult != null) onResult(purchaseSucceeds);
    }

    internal void ImageSaved(bool ok)
    {
        Action a = ok ? OnImageSaveSuccessed : OnImageSaveFailed;
        if (a != null) a();
    }

    internal void ShareFailed()
    {
        if (OnShareDidFailed != null) OnShareDidFailed();
    }
}

public class InternalSDK
{
    public int rateUsCount;

    public void rateUs() { rateUsCount++; }

    public void popAlertDialog(string text) { Debug.Log("Alert: " + text); }
}

public class SharePlugin
{
    public string lastSavedPath;
    /// <summary>"Facebook|Twitter|Email: text | imagePath" of the last share asked.</summary>
    public string lastShared;

    public void SaveImage(string album, byte[] data, int length)
    {
        bool ok = true;
        try
        {
            string dir = Path.Combine(Application.persistentDataPath, album);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "photo_" + (Directory.GetFiles(dir).Length + 1) + ".jpg");
            using (var f = File.Create(path)) f.Write(data, 0, length);
            lastSavedPath = path;
        }
        catch (Exception)
        {
            ok = false;
        }
        PluginManager.Instance.ImageSaved(ok);
    }

    public void ShareToFacebook(string text, string imagePath) { Share("Facebook: " + text, imagePath); }
    public void ShareToTwitter(string text, string imagePath) { Share("Twitter: " + text, imagePath); }
    public void ShareToEmail(string subject, string body, string imagePath) { Share("Email: " + subject + " / " + body, imagePath); }

    void Share(string what, string imagePath)
    {
        lastShared = what + " | " + imagePath;
        PluginManager.Instance.ShareFailed();
    }
}
