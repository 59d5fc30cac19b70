/*
 * Plays, pauses and mutes the game's music and sound effects through one AudioManager that
 * persists across scenes and is reached through the static instance. Each AudioClipData entry
 * pairs a clip with its own AudioSource, and enum values select entries by their position in the
 * list. The mute and vibration choices are kept in PlayerPrefs, so they survive restarts. Start
 * applies the saved choices to the sources, and the mute methods both write the preference and
 * update the sources.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioClipData
{
	public string title;
	public AudioClip clip;
	public AudioSource source;
	[Range(0,1)]
	public float volume;
	[Range(-3,3)]
	public float pitch;
	public bool loop;
}
public class AudioManager : MonoBehaviour {
    /// <summary>
    /// Saved as 1 or 0 under "MuteMusic"; a missing key reads as 0, so music starts unmuted on
    /// first run.
    /// </summary>
    public bool m_MuteMusic
    {
        get
        {
            return PlayerPrefs.GetInt("MuteMusic", 0) == 1;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("MuteMusic", 1);
            else
                PlayerPrefs.SetInt("MuteMusic", 0);
        }
    }
    public bool m_MuteEffect
    {
        get
        {
            return PlayerPrefs.GetInt("MuteEffect", 0) == 1;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("MuteEffect", 1);
            else
                PlayerPrefs.SetInt("MuteEffect", 0);
        }
    }
    /// <summary>
    /// Unlike the mute settings, a missing key reads as 1, so vibration is on by default.
    /// </summary>
    public bool m_Vibration
    {
        get
        {
            return PlayerPrefs.GetInt("Vibration", 1) == 1;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("Vibration", 1);
            else
                PlayerPrefs.SetInt("Vibration", 0);
        }
    }
    public static AudioManager instance;
    /// <summary>
    /// These track the last mute call and change only when at least one source in the list is
    /// non-null.
    /// </summary>
    public bool isMusicMute;
    public bool isEffectMute;

    public List<AudioClipData> allMusic = new List<AudioClipData>(); 
	public List<AudioClipData> allEffects = new List<AudioClipData>();
	/// <summary>
	/// Set by PlayMusic; the pause and resume methods use it only to check that music has been
	/// started.
	/// </summary>
	AudioSource _MusicSource;
	void Awake ()
	{		
		// The first manager survives scene loads, and any later copy destroys its own GameObject,
		// so one instance stays.
		if(instance==null)
		{
			instance =this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	void Start ()
	{
		PlayMusic(MusicName.BackgroundMusic);
		if(allMusic[0] != null)
		     allMusic[0].source.mute = m_MuteMusic;
		foreach (AudioClipData effects in allEffects) 
		{
			if(effects.source != null)
				effects.source.mute = m_MuteEffect;
		}
	}

	public void PlayEffect (EffectName effectName)
	{
		// Enum values start at 1, so EffectName value 1 selects element 0 and value 3 selects
		// element 2.
		AudioClipData effectData = allEffects[(int)effectName-1];
		// A call made while this entry's source is still playing is dropped rather than
		// overlapped.
		if (!effectData.source.isPlaying) {
			effectData.source.PlayOneShot (effectData.clip);
		}
	}

	public void PlayEffect (EffectName effectName, float volume)
	{
		PlayEffect (effectName, volume, 1f);
	}

	public void PlayEffect (EffectName effectName, float volume, float pitch)
	{
		AudioClipData effectData = allEffects [(int)effectName - 1];
		if (effectData.source == null)
			return;
		// Volume and pitch stay on the source afterwards, so later calls to the one-argument
		// overload play at these settings.
		effectData.source.volume = volume;
		effectData.source.pitch = pitch;

		if (!effectData.source.isPlaying) {
			effectData.source.PlayOneShot (effectData.clip);
		}
	}

	public void PauseEffect(EffectName effectName) {
		AudioClipData effectData = allEffects[(int)effectName-1];
		effectData.source.Pause();
	}

	public void PauseAllEffects() {
		foreach(AudioClipData item in allEffects) {
			item.source.Pause();
		}
	}
	public void MuteAllEffects() {
		foreach(AudioClipData item in allEffects) {
            // The preference is written inside the loop, so with an empty list neither it nor
            // isEffectMute changes.
            m_MuteEffect = true;
			if(item.source != null) {
				item.source.mute = m_MuteEffect;
                isEffectMute = true;
			}
		}
	}
    public void UnMuteAllEffects()
    {
        foreach (AudioClipData item in allEffects)
        {
            m_MuteEffect = false;
            if (item.source != null)
            {
                item.source.mute = m_MuteEffect;
                isEffectMute = false;
            }
        }
    }
	public void ResumeAllEffects() {
		foreach(AudioClipData item in allEffects) {
			item.source.UnPause();
		}
	}
	public void StopAllEffects() {
		foreach(AudioClipData item in allEffects) {
			item.source.Stop();
		}
	}
	public void PlayMusic (MusicName musicName)
	{
		AudioClipData musicData = allMusic[(int)musicName-1];
		AudioSource source = allMusic[(int)musicName-1].source;
		_MusicSource = source;
		source.clip = musicData.clip;
		// The saved mute is applied before Play, so a muted player does not hear the track start.
		source.mute = m_MuteMusic;
        source.Play();
	}
	public void PauseMusic() {
		if(_MusicSource != null) {
			allMusic[0].source.Pause();
		}
	}
	public void ResumeMusic() {
		if(_MusicSource != null) {
			allMusic[0].source.UnPause();
		}
	}
	public void MuteMusic() {
        m_MuteMusic = true;

		foreach(AudioClipData item in allMusic) {
			if(item.source != null) {
				item.source.mute = m_MuteMusic;
                isMusicMute = true;
			}
		}
		print ("Mute After :" + m_MuteMusic);
	}
	public void UnMuteMusic() {
		m_MuteMusic = false;
		foreach(AudioClipData item in allMusic) {
			if(item.source != null) {
				item.source.mute = m_MuteMusic;
                isMusicMute = false;
			}
		}
		print ("Mute After :" + m_MuteMusic);
	}
	public void StopMusic() {
		foreach(AudioClipData item in allMusic) {
			if(item.source != null) {
				item.source.Stop();
			}
		}
	}
}
