using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays clips loaded from Resources by path: one-shot effects, and "music" sources kept by path
/// so they can loop and be stopped. Silent while the "audio" pref is 0. Made on first use and
/// kept across scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager s_instance;

    public static AudioManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<AudioManager>();
            }
            return s_instance;
        }
    }

    AudioSource m_effectSource;
    Dictionary<string, List<AudioSource>> m_musics = new Dictionary<string, List<AudioSource>>();
    Dictionary<AudioSource, Coroutine> m_fades = new Dictionary<AudioSource, Coroutine>();

    bool IsMuted
    {
        get { return PlayerPrefs.GetInt("audio", 1) == 0; }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        if (IsMuted) return;
        var clip = Resources.Load<AudioClip>(path);
        if (clip == null) return;
        if (delay > 0f)
            StartCoroutine(PlayEffectLater(clip, volume, delay));
        else
            PlayEffect(clip, volume);
    }

    IEnumerator PlayEffectLater(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!IsMuted) PlayEffect(clip, volume);
    }

    void PlayEffect(AudioClip clip, float volume)
    {
        if (m_effectSource == null) m_effectSource = gameObject.AddComponent<AudioSource>();
        m_effectSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Without forceLoopAll a path has one source, restarted unless still playing (a fading one
    /// restarts); with it another copy of the same path may play alongside.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = false, bool forceLoopAll = false)
    {
        if (IsMuted) return;
        var clip = Resources.Load<AudioClip>(path);
        if (clip == null) return;
        List<AudioSource> sources;
        if (!m_musics.TryGetValue(path, out sources)) m_musics[path] = sources = new List<AudioSource>();
        AudioSource source = sources.Find(s => !forceLoopAll || !s.isPlaying);
        if (source != null && source.isPlaying && !m_fades.ContainsKey(source))
        {
            source.volume = volume;
            source.loop = loop;
            return;
        }
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            sources.Add(source);
        }
        StopFade(source);
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public bool IsPlaying(string path)
    {
        List<AudioSource> sources;
        if (path == null || !m_musics.TryGetValue(path, out sources)) return false;
        return sources.Exists(s => s.isPlaying);
    }

    /// <summary>Stops every source of the path, at once or fading out over fade seconds.</summary>
    public void StopMusicByPath(string path, float fade = 0f)
    {
        List<AudioSource> sources;
        if (!m_musics.TryGetValue(path, out sources)) return;
        foreach (var s in sources)
        {
            if (!s.isPlaying) continue;
            if (fade <= 0f)
            {
                StopFade(s);
                s.Stop();
            }
            else if (!m_fades.ContainsKey(s))
                m_fades[s] = StartCoroutine(FadeOut(s, fade));
        }
    }

    void StopFade(AudioSource source)
    {
        Coroutine c;
        if (m_fades.TryGetValue(source, out c))
        {
            StopCoroutine(c);
            m_fades.Remove(source);
        }
    }

    IEnumerator FadeOut(AudioSource source, float fade)
    {
        float start = source.volume;
        for (float t = 0f; t < fade; t += Time.deltaTime)
        {
            source.volume = start * (1f - t / fade);
            yield return null;
        }
        source.Stop();
        source.volume = start;
        m_fades.Remove(source);
    }
}
