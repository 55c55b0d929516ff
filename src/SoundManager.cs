/*
 * Plays music and sound effects through one persistent SoundManager object. The instance property
 * returns the object found in the scene or creates one, and Awake keeps only the first instance.
 * Awake also adds two AudioSources: a looping one for music and one for effects. PlayUISound sends
 * music requests to PlayBgm and plays effects either as the effect source's looping clip or as
 * one-shots. RefreshStatus brings playback back in line after the saved switches change.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Background music and sound effects through two AudioSources. Clips load from Resources/Sound/{name};
/// the music and effect switches of PlayerPrefsManager are checked on every play.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum SoundType
    {
        bgm,
        effect,
    }

    public enum effectSoundName
    {
        btn_main,
        btn_fail,
        btn_buy,
        equip,
        levelup,
        item_use,
    }

    private static SoundManager s_instance;

    public static SoundManager instance
    {
        get
        {
            if (s_instance == null)
            {
                // An object already placed in the scene is used before a new one is created.
                s_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
                if (s_instance == null)
                {
                    GameObject obj = new GameObject("SoundManager");
                    s_instance = obj.AddComponent<SoundManager>();
                }
            }
            return s_instance;
        }
    }

    AudioSource m_bgmSource;
    AudioSource m_effectSource;
    string m_bgmName;
    float m_bgmVolume = 1f;
    Dictionary<string, AudioClip> m_clips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        // A second SoundManager, for example one in a scene loaded later, destroys itself so only
        // one pair of AudioSources exists.
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        // Survives scene loads, so music keeps playing across scenes.
        DontDestroyOnLoad(gameObject);
        m_bgmSource = gameObject.AddComponent<AudioSource>();
        m_bgmSource.loop = true;
        m_effectSource = gameObject.AddComponent<AudioSource>();
    }

    AudioClip getClip(string name)
    {
        AudioClip clip;
        if (!m_clips.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sound/" + name);
            // A failed load is cached as null too, so later calls for that name are not retried.
            m_clips[name] = clip;
        }
        return clip;
    }

    /// <summary>
    /// The name is remembered even while music is off, so RefreshStatus can start it when music is switched on.
    /// </summary>
    public void PlayBgm(SoundType type, string name, float volume)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        m_bgmName = name;
        m_bgmVolume = volume;
        if (!PlayerPrefsManager.IsOnMusic())
        {
            return;
        }
        m_bgmSource.clip = getClip(name);
        m_bgmSource.volume = volume;
        m_bgmSource.Play();
    }

    public void StopBgm()
    {
        m_bgmSource.Stop();
    }

    public void PlaySound(SoundType type, string name, bool loop = false)
    {
        PlayUISound(type, name, loop);
    }

    public void PlayUISound(SoundType type, string name, bool loop = false)
    {
        if (type == SoundType.bgm)
        {
            // Music requests reuse the last volume given to PlayBgm, which starts at 1.
            PlayBgm(type, name, m_bgmVolume);
            return;
        }
        if (!PlayerPrefsManager.IsOnSFX() || string.IsNullOrEmpty(name))
        {
            return;
        }
        AudioClip clip = getClip(name);
        if (loop)
        {
            // Only one looping effect can run at a time; a later looping call replaces it.
            m_effectSource.clip = clip;
            m_effectSource.loop = true;
            m_effectSource.Play();
        }
        else
        {
            // A one-shot plays over whatever the effect source is already playing and leaves its
            // clip alone.
            m_effectSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Applies the switches after they change: stops what is now off and restarts the last music when on.
    /// </summary>
    public void RefreshStatus()
    {
        if (!PlayerPrefsManager.IsOnSFX())
        {
            m_effectSource.Stop();
        }
        if (!PlayerPrefsManager.IsOnMusic())
        {
            m_bgmSource.Stop();
        }
        else if (!string.IsNullOrEmpty(m_bgmName) && !m_bgmSource.isPlaying)
        {
            // Music that is still playing is left alone, so switching effects does not restart it.
            PlayBgm(SoundType.bgm, m_bgmName, m_bgmVolume);
        }
    }
}
