using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the scene pages. Start fills the image caches, sets gamePageInstance and runs Init;
/// OnLoadingRemoved runs when the Loading cover goes (at once if the page started without one);
/// OnUnlockContents/OnUnlockLevels run on "event_unlock_level" and at start when the full
/// version is bought. Subclasses keep their own Awake and Update.
/// </summary>
public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    /// <summary>Streaming-asset images each page reads from the caches, by page class name.</summary>
    static readonly Dictionary<string, string[]> s_pageImages = new Dictionary<string, string[]>
    {
        { "BathManager", new string[] { "Bath/bathtub_dirty.png" } },
        { "BedTimeManager", new string[] {
            "BedTime/Pillow/pillow_1.png",
            "BedTime/Bed/bed_1.png",
            "BedTime/Blanket/blanket3_1.png",
            "BedTime/Blanket/blanket1_1.png" } },
    };

    /// <summary>Voice clips under Resources/Voices.</summary>
    public string[] sounds = new string[] { "common 1", "common 2", "common 3", "common 4", "common 5" };
    public string[] soundEffects = new string[] { "VO/dress/4 - Perfect", "VO/dress/5 - wow", "VO/dress/6 - Good Job", "VO/dress/7 - Great Job" };

    [NonSerialized]
    public Dictionary<string, Texture2D> cacheTexture2D = new Dictionary<string, Texture2D>();

    string m_voicePath;

    internal bool IsReady { get; private set; }

    protected IEnumerator Start()
    {
        gamePageInstance = this;
        string[] keys;
        if (s_pageImages.TryGetValue(GetType().Name, out keys))
        {
            foreach (var key in keys)
            {
                WWW www = new WWW(FileUtil.streamingAssetPath + key);
                if (!www.isDone) yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    Texture2D t = www.textureNonReadable;
                    t.name = key;
                    cacheTexture2D[key] = t;
                    cacheSprite[key] = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f, 100);
                }
                else
                {
                    Debug.LogError(www.error);
                }
                www.Dispose();
            }
        }

        Init();
        IsReady = true;
        if (UnlockManager.instance.IsFullVersion())
        {
            OnUnlockContents();
            OnUnlockLevels();
        }
        Messenger.AddListener("event_unlock_level", OnUnlockEvent);
        if (FindObjectOfType<Loading>() == null)
        {
            OnLoadingRemoved();
        }
    }

    protected void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_level", OnUnlockEvent);
    }

    void OnUnlockEvent()
    {
        OnUnlockContents();
        OnUnlockLevels();
    }

    /// <summary>Called by Loading when it has removed itself.</summary>
    internal void LoadingRemoved()
    {
        OnLoadingRemoved();
    }

    protected virtual void Init() { }
    protected virtual void OnLoadingRemoved() { }
    protected virtual void OnUnlockContents() { }
    protected virtual void OnUnlockLevels() { }

    /// <summary>
    /// Runs cb at once when the scene is unlocked; otherwise puts the lock overlay over the
    /// page, which runs cb when a video unlock or a purchase removes it.
    /// </summary>
    public void ShowSceneLock(string id, Action cb)
    {
        if (UnlockManager.instance.GetMapSceneUnlocked(id))
        {
            if (cb != null) cb();
            return;
        }
        var locked = Instantiate(Resources.Load<ScenLockedController>("ScenLockedController"));
        PlaceOnCanvas(locked.transform);
        locked.unlockId = id;
        locked.removed = cb;
    }

    public void OnClickCamera()
    {
        Messenger.DispatchEvent("CAMERA_ABOUT");
        var photo = Instantiate(Resources.Load<PhotoPopUp>("PhotoPopUp"));
        PlaceOnCanvas(photo.transform);
    }

    protected void PlaceOnCanvas(Transform t)
    {
        t.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
    }

    /// <summary>Plays a random voice from sounds unless a voice is still playing.</summary>
    public void PlayRandomSound()
    {
        if (AudioManager.Instance.IsPlaying(m_voicePath)) return;
        PlayAudio(VoiceOf(RandomOf(sounds)), false);
    }

    /// <summary>Plays a random voice from sounds now, cutting off the one playing.</summary>
    public void PlayRandomSoundImmediately()
    {
        PlayAudio(VoiceOf(RandomOf(sounds)), true);
    }

    /// <summary>Plays a random praise line, used when an item lands.</summary>
    public void PlayRandomSoundEffect()
    {
        string path = RandomOf(soundEffects);
        if (path != null) AudioManager.Instance.PlaySoundEffect(path);
    }

    /// <summary>Plays a voice clip by Resources path; stopCurrent first stops the one playing.</summary>
    public void PlayAudio(string path, bool stopCurrent)
    {
        if (path == null) return;
        if (stopCurrent && m_voicePath != null) AudioManager.Instance.StopMusicByPath(m_voicePath);
        m_voicePath = path;
        AudioManager.Instance.PlayMusic(path);
    }

    static string VoiceOf(string name)
    {
        return name == null ? null : "Voices/" + name;
    }

    static string RandomOf(string[] list)
    {
        if (list == null || list.Length == 0) return null;
        return list[UnityEngine.Random.Range(0, list.Length)];
    }
}
