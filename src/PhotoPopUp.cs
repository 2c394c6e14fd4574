/*
 * Captures the whole screen into a photo popup, then saves or shares it. Start hides the popup,
 * changes the canvas plane distance, places a logo, waits for rendering, reads the screen into a
 * texture, then restores the scene, fades a white overlay, shows the texture, encodes it as JPEG
 * bytes and writes them to a file. The download button saves those bytes through the plugin after
 * a permission request, and the share buttons pass the file path; each returns early until its
 * data exists. On Android and iOS, plugin result events raise alert dialogs while the popup is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;

public class PhotoPopUp : MonoBehaviour {

    public Image mask;
    public Transform container;
    public RawImage pic;
    public GameObject logoPrefab;
    public GameObject bgObj;

    byte[] m_bytes;
    string m_tempPath;
    Rect m_rect;

    IEnumerator Start () {
        Messenger.DispatchEvent("event_popup");

        // The capture rectangle is the full screen in pixels, so both pictures get the display
        // aspect ratio, e.g. 1920/1080 ≈ 1.78.
        m_rect = new Rect(0,0, Screen.width, Screen.height);
        pic.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;
        bgObj.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;

        // Zero scale keeps the popup itself out of the capture; it returns to full scale after the
        // screen is read.
        transform.localScale = Vector3.zero;

        var canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        // The original distance is kept so it can be restored once the capture is done.
        var distance = canvas.planeDistance;
        canvas.planeDistance = 10000f;
        canvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

        GameObject logo = null;
        logo = Instantiate<GameObject>(logoPrefab);
        logo.transform.position = new Vector3(3000,1000,0);

        // ReadPixels copies what has been rendered, so waiting for the end of frame twice lets the
        // hidden popup, moved canvas and logo reach the rendered image before reading.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        var texture = Capture();

        // The logo exists only for the captured frame.
        if (logo) Destroy(logo.gameObject);
        yield return new WaitForEndOfFrame();

        transform.localScale = Vector3.one;

        canvas.planeDistance = distance;
        canvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

        // A temporary 2048-square image, white by default, sits at the canvas center and fades out
        // over 0.75 seconds after a 0.25 second delay, then destroys itself.
        var go = new GameObject("__temp");
        var mask = go.AddComponent<Image>();
        mask.rectTransform.sizeDelta = new Vector2(2048,2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        mask.DOFade(0f, 0.75f).SetDelay(0.25f).OnComplete(()=>Destroy(go));

        yield return new WaitForSeconds(0.1f);
        
        pic.texture = texture;

        yield return new WaitForSeconds(0.1f);
        // JPEG quality 90; these bytes feed both the save button and the file used for sharing.
        m_bytes = texture.EncodeToJPG(90);
        m_tempPath = SaveToLocal();
    }

    void OnEnable ()
    {
        // Plugin events are wired only on mobile, and OnDisable mirrors this so a disabled or
        // destroyed popup no longer receives them.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
        }
    }

    void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }


    Texture2D Capture()
    {
        // RGB24 without mipmaps, sized to m_rect; ReadPixels needs a rendered frame, which is why
        // Capture runs right after WaitForEndOfFrame, and Apply uploads the pixels so the RawImage
        // can show them.
        var texture = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(m_rect, 0, 0, false);
        texture.Apply();
        return texture;
    }

    public void OnClickClose ()
    {
        // Disabling the component blocks a second close and the share handlers, which check
        // enabled; the popup is destroyed once the mask fade ends, about 0.65 seconds later.
        if (!enabled) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        enabled = false;
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.4f).OnComplete(()=>Destroy(gameObject));
    }

    public void OnClickDown ()
    {
        // Nothing to save until Start has encoded the capture.
        if (m_bytes == null) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // The callback is set before the request so the permission result finds it; a denial
        // raises the failure alert only on Android.
        PluginManager.Instance.OnPermissionAction = (value)=>{
            if (value) PluginManager.Instance.sharePlugin.SaveImage("Newborn Angry Baby", m_bytes, m_bytes.Length);
            else if (Application.platform == RuntimePlatform.Android) OnImageSaveFailed();
        };
        PluginManager.Instance.RequestPermission();
    }

    public void OnClickFB ()
    {
        if (!enabled) return;
        // The path stays null until Start has written the file.
        if (string.IsNullOrEmpty(m_tempPath)) return;
        PluginManager.Instance.sharePlugin.ShareToFacebook(string.Empty, m_tempPath);
    }

    public void OnClickTwitter ()
    {
        if (!enabled) return;
        if (string.IsNullOrEmpty(m_tempPath)) return;
        PluginManager.Instance.sharePlugin.ShareToTwitter("Glitter photo booth selfie fun here to invite you to come!", m_tempPath);
    }

    public void OnClickEmail ()
    {
        if (!enabled) return;
        if (string.IsNullOrEmpty(m_tempPath)) return;
        PluginManager.Instance.sharePlugin.ShareToEmail("Glitter Eyeshadow Photo Booth Day", "Come to join us have fun at the photo booth day!", m_tempPath);
    }

    string SaveToLocal ()
    {
        if (m_bytes != null && m_bytes.Length > 0)
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In the editor the data path ends in the six-character Assets folder, so cutting
                // it places the file in the project folder; on devices the persistent data path is
                // used instead.
                var tempPath = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.png";
                File.WriteAllBytes(tempPath, m_bytes);
                return tempPath;
            }
            else 
            {
                var tempPath = Application.persistentDataPath + "/screenshot.png";
                File.WriteAllBytes(tempPath, m_bytes);
                return tempPath;
            }
        }

        // Null when no bytes were encoded, which the share handlers treat as not ready.
        return null;
    }

    void OnDestroy ()
    {
        // The captured texture is a runtime Unity object and must be destroyed explicitly to free
        // its memory.
        Destroy(pic.texture);
        m_bytes = null;
    }

}
