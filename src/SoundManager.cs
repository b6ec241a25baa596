/*
 * Provides one lasting audio object, reached through static methods, that plays looping background
 * music and short effects. Awake keeps the first instance across scene loads, destroys any later
 * copies, and reads the on/off flags from PlayerPrefs. Music is loaded asynchronously on first
 * play and faded in and out with HOTween; a fade-out either pauses it or, if asked, drops the
 * clip. Effects are loaded on demand and cached by name, then played on a pool of AudioSources
 * that grows when all are busy. Every static member that touches instance needs Awake to have run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Holoville.HOTween;

public delegate void SoundManagerEventHandler();

public enum SoundFX {
	Tap,
	Open
}

public class SoundManager : MonoBehaviour {
	private const string MUSIC_VAR_NAME = "Music";
	private const string SOUND_VAR_NAME = "Sound";
	
	private const int MAX_SOUND_AUDIO_SOURCES = 25;
	private const float MUSIC_VOLUME_TWEEN_TIME = 0.3f;
	
	private static SoundManager instance;
	
	/// <summary>
	/// Defaults of true apply until Awake finds a saved value.
	/// </summary>
	private static bool mMusicEnabled = true;
	private static bool mSoundEnabled = true;
	
	public static event SoundManagerEventHandler OnMusicEnabledChange;
	public static event SoundManagerEventHandler OnSoundEnabledChange;
	
	private string musicName = string.Empty;
	
	private AudioSource musicAudioSource;
	private Tweener volumeTween;
	
	private bool clearAfterFade = false;
	
	private int musicId = 0;
	
	private AudioClip musicClip;
	
	private List<AudioSource> soundAudioSources = new List<AudioSource>();
	
	private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	
	public static bool musicEnabled {
		get { return mMusicEnabled; }
		set {
			if (mMusicEnabled != value) {
				mMusicEnabled = value;
				
				// The music starts or fades out before the new state is saved and listeners are
				// told.
				if (mMusicEnabled) {
					instance._PlayMusic();
				} else {
					instance._StopMusic();
				}
				
				PlayerPrefs.SetString(MUSIC_VAR_NAME, mMusicEnabled ? "On" : "Off"); 
				
				if (OnMusicEnabledChange != null) {
					OnMusicEnabledChange();
				}
			}
		}
	}
	
	public static bool soundEnabled {
		get { return mSoundEnabled; }
		set {
			if (mSoundEnabled != value) {
				mSoundEnabled = value;
				
				PlayerPrefs.SetString(SOUND_VAR_NAME, mSoundEnabled ? "On" : "Off"); 
				
				if (OnSoundEnabledChange != null) {
					OnSoundEnabledChange();
				}
			}
		}
	}
	
	void Awake() {
		if (instance == null) {
			instance = this;
			// DontDestroyOnLoad keeps this object, its AudioSources and the cached clips alive
			// across scene changes.
			DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
			return;
		}
	
		string key = MUSIC_VAR_NAME;
		
		if (PlayerPrefs.HasKey(key)) {
		    // Any stored string other than "On" counts as off.
		    mMusicEnabled = (PlayerPrefs.GetString(key) == "On") ? true : false;
		}
		
		key = SOUND_VAR_NAME;
		
		if (PlayerPrefs.HasKey(key)) {
		    mSoundEnabled = (PlayerPrefs.GetString(key) == "On") ? true : false;
		}
		
		musicAudioSource = gameObject.AddComponent<AudioSource>();
		musicAudioSource.playOnAwake = false;
		musicAudioSource.loop = true;
	}
	
	public static void Init() {
		// Preloads Note1 to Note8 without playing them, since play keeps its default of false.
		for (int i = 1; i <= 8; i++) {
			SoundFXParms parms = new SoundFXParms();		
			parms.name = "Note" + i;
			
			instance.StartCoroutine("_LoadSoundFX", parms);
		}
		
		// Call Init once: each call adds another 25 sources to the pool.
		for (int i = 0; i < MAX_SOUND_AUDIO_SOURCES; i++) {
			AudioSource source = instance.gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			
			instance.soundAudioSources.Add(source);
		}
	}
	
	public static void PlayNextMusic() {
		instance._PlayNextMusic();
	}
	
	public static void PlayMusic() {
		instance._PlayMusic();
	}
	
	public static void StopMusic(bool clear = false) {
		instance._StopMusic(clear);
	}

	void _PlayNextMusic() {
		// Starting from 0, the first call gives 1, and later calls go 1→2, which is reset to 1, so
		// musicName is always "music_1". The new name is used only while musicClip is null, which
		// is true before the first load and after StopMusic(true).
		musicId++;
		
		if (musicId == 2) {
			musicId = 1;
		}
		
		musicName = "music_" + musicId;
		
		if (musicEnabled) {
			_PlayMusic();
		}
	}
	
	void _PlayMusic() {
		// Stopping by name works because _LoadMusic is always started with the string overload of
		// StartCoroutine.
		StopCoroutine("_LoadMusic");
		
		if (volumeTween != null) {
			HOTween.Kill(volumeTween);
		}
		volumeTween = null;

		if (musicClip == null) {
			StartCoroutine("_LoadMusic");
		} else {
			musicAudioSource.Play();
			
			TweenParms parms = new TweenParms();
			parms.Prop("volume", 1f);
			parms.Ease(EaseType.Linear);
			parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
			parms.OnComplete(PlayTweenComplete);
				
			// Fades volume to 1 over 0.3 s on unscaled time, so the fade still runs while the
			// game's time scale is 0.
			volumeTween = HOTween.To(musicAudioSource, MUSIC_VOLUME_TWEEN_TIME, parms);
		}
	}
	
	IEnumerator _LoadMusic() {
		ResourceRequest musicRequest = Resources.LoadAsync<AudioClip>("Sound/" + musicName);
		
		while (!musicRequest.isDone) {
			yield return null;
		}
		
		// The request is already done here, so this yield returns at once.
		yield return musicRequest;
		
		musicClip = (AudioClip) musicRequest.asset;
		
		musicAudioSource.clip = musicClip;
		// A freshly loaded clip starts at full volume with no fade-in.
		musicAudioSource.volume = 1f;
		musicAudioSource.Play();
	}
	
	void PlayTweenComplete() {
		volumeTween = null;
	}
	
	void _StopMusic(bool clear = false) {
		StopCoroutine("_LoadMusic");
		
		// Stored for StopTweenComplete, which runs when the fade ends and decides between pausing
		// and dropping the clip.
		clearAfterFade = clear;
		
		// Any fade already running is killed so only one tween drives the volume.
		if(volumeTween != null) {
			HOTween.Kill(volumeTween);
		}
		
		TweenParms parms = new TweenParms();
		parms.Prop("volume", 0f);
		parms.Ease(EaseType.Linear);
		parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		parms.OnComplete(StopTweenComplete);
		
		volumeTween = HOTween.To(musicAudioSource, MUSIC_VOLUME_TWEEN_TIME, parms);
	}
	
	void StopTweenComplete() {
		volumeTween = null;
		
		// Clearing musicClip makes the next _PlayMusic load from musicName again.
		if (clearAfterFade) {
			musicAudioSource.Stop();
			musicAudioSource.clip = null;
			musicClip = null;
		} else {
			musicAudioSource.Pause();		
		}
	}
	
	/* Sound FX */

	public static void PlaySoundFX(SoundFX soundFx, float delay = 0f) {
		instance._PlaySoundFX(soundFx.ToString(), delay);
	}
	
	public static void PlaySoundFX(string name, float delay = 0f) {
		instance._PlaySoundFX(name, delay);
	}
	
	void _PlaySoundFX(string name, float delay = 0f) {
		SoundFXParms parms = new SoundFXParms();
		parms.name = name;
		parms.delay = delay;
		parms.play = true;
		
		// A cached sound is skipped while effects are off. An uncached one is still loaded so the
		// cache fills, and it plays after loading only if effects are on by then.
		if (sounds.ContainsKey(name)) {
			if (mSoundEnabled) {
				StartCoroutine("_PlayDelayedSoundFX", parms);
			}
		} else {
			StartCoroutine("_LoadSoundFX", parms);
		}
	}
	
	IEnumerator _LoadSoundFX(SoundFXParms parms) {
		string clipName = string.Empty;
		
		// Maps the public effect names used by PlaySoundFX and Init to clip resource names under
		// Sound/.
		switch(parms.name) {
		case "Note1":	clipName = "sound_note_1_do";	break;
		case "Note2":	clipName = "sound_note_2_si";	break;
		case "Note3":	clipName = "sound_note_3_la";	break;
		case "Note4":	clipName = "sound_note_4_sol";	break;
		case "Note5":	clipName = "sound_note_5_fa";	break;
		case "Note6":	clipName = "sound_note_6_mi";	break;
		case "Note7":	clipName = "sound_note_7_re";	break;
		case "Note8":	clipName = "sound_note_8_do2";	break;
		case "Open":	clipName = "sound_open";		break;
		case "Tap":		clipName = "sound_tap";			break;
		}
		
		ResourceRequest soundRequest = Resources.LoadAsync<AudioClip>("Sound/" + clipName);
		
		while (!soundRequest.isDone) {
			yield return null;
		}
		
		yield return soundRequest;
		
		AudioClip soundClip = (AudioClip) soundRequest.asset;
		
		// The same name may finish loading twice when it is requested again before its first load
		// completes; the later clip takes its place.
		sounds[parms.name] = soundClip;
		
		// Init's preload requests have play false, so they only fill the cache.
		if (parms.play && mSoundEnabled) {
			StartCoroutine("_PlayDelayedSoundFX", parms);
		}
	}
	
	IEnumerator _PlayDelayedSoundFX(SoundFXParms parms) {
		// WaitForSeconds uses scaled time, so the delay stretches or stops with Time.timeScale.
		yield return new WaitForSeconds(parms.delay);
		
		AudioSource source = GetFreeSoundAudioSource();	
		
		// The lookup needs the name to be in sounds; both paths that start this coroutine make
		// sure it is.
		source.clip = sounds[parms.name];
		source.Play();
	}
	
	/// <summary>
	/// Returns the first pooled source that is not playing. If every source is busy (or Init has
	/// not filled the pool), it adds a new one and keeps it, so the pool only ever grows.
	/// </summary>
	AudioSource GetFreeSoundAudioSource() {
		AudioSource source = null;
		
		foreach(var s in soundAudioSources) {
			if (s.isPlaying == false) {
				source = s;
				break;
			}
		}
		
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			
			soundAudioSources.Add(source);
		}
		
		return source;
	}
	
	/// <summary>
	/// Per-request data passed to the load and play coroutines; delay defaults to 0 and play to
	/// false.
	/// </summary>
	class SoundFXParms {
		public string name;
		public float delay;
		public bool play;
	}
}
