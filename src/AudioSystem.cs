/*
 * Keeps one persistent audio object that owns a looping background music source and plays sound
 * effects as one-shots from its own AudioSource. Instance finds or creates that object, adds an
 * AudioListener and marks it to survive scene loads; a second copy destroys itself in Awake. Music
 * and effect volumes live in static fields, are read from PlayerPrefs by Init and are written back
 * by the property setters. PlaySoundEffect skips a clip started very recently, and LateUpdate ages
 * those records out.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 音效系统，无处不在的BGM；无法不在的SFX
/// </summary>
public class AudioSystem : MonoBehaviour
{
    private static AudioSystem _instance = null;

	/// <summary>
	/// 各个音效的音量比例
	/// </summary>
    private static Dictionary<string, string> m_volumnDic = new Dictionary<string, string>();

	private static bool m_bDisableBGM = false;
	private static float m_fBGMVolume = 0f;
	private static float m_fSFXVolume = 0f;

	private class AudioClipPlayedRecord
	{
		public int counter;
		public AudioClipPlayedRecord(int c)
		{
			counter = c;
		}
	}

	/// <summary>
	/// Maps each recently played clip to the frames left before it may play again.
	/// </summary>
	private static Dictionary<AudioClip, AudioClipPlayedRecord> clipPlayedTimes = new Dictionary<AudioClip, AudioClipPlayedRecord>();

    public static AudioSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AudioSystem)) as AudioSystem;
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    _instance = obj.AddComponent<AudioSystem>();
                }
				if (_instance.GetComponent<AudioListener>() == null)
				{
					_instance.gameObject.AddComponent<AudioListener>();
				}
                _instance.gameObject.name = "AudioSystem";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Reading Instance either finds this object or an earlier one; if it finds another, this
        // duplicate is destroyed at once.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }
    
    private AudioSource m_pobjBGM;

    public void Init()
    {
        // Volumes are read from PlayerPrefs, defaulting to 1, only on the call that creates the
        // BGM source.
        if (Instance.m_pobjBGM == null)
        {
            GameObject go = new GameObject();
            go.transform.parent = Instance.transform;
            Instance.m_pobjBGM = go.AddComponent<AudioSource>();
            go.name = "BGM";

			m_fBGMVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);
			m_fSFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
        }
    }

	public static bool DisableBGM
	{
		get
		{
			return m_bDisableBGM;
		}
		set
		{
			m_bDisableBGM = value;
			if (value)
			{
				Stop();
			}
			else
			{
				// Re-enabling replays the clip the source last held, from its start.
				PlayBGM(Instance.m_pobjBGM != null ? Instance.m_pobjBGM.clip : null);
			}
		}
	}

	public static float BGMVolume
	{
		get
		{
			return m_fBGMVolume;
		}
		set
		{
			if (m_fBGMVolume != value)
			{
				m_fBGMVolume = value;
				PlayerPrefs.SetFloat("BGMVolume", m_fBGMVolume);
				PlayerPrefs.Save();
				if (Instance.m_pobjBGM != null)
				{
					Instance.m_pobjBGM.volume = m_fBGMVolume;
				}
			}
		}
	}

	public static float SFXVolume
	{
		get
		{
			// The getter also pushes the value into NGUITools.soundVolume.
			NGUITools.soundVolume = m_fSFXVolume;
			return m_fSFXVolume;
		}
		set 
		{
			if (m_fSFXVolume != value)
			{
				m_fSFXVolume = value;
				NGUITools.soundVolume = m_fSFXVolume;
				PlayerPrefs.SetFloat("SFXVolume", m_fSFXVolume);
				PlayerPrefs.Save();
			}
		}
	}

	public static void PlayBGM(AudioClip clip)
	{
		if (Instance.m_pobjBGM == null)
		{
			GameObject go = new GameObject();
			go.transform.parent = Instance.transform;
			Instance.m_pobjBGM = go.AddComponent<AudioSource>();
			go.name = "BGM";
		}
		if (clip == null)
		{
			Instance.m_pobjBGM.Stop();
		}
		else
		{
			Instance.m_pobjBGM.clip = clip;
			Instance.m_pobjBGM.loop = true;
			Instance.m_pobjBGM.volume = BGMVolume;
			Instance.m_pobjBGM.PlayDelayed(0.1f);
			// When music is disabled, the clip is still assigned and scheduled, then paused.
			if (DisableBGM)
			{
				Instance.m_pobjBGM.Pause();
			}
		}
	}

	public static void PlaySoundEffect(AudioClip clip, GameObject obj)
	{
		if (clip == null)
		{
			return;
		}

		if (clipPlayedTimes.ContainsKey(clip))
		{
			return;
		}

		// Example: a clip played in frame N with counter 2 drops to 1 in that frame's LateUpdate
		// and to 0 in frame N+1. Repeats in frames N and N+1 are therefore skipped.
		clipPlayedTimes[clip] = new AudioClipPlayedRecord(2);
		AudioSource audioSource = Instance.GetComponent<AudioSource>();
		if (audioSource == null)
		{
			audioSource = Instance.gameObject.AddComponent<AudioSource>();
		}
		audioSource.volume = SFXVolume;
		audioSource.PlayOneShot(clip);
	}

	void LateUpdate()
	{
		// Expired clips are collected first and removed after the loop, because a Dictionary
		// cannot change while it is enumerated.
		List<AudioClip> clips = new List<AudioClip>();

		foreach (KeyValuePair<AudioClip, AudioClipPlayedRecord> record in clipPlayedTimes)
		{
			record.Value.counter--;

			if (record.Value.counter <= 0)
			{
				clips.Add(record.Key);
			}
		}

		foreach (AudioClip clip in clips)
		{
			clipPlayedTimes.Remove(clip);
		}
	}

	public static void Stop()
	{
		if (Instance.m_pobjBGM != null)
		{
			Instance.m_pobjBGM.Stop();
		}
	}

	private static bool m_bDisabledForLoading = false;

	void Update()
	{
		bool isLoading = false;

		if (DisableBGM && m_bDisabledForLoading && isLoading == false)
		{
			m_bDisabledForLoading = false;
			DisableBGM = false;
		}
		else if (isLoading == true && DisableBGM == false)
		{
			m_bDisabledForLoading = true;
			DisableBGM = true;
		}
	}

	public static void SetVolume(float volume)
	{
		AudioListener.volume = volume;
	}
}
