using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects, looping sounds kept per Resources path, and one background clip. It lives
/// on a DontDestroyOnLoad object made on first use, so sounds carry over scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;

    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    private Dictionary<string, AudioSource> m_musics = new Dictionary<string, AudioSource>();
    private AudioSource m_bgSource;

    /// <summary>
    /// Plays the clip once on its own source, after delay seconds; the source is removed when
    /// the clip has ended.
    /// </summary>
    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
            return;
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.PlayDelayed(delay);
        Destroy(source, delay + clip.length);
    }

    /// <summary>
    /// While the path's clip is playing, a call starts it again only when restart is true.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = true, bool restart = false)
    {
        AudioSource source;
        if (!m_musics.TryGetValue(path, out source) || source == null)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip == null)
                return;
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            m_musics[path] = source;
        }
        source.volume = volume;
        source.loop = loop;
        if (source.isPlaying && !restart)
            return;
        source.Stop();
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_musics.TryGetValue(path, out source) && source != null)
            source.Stop();
    }

    /// <summary>
    /// There is one background source: a new clip replaces the last one.
    /// </summary>
    public void PlayBgMusic(AudioClip clip, bool loop)
    {
        if (m_bgSource == null)
            m_bgSource = gameObject.AddComponent<AudioSource>();
        m_bgSource.Stop();
        m_bgSource.clip = clip;
        m_bgSource.loop = loop;
        m_bgSource.Play();
    }
}
