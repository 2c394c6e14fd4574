// Plain stand-in for the phone's native SDK bridge (store rating, photo saving and sharing, photo permission,
// rewarded video, ad-removal and full-version purchase). It answers as an unpaid desktop:
// IsAdRemovedByIAP is false, BuyFullVersion answers false and ShowRewardVideo answers false (no video completes)
// unless a test itself sets purchaseSucceeds / rewardVideoGranted / IsAdRemovedByIAP. The photo permission is
// granted (OnPermissionAction(true)), as on a desktop. SaveImage writes the bytes to
// Application.persistentDataPath/<album>/photo_<n>.jpg and raises OnImageSaveSuccessed (OnImageSaveFailed if the
// write fails). Sharing has no service here: the request is recorded and OnShareDidFailed is raised.
// popAlertDialog logs its text. Created on first use as a DontDestroyOnLoad object (fresh after EngineHost.Reset).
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
                s_instance.sharePlugin = new SharePlugin(s_instance);
            }
            return s_instance;
        }
    }

    public bool IsAdRemovedByIAP;
    /// <summary>Test knobs: nothing but a test sets them.</summary>
    public bool rewardVideoGranted, purchaseSucceeds;
    /// <summary>Record of what was asked.</summary>
    public int rewardVideoCount, purchaseCount, permissionCount;

    public InternalSDK internalSDk = new InternalSDK();
    public SharePlugin sharePlugin;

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

    internal void Raise(bool saved, bool ok)
    {
        Action a = saved ? (ok ? OnImageSaveSuccessed : OnImageSaveFailed) : (ok ? OnShareDidSuccessed : OnShareDidFailed);
        if (a != null) a();
    }
}

/// <summary>Native dialogs and the store page.</summary>
public class InternalSDK
{
    public int rateUsCount;
    public string lastAlert;

    public void rateUs() { rateUsCount++; }

    public void popAlertDialog(string text)
    {
        lastAlert = text;
        Debug.Log("Alert: " + text);
    }
}

/// <summary>Photo album and social sharing.</summary>
public class SharePlugin
{
    readonly PluginManager m_owner;
    public string lastSavedPath;
    /// <summary>"Facebook|Twitter|Email: text | imagePath" of the last share asked.</summary>
    public string lastShared;

    public SharePlugin(PluginManager owner) { m_owner = owner; }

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
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
        {
            ok = false;
        }
        m_owner.Raise(true, ok);
    }

    public void ShareToFacebook(string text, string imagePath) { Share("Facebook: " + text, imagePath); }
    public void ShareToTwitter(string text, string imagePath) { Share("Twitter: " + text, imagePath); }
    public void ShareToEmail(string subject, string body, string imagePath) { Share("Email: " + subject + " / " + body, imagePath); }

    void Share(string what, string imagePath)
    {
        lastShared = what + " | " + imagePath;
        m_owner.Raise(false, false);
    }
}
