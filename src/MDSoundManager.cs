/*
 * Plays clips from the soundInfos table on a pool of AudioSource channels that Awake adds to this
 * GameObject, and fades them in or out over time. PlaySound takes a free channel from FindChannel
 * and scales the clip's own vol by the music or sound master volume. It can also queue a fade,
 * which Update advances each frame through lstFading. SetVolume rescales the channels of one type.
 * Dropping a master volume to zero stops the looping clips of that type and records their names in
 * lstSleepSound, and raising it from zero plays them again through AwakeSound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDSoundManager : MonoBehaviour 
{
 

	/// <summary>
	/// 音乐资源，自动的，除了背景音乐都是音效
	/// 优先用来播放背景音乐
	/// </summary>
	
	public int			channelCount;

	public IList<AudioSource> 	_channels;

    public SoundInfo[] soundInfos;

	// Use this for initialization
	void Awake () 
	{
        // Awake sets this value over any inspector value, so the pool holds ten channels;
        // FindChannel loops up to channelCount, so the count and the list length must stay equal.
        channelCount = 10;
		_channels = new List<AudioSource>();
		// lstSleepSound is created here and not at its declaration, so UpdateSoundVolume relies on
		// Awake having run first.
		lstSleepSound = new List<string>();
        for (int i = 0; i < channelCount; i++)
        {
            _channels.Add(gameObject.AddComponent<AudioSource>());
        }
	}
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateFading();
	}

	#region 音乐开关
	public	bool		enableSound;
	/// <summary>
	/// Master volumes are multiplied into each clip's vol: vol 0.5 with volumeMusic 0.8 plays music
	/// at 0.4. A master volume of 0 makes PlaySound load the clip without starting it.
	/// </summary>
	public	float		volumeMusic;
	public	float		volumeSound;
	public void EnableSound(bool b)
	{
		enableSound = b;
		// Disabling stops every channel and drops pending fades; enabling restarts nothing and
		// only lets later PlaySound calls through.
		if (!enableSound)
		{
			foreach (AudioSource source in _channels)
			{
				source.Stop();
			}
			lstFading.Clear();
		}
	}
	#endregion

	#region PlaySound 播放指定音乐

	public	void	PlaySound(int id, bool loop, bool forcePlay = false, bool fading = false)
	{
		if (!enableSound)
		{
			return ;
		}
		// The channel is chosen before the clip is checked, so with forcePlay on a full pool,
		// channel 0 may already have been stopped by the time a null clip returns.
		int channel = FindChannel(forcePlay);
		if (channel == -1)
			return ;
		// id must be a valid index into soundInfos.
		SoundInfo info = soundInfos[id];
		if (info.clip == null)
			return ;
		_channels[channel].clip = info.clip;
		_channels[channel].loop = loop;
		if (info.soundType == SoundType.Music)
		{
			_channels[channel].volume = info.vol * volumeMusic;
		}
		else
		{
			_channels[channel].volume = info.vol * volumeSound;
		}
		AudioSource source = _channels[channel];
		// Play is skipped when the matching master volume is exactly 0; the channel keeps the clip
		// but is not playing, so FindChannel treats it as free.
		bool toPlay = true;
		if (info.soundType == SoundType.Music && volumeMusic == 0f)
		{
			toPlay = false;
		}
		else if (info.soundType == SoundType.Sound && volumeSound == 0f)
		{
			toPlay = false;
		}
		if (toPlay)
			_channels[channel].Play();
		//判断是否要淡入
		if (fading)
		{
			FadingSound(source, false);
		}
	}

	/// <summary>
	/// Plays the first soundInfos entry whose clip name matches; entries with no clip are skipped,
	/// and an unmatched name plays nothing.
	/// </summary>
	public	void	PlaySound(string name, bool loop = false, bool forcePlay = false, bool fading = false)
	{
		for (int i = 0; i < soundInfos.Length; i ++)
		{
			SoundInfo info = soundInfos[i];
			if (info.clip != null && info.clip.name == name)
			{
				PlaySound(i, loop, forcePlay, fading);
				break;
			}
		}
	}
	

	/// <summary>
	/// Returns the lowest-index channel that is not playing, or -1 when all are busy. With
	/// forcePlay, a full pool reuses channel 0 after stopping it: with channels 0 to 9 all playing,
	/// the result is 0.
	/// </summary>
	public int	FindChannel(bool forcePlay = false)
	{
		int channel = -1;
		
		for (int i = 0; i < channelCount; i++)
		{
			if (_channels[i] != null && !_channels[i].isPlaying)
			{
				channel = i;
				break;
			}
		}
		
		if (channel == -1 && forcePlay)
		{
			// no channel avaible, replace the first one by force
			_channels[0].Stop();
			channel = 0;
		}		
		
		return channel;
	}

    /// <summary>
    /// Stops channels and drops fades like EnableSound(false) does, but leaves enableSound
    /// unchanged, so later PlaySound calls still play.
    /// </summary>
    public void ClearSound()
    {
        foreach (AudioSource source in _channels)
        {
            source.Stop();
        }
        lstFading.Clear();
    }

	/// <summary>
	/// Mutes instead of stopping, so channels keep playing silently and count as busy for
	/// FindChannel until ResumeSound unmutes them.
	/// </summary>
	public	void	StopSound()
	{
		foreach (AudioSource source in _channels)
		{
			source.mute = true;
		}
	}

	/// <summary>
	/// Acts on every channel holding a clip of that name, so a sound running on several channels is
	/// stopped or faded on all of them.
	/// </summary>
	public	void	StopSound(string name, bool fade = false)
	{
		foreach (AudioSource source in _channels)
		{
			if (source.clip != null && source.clip.name == name)
			{
				if (fade)
					FadingSound(source, true);
				else
					source.Stop();
			}
		}
	}

	/// <summary>
	/// Matches by clip reference and not by name, so entries that share a clip object affect the
	/// same channels.
	/// </summary>
	public	void	StopSound(int id, bool fade = false)
	{
		AudioClip clip = soundInfos[id].clip;
		if (clip != null)
		{
			foreach (AudioSource source in _channels)
			{
				if (source.clip == clip)
				{
					if (fade)
						FadingSound(source, true);
					else
						source.Stop();
				}
			}
		}
	}
	#endregion
	
	#region Fading
	/// <summary>
	/// One pending fade: the volume captured at the start, the start time on
	/// MDGameManager.timeGame, the length, and the direction.
	/// </summary>
	public	class tagFadingInfo
	{
		public AudioSource source;
		public float volume;
		public float duration;
		public float startTime;
		public bool fadingOut;
	}
	public	IList<tagFadingInfo> lstFading = new List<tagFadingInfo>();
	/// <summary>
	/// Each fade lasts 3 units of MDGameManager.timeGame. A fade-in stores the source's current
	/// volume as its target and sets the source to 0; a fade-out stores the current volume as its
	/// starting level. A source queued twice has both entries writing its volume each frame.
	/// </summary>
	public	void	FadingSound(AudioSource source, bool fadingOut)
	{
		tagFadingInfo info = new tagFadingInfo();
		info.source = source;
		info.duration = 3f;
		info.startTime = MDGameManager.timeGame;
		info.volume = source.volume;
		info.fadingOut = fadingOut;
		if (!fadingOut)
		{
			source.volume = 0f;
		}
		lstFading.Add(info);
	}
	void UpdateFading()
	{
		// Walks backwards so that RemoveAt(i) does not skip the next entry.
		for (int i = lstFading.Count - 1; i >= 0; i--)
		{
			tagFadingInfo info = lstFading[i];
			// Once the duration has passed, a fade-out stops the source and a fade-in restores the
			// stored volume exactly; then the entry is dropped.
			if (info.startTime + info.duration <= MDGameManager.timeGame)
			{
				if (info.fadingOut)
				{
					info.source.Stop();
				}
				else
				{
					info.source.volume = info.volume;
				}
				lstFading.RemoveAt(i);
			}
			else
			{
				if (info.fadingOut)
				{
					// Linear ramp: with volume 0.6 and 1.5 of 3 elapsed, a fade-out gives 0.6 × (1
					// − 0.5) = 0.3 and a fade-in gives 0.6 × 1.5 / 3 = 0.3.
					info.source.volume = info.volume * (1f - (MDGameManager.timeGame - info.startTime) / info.duration) ;
				}
				else
				{
					info.source.volume = info.volume * (MDGameManager.timeGame - info.startTime) / info.duration;
				}
			}
		}
	}
	#endregion

	public void ResumeSound()
	{
		foreach (AudioSource source in _channels)
		{
			// Every channel is unmuted, including ones that stopped during the pause.
			source.mute = false;
		}
	}
	/// <summary>
	/// Sets pitch 0.7 only on channels playing at this moment, while ResumePitch resets every
	/// channel to 1.
	/// </summary>
	public	void	ChangePitch()
	{
		foreach (AudioSource source in _channels)
		{
			if (source.isPlaying)
			{
				source.pitch = 0.7f;
			}		
		}
	}
	public	void	ResumePitch()
	{
		foreach (AudioSource source in _channels)
		{
			source.pitch = 1f;
		}
	}

	#region Mixer
	
	[System.Serializable]
	public class SoundInfo
	{
		public AudioClip	clip;
		public float		vol;
		public SoundType	soundType;
	}
	public	enum	SoundType
	{
		Music,
		Sound,
	}

	/// <summary>
	/// The new master volume is stored before UpdateSoundVolume runs, so any sound that AwakeSound
	/// restarts through PlaySound uses the new value.
	/// </summary>
	public	void	SetVolume(SoundType type, float f)
	{
		if (type == SoundType.Music)
		{
			float old = volumeMusic;
			volumeMusic = f;
			UpdateSoundVolume(old, f, type);
		}
		else
		{
			float old = volumeSound;
			volumeSound = f;
			UpdateSoundVolume(old, f, type);
		}
	}
	SoundType	GetSoundType(AudioClip clip)
	{
		SoundType type = SoundType.Music;
		for (int i = 0; i < soundInfos.Length; i++)
		{
			SoundInfo info = soundInfos[i];
			if (info.clip == clip)
			{
				type = info.soundType;
			}
		}
		return type;
	}
	/// <summary>
	/// Returns the last soundInfos entry whose clip matches, or null; a channel whose clip is null
	/// matches any entry whose clip is also null.
	/// </summary>
	SoundInfo	GetSoundInfo(AudioClip clip)
	{
		SoundInfo info = null;
		for (int i = 0; i < soundInfos.Length; i++)
		{
			SoundInfo info1 = soundInfos[i];
			if (info1.clip == clip)
			{
				info = info1;
			}
		}
		return info;
	}
	/// <summary>
	/// Reapplies entry vol × new master volume to every channel of the given type, whether it is
	/// playing or not.
	/// </summary>
	void	UpdateSoundVolume(float volOld, float volNew, SoundType type)
	{
		foreach (AudioSource source in _channels)
		{
			SoundInfo info = GetSoundInfo(source.clip);
			if (info != null)
			{
				if (info.soundType == type)
				{
					source.volume = info.vol * volNew;
					// Only a drop from non-zero to zero stops looping, playing channels and
					// remembers their clip names; one-shot sounds are left at volume 0.
					if (volOld != 0f && volNew == 0f && source.loop && source.isPlaying)
					{
						source.Stop();
						lstSleepSound.Add(info.clip.name);
					}
				}
			}
		}
		//如果刚才是0，现在不是0，那么恢复播放的声音
		if (volOld == 0 && volNew != 0)
		{
			AwakeSound(type);
		}
	}
	#endregion
	//保存暂停的音效
	public	IList<string>	lstSleepSound;
	/// <summary>
	/// Restarts each remembered name whose entry has this type as a looping sound through
	/// PlaySound, and removes it from the list; names of the other type wait for their own restore.
	/// A name is removed even when PlaySound plays nothing, as when sound is disabled or no channel
	/// is free.
	/// </summary>
	void	AwakeSound(SoundType type)
	{
		for (int i = lstSleepSound.Count - 1; i >= 0; i--)
		{
			bool exist = false;
			string name = lstSleepSound[i];
			for (int j = 0; j < soundInfos.Length; j++)
			{
				SoundInfo info = soundInfos[j];
				if (info.clip != null && info.clip.name == name && info.soundType == type)
				{
					exist = true;
					//唤醒这个声音
					PlaySound(j, true);
					break;
				}
			}
			if (exist)
			{
				lstSleepSound.RemoveAt(i);
			}
		}
	}
}
