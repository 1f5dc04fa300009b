/*
 * Plays game audio through four AudioSources created on this object, plus 3D sources attached to
 * other objects and kept in stereoSounds. The music source carries background tracks, sound
 * carries effects, sound2 carries voice clips and looping clips, and sound3 carries roars. Each
 * play request first asks ResManager for a cached clip. When no clip is cached, it queues a
 * preload whose callback repeats the same steps, then starts loading. Volumes are read from
 * PlayerPrefs on enable, and each setter writes its value back, so the stored keys and the source
 * volumes match. Update advances queued fades and ticks the per-clip SoundInfo entries that
 * PlaySound checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : Singleton<MusicManager>
{
	public AudioSource music;


	public AudioSource sound;

	public AudioSource sound2;

	public AudioSource sound3;

	public float bgmVolume;

	public float soundVolume;

	public float voiceVolume;

	public float roarVolume;

	/// <summary>
	/// Fades in progress; Update drops each one once its DoFade call returns true.
	/// </summary>
	private List<Fade> fadings = new List<Fade>();

	/// <summary>
	/// Set only by PlayMusic and cleared by Stop. Play and PlayOnce leave it unchanged, so it
	/// tracks requests rather than actual playback.
	/// </summary>
	private string curMusicName = string.Empty;

	/// <summary>
	/// Keyed by the clip name passed to PlaySound, created on the first play of that name, and
	/// ticked every frame by Update.
	/// </summary>
	public Dictionary<string, SoundInfo> sounds = new Dictionary<string, SoundInfo>();

	/// <summary>
	/// 3D sources that StereoMusic added, keyed by the caller's index; StereoArray toggles only
	/// these.
	/// </summary>
	public Dictionary<string, AudioSource> stereoSounds = new Dictionary<string, AudioSource>();

	/// <summary>
	/// Awake runs before OnEnable, so all four sources exist by the time InitSettings sets their
	/// volumes.
	/// </summary>
	private void Awake()
	{
		this.music = base.gameObject.AddComponent<AudioSource>();
		this.sound = base.gameObject.AddComponent<AudioSource>();
		this.sound2 = base.gameObject.AddComponent<AudioSource>();
		this.sound3 = base.gameObject.AddComponent<AudioSource>();
	}

	private void OnEnable()
	{
		this.Resume();
		this.InitSettings();
	}

	/// <summary>
	/// A missing key is seeded with 1. For example, on a first run with no "BGM" key, bgm stays 1,
	/// is stored, and music.volume becomes 1.
	/// </summary>
	public void InitSettings()
	{
		float bgm = 1f;
		float se = 1f;
		float voice = 1f;
		float roar = 1f;
		if (PlayerPrefs.HasKey("BGM"))
		{
			bgm = PlayerPrefs.GetFloat("BGM");
		}
		else
		{
			PlayerPrefs.SetFloat("BGM", bgm);
		}
		if (PlayerPrefs.HasKey("Sound"))
		{
			se = PlayerPrefs.GetFloat("Sound");
		}
		else
		{
			PlayerPrefs.SetFloat("Sound", se);
		}
		if (PlayerPrefs.HasKey("Voice"))
		{
			voice = PlayerPrefs.GetFloat("Voice");
		}
		else
		{
			PlayerPrefs.SetFloat("Voice", voice);
		}
		if (PlayerPrefs.HasKey("Roar"))
		{
			roar = PlayerPrefs.GetFloat("Roar");
		}
		else
		{
			PlayerPrefs.SetFloat("Roar", roar);
		}
		// The setters store the values again and apply them to the sources.
		this.BGMVolume(bgm);
		this.SoundVolume(se);
		this.VoiceVolume(voice);
		this.RoarVolume(roar);
	}

	public void LoadRes()
	{
		Singleton<ResManager>.Instance.PreLoadSound("SE/GetItem", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/Button", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/Fire", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/EnemyExplodeSmall", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/Hit", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/HitEnemy4", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/HitEnemy5", null);
		Singleton<ResManager>.Instance.PreLoadSound("SE/HitEnemy6", null);
	}

	/// <summary>
	/// The volume fields are public and can be changed directly; this reruns the setters so
	/// PlayerPrefs and the source volumes match those fields.
	/// </summary>
	public void SaveSettings()
	{
		this.BGMVolume(this.bgmVolume);
		this.SoundVolume(this.soundVolume);
		this.VoiceVolume(this.voiceVolume);
		this.RoarVolume(this.roarVolume);
	}

	private void Update()
	{
		// Finished fades are collected first and removed afterwards, because removing from fadings
		// inside its own foreach would throw.
		List<Fade> fades = new List<Fade>();
		foreach (Fade fading in this.fadings)
		{
			if (!fading.DoFade())
			{
				continue;
			}
			fades.Add(fading);
		}
		foreach (Fade fade in fades)
		{
			this.fadings.Remove(fade);
		}
		foreach (KeyValuePair<string, SoundInfo> sound in this.sounds)
		{
			sound.Value.Update();
		}
	}

	public void BGMVolume(float v)
	{
		this.bgmVolume = v;
		PlayerPrefs.SetFloat("BGM", v);
		this.music.volume = v;
	}

	public void SoundVolume(float v)
	{
		this.soundVolume = v;
		PlayerPrefs.SetFloat("Sound", v);
		this.sound.volume = v;
	}

	public void VoiceVolume(float v)
	{
		this.voiceVolume = v;
		PlayerPrefs.SetFloat("Voice", v);
		// Setting the voice volume also turns looping off on sound2, so a clip started by
		// PlayLoopMusic stops looping after this call.
		this.sound2.loop = false;
		this.sound2.volume = v;
	}

	public void RoarVolume(float v)
	{
		this.roarVolume = v;
		PlayerPrefs.SetFloat("Roar", v);
		this.sound3.loop = false;
		this.sound3.volume = v;
	}

	/// <summary>
	/// Starts playback before registering the fade, resets pitch to 1 and takes looping from the
	/// caller.
	/// </summary>
	private void FadeIn(AudioSource music, float time, bool loop = true)
	{
		music.Play();
		music.pitch = 1f;
		music.loop = loop;
		Fade fade = new Fade(music, 1f, true);
		this.fadings.Add(fade);
	}

	/// <summary>
	/// Does not stop the source; it turns looping off and registers a fade built with false, which
	/// Update then advances.
	/// </summary>
	private void FadeOut(AudioSource music, float time)
	{
		music.pitch = 1f;
		music.loop = false;
		Fade fade = new Fade(music, 1f, false);
		this.fadings.Add(fade);
	}

	private void DoPlay(string name, bool loop)
	{
		// A cached clip is assigned and faded in at once. Otherwise the same steps run in the
		// preload callback after BeginLoad, so the music starts later.
		if (Singleton<ResManager>.Instance.GetSound(name) != null)
		{
			this.music.clip = Singleton<ResManager>.Instance.GetSound(name);
			this.FadeIn(this.music, 1f, loop);
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(name, () => {
				this.music.clip = Singleton<ResManager>.Instance.GetSound(name);
				this.FadeIn(this.music, 1f, loop);
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	/// <summary>
	/// Same flow as DoPlay, but on sound2, and loop is always set to true.
	/// </summary>
	private void DoPlayLoop(string name, bool loop)
	{
		if (Singleton<ResManager>.Instance.GetSound(name) != null)
		{
			this.sound2.clip = Singleton<ResManager>.Instance.GetSound(name);
			this.sound2.Play();
			this.sound2.pitch = 1f;
			this.sound2.loop = true;
			Fade fade = new Fade(this.sound2, 1f, true);
			this.fadings.Add(fade);
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(name, () => {
				this.sound2.clip = Singleton<ResManager>.Instance.GetSound(name);
				this.sound2.Play();
				this.sound2.pitch = 1f;
				this.sound2.loop = true;
				Fade fade = new Fade(this.sound2, 1f, true);
				this.fadings.Add(fade);
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	public void Play(string name)
	{
		this.DoPlay(name, true);
	}

	public void PlayOnce(string name)
	{
		this.DoPlay(name, false);
	}

	public void PlaySound(string name)
	{
		// Effects play only when the stored "sound" value is "0"; any other value returns without
		// playing.
		if (GameData.Load("sound") != "0")
		{
			return;
		}
		if (name == null)
		{
			return;
		}
		if (Singleton<ResManager>.Instance.GetSound(name) != null)
		{
			AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
			// The SoundInfo entry is created on first use; when its IsFull returns true, the
			// effect is skipped for this call.
			if (!this.sounds.ContainsKey(name))
			{
				this.sounds.Add(name, new SoundInfo());
			}
			if (!this.sounds[name].IsFull())
			{
				this.sound.PlayOneShot(audioClip);
			}
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(name, () => {
				AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
				if (!this.sounds.ContainsKey(name))
				{
					this.sounds.Add(name, new SoundInfo());
				}
				if (!this.sounds[name].IsFull())
				{
					this.sound.PlayOneShot(audioClip);
				}
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	public void StopSound()
	{
		this.sound.Stop();
	}

	/// <summary>
	/// Stopping sound2 first makes a new clip cut off whatever voice or loop was playing there
	/// instead of overlapping it.
	/// </summary>
	public void StopAndPlaySound(string name)
	{
		if (Singleton<ResManager>.Instance.GetSound(name) != null)
		{
			AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
			this.sound2.loop = false;
			this.sound2.Stop();
			this.sound2.PlayOneShot(audioClip);
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(name, () => {
				AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
				this.sound2.loop = false;
				this.sound2.Stop();
				this.sound2.PlayOneShot(audioClip);
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	/// <summary>
	/// Same steps as StopAndPlaySound, but on sound3, the source PlayRoar uses.
	/// </summary>
	public void StopAndPlaySoundRoar(string name)
	{
		if (Singleton<ResManager>.Instance.GetSound(name) != null)
		{
			AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
			this.sound3.loop = false;
			this.sound3.Stop();
			this.sound3.PlayOneShot(audioClip);
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(name, () => {
				AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(name);
				this.sound3.loop = false;
				this.sound3.Stop();
				this.sound3.PlayOneShot(audioClip);
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	/// <summary>
	/// Finds the clip in two lookups: the girl's "Audio" entry gives a key, and that key plus
	/// eventName picks a name in the "voice" table. That name is played from "CV/" on sound2, and
	/// an empty result plays nothing.
	/// </summary>
	public void PlayCV(string girlId, string eventName)
	{
		if (Singleton<StaticDataManager>.Instance != null)
		{
			string audioKey = Singleton<StaticDataManager>.Instance.GetString(new object[] { "girl", girlId, "Audio" });
			string clipName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "voice", audioKey, eventName });
			if (!string.IsNullOrEmpty(clipName))
			{
				this.StopAndPlaySound(string.Concat("CV/", clipName));
			}
		}
	}

	/// <summary>
	/// Uses the same two lookups as PlayCV, but only queues the "CV/" clip for loading, without
	/// playing it.
	/// </summary>
	public void DownLoadCV(string girlId, string eventName)
	{
		if (Singleton<StaticDataManager>.Instance != null)
		{
			string audioKey = Singleton<StaticDataManager>.Instance.GetString(new object[] { "girl", girlId, "Audio" });
			string clipName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "voice", audioKey, eventName });
			if (!string.IsNullOrEmpty(clipName))
			{
				Singleton<ResManager>.Instance.PreLoadSound(string.Concat("CV/", clipName), null);
				Singleton<ResManager>.Instance.BeginLoad(true);
			}
		}
	}

	public void StopCV()
	{
		this.sound2.loop = false;
		this.sound2.Stop();
	}

	/// <summary>
	/// This overload loads from "SE/" rather than "CV/", still on sound2.
	/// </summary>
	public void PlayCV(string cvName)
	{
		if (!string.IsNullOrEmpty(cvName))
		{
			this.StopAndPlaySound(string.Concat("SE/", cvName));
		}
	}

	public void StopRoar()
	{
		this.sound3.loop = false;
		this.sound3.Stop();
	}

	/// <summary>
	/// Plays from "SE/" on sound3, stopping any roar already playing.
	/// </summary>
	public void PlayRoar(string cvName)
	{
		if (!string.IsNullOrEmpty(cvName))
		{
			this.StopAndPlaySoundRoar(string.Concat("SE/", cvName));
		}
	}

	/// <summary>
	/// An empty or null name leaves both the current track and curMusicName unchanged.
	/// </summary>
	public void PlayMusic(string musicName)
	{
		if (!string.IsNullOrEmpty(musicName))
		{
			this.curMusicName = musicName;
			this.Play(musicName);
		}
	}

	public void PlayLoopMusic(string name)
	{
		this.DoPlayLoop(name, true);
	}

	public string GetCurMusic()
	{
		return this.curMusicName;
	}

	/// <summary>
	/// Reads only curMusicName, so it can return true after playback has ended if Stop was never
	/// called.
	/// </summary>
	public bool isBackgroundMusicPlaying()
	{
		if (this.curMusicName == string.Empty)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The index entry is removed only when obj has a source, so without one any stereoSounds entry
	/// stays.
	/// </summary>
	public void StopStereoMusic(string index, GameObject obj)
	{
		AudioSource component = obj.GetComponent<AudioSource>();
		if (component != null)
		{
			if (this.stereoSounds.ContainsKey(index))
			{
				this.stereoSounds.Remove(index);
			}
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>
	/// Iterates over a copy of the keys; only sources registered by StereoMusic are touched.
	/// </summary>
	public void StereoArray(bool enabled)
	{
		List<string> strs = new List<string>(this.stereoSounds.Keys);
		for (int i = 0; i < strs.Count; i++)
		{
			AudioSource item = this.stereoSounds[strs[i]];
			item.enabled = enabled;
		}
	}

	public void StereoMusic(string index, GameObject obj, string musicName, bool isLoop, float distances, float volume)
	{
		// An AudioSource already on obj is reused but not registered under index, so neither
		// StereoArray nor StopStereoMusic's removal sees it.
		AudioSource component = obj.GetComponent<AudioSource>();
		if (component == null)
		{
			component = obj.AddComponent<AudioSource>();
			if (!this.stereoSounds.ContainsKey(index))
			{
				this.stereoSounds.Add(index, component);
			}
		}
		// While the effects volume is 0, the 3D source is left disabled.
		component.enabled = this.sound.volume != 0;
		component.volume = volume;
		component.loop = isLoop;
		// Full 3D blend with linear rolloff, so volume falls to zero at maxDistance; for example,
		// distances 20 gives silence at 20 units.
		component.spatialBlend = 1f;
		component.maxDistance = distances;
		component.rolloffMode = AudioRolloffMode.Linear;
		if (Singleton<ResManager>.Instance.GetSound(musicName) != null)
		{
			AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(musicName);
			component.clip = audioClip;
			component.Play();
		}
		else
		{
			Singleton<ResManager>.Instance.PreLoadSound(musicName, () => {
				AudioClip audioClip = Singleton<ResManager>.Instance.GetSound(musicName);
				component.clip = audioClip;
				component.Play();
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
	}

	/// <summary>
	/// Only the music source stops; clearing the name makes isBackgroundMusicPlaying return false.
	/// </summary>
	public void Stop()
	{
		this.music.Stop();
		this.curMusicName = string.Empty;
	}

	/// <summary>
	/// Stops the four main sources; 3D sources in stereoSounds keep playing.
	/// </summary>
	public void StopAll()
	{
		this.Stop();
		this.StopCV();
		this.StopRoar();
		this.StopSound();
	}

	public void Pause()
	{
	}

	public void Resume()
	{
	}

	/// <summary>
	/// Any mouse-up event clears GameData.tipsBool.
	/// </summary>
	private void OnGUI()
	{
		if (GameData.tipsBool && Event.current.type == EventType.MouseUp)
		{
			GameData.tipsBool = false;
		}
	}
}
