/*
 * Plays the music and the sounds through AudioSources on one object kept across scenes. Music is
 * one looping track at a time (Resources/Music/NAME), switched with a fade; sounds are clips from
 * Resources/Sounds/NAME played on a small pool of sources. Music and sound volumes come from the
 * player's options. Everything is reached through static calls; the object is made on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public const string MUSIC_PATH = "Music/";
	public const string SOUNDS_PATH = "Sounds/";

	/// <summary>
	/// The world map's track.
	/// </summary>
	public static string MapTrack = "Track_1";

	/// <summary>
	/// Tracks for match-3 levels; each level plays one other than the last one played.
	/// </summary>
	public static string[] Match3Tracks = { "Track_2", "Track_3", "Track_4", "Track_5", "Track_6", "Track_7", "Track_8" };

	/// <summary>
	/// Seconds of the fade between two tracks.
	/// </summary>
	public static float TrackFadeTime = 1f;

	private const int SOUND_SOURCES_COUNT = 8;

	private static MusicManager _instance;

	private static float _musicVolume = 1f;
	private static float _soundVolume = 1f;
	private static Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

	private AudioSource _music;
	private List<AudioSource> _sounds;
	private string _currentTrack;
	private Coroutine _fade;

	private static MusicManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("MusicManager");
				DontDestroyOnLoad(go);
				go.AddComponent<MusicManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		Init();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void Init()
	{
		if (_music != null)
		{
			return;
		}

		_music = gameObject.AddComponent<AudioSource>();
		_music.loop = true;
		_music.volume = _musicVolume;

		_sounds = new List<AudioSource>();
		for (int i = 0; i < SOUND_SOURCES_COUNT; i++)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.loop = false;
			source.volume = _soundVolume;
			_sounds.Add(source);
		}
	}

	#region Music

	/// <summary>
	/// Switches to the map's track.
	/// </summary>
	public static void PlayMapTrack()
	{
		PlayTrack(MapTrack, TrackFadeTime);
	}

	/// <summary>
	/// Switches to a match-3 track other than the one played last, and remembers it for the player.
	/// </summary>
	public static void PlayMatch3Tracks()
	{
		string last = string.Empty;
		UserData user = CurrentUser();
		if (user != null && user.LastMatch3Track != null)
		{
			last = user.LastMatch3Track;
		}

		List<string> choices = new List<string>();
		foreach (string track in Match3Tracks)
		{
			if (track != last)
			{
				choices.Add(track);
			}
		}
		if (choices.Count == 0)
		{
			choices.AddRange(Match3Tracks);
		}

		string next = choices[Random.Range(0, choices.Count)];
		if (user != null)
		{
			user.LastMatch3Track = next;
		}
		PlayTrack(next, TrackFadeTime);
	}

	/// <summary>
	/// Fades the current track out and the named one in, over fadeTime seconds in all; the same
	/// track keeps playing.
	/// </summary>
	public static void PlayTrack(string name, float fadeTime)
	{
		MusicManager mm = Instance;
		if (mm._currentTrack == name && mm._music.isPlaying)
		{
			return;
		}

		mm._currentTrack = name;
		AudioClip clip = LoadClip(MUSIC_PATH + name);
		if (mm._fade != null)
		{
			mm.StopCoroutine(mm._fade);
		}
		mm._fade = mm.StartCoroutine(mm.SwitchTrack(clip, fadeTime));
	}

	private IEnumerator SwitchTrack(AudioClip clip, float fadeTime)
	{
		float half = fadeTime * 0.5f;
		if (_music.isPlaying && half > 0f)
		{
			yield return StartCoroutine(FadeMusic(_music.volume, 0f, half));
		}

		_music.Stop();
		_music.clip = clip;
		_music.volume = half > 0f ? 0f : _musicVolume;
		_music.Play();

		if (half > 0f)
		{
			yield return StartCoroutine(FadeMusic(0f, _musicVolume, half));
		}
		_music.volume = _musicVolume;
		_fade = null;
	}

	private IEnumerator FadeMusic(float from, float to, float time)
	{
		float elapsed = 0f;
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			_music.volume = Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / time));
			yield return null;
		}
		_music.volume = to;
	}

	/// <summary>
	/// Sets the music volume (0..1), reached at once or over fadeTime seconds.
	/// </summary>
	public static void setMusicVolume(float volume, float fadeTime = 0f)
	{
		_musicVolume = Mathf.Clamp01(volume);
		MusicManager mm = Instance;
		if (mm._fade != null)
		{
			mm.StopCoroutine(mm._fade);
			mm._fade = null;
		}
		if (fadeTime > 0f)
		{
			mm._fade = mm.StartCoroutine(mm.FadeMusic(mm._music.volume, _musicVolume, fadeTime));
		}
		else
		{
			mm._music.volume = _musicVolume;
		}
	}

	#endregion

	#region Sounds

	/// <summary>
	/// Sets the volume (0..1) of the sounds, those playing included.
	/// </summary>
	public static void setSoundVolume(float volume)
	{
		_soundVolume = Mathf.Clamp01(volume);
		foreach (AudioSource source in Instance._sounds)
		{
			source.volume = _soundVolume;
		}
	}

	/// <summary>
	/// Plays the named sound once, beside any other sound playing.
	/// </summary>
	public static void playSound(string name)
	{
		AudioClip clip = getSoundClip(name);
		if (clip == null)
		{
			return;
		}
		Instance.Play(clip);
	}

	/// <summary>
	/// Plays the clip once as a sound, beside any other sound playing.
	/// </summary>
	public static void playSound(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		Instance.Play(clip);
	}

	/// <summary>
	/// Plays the named sound once unless that sound is already playing.
	/// </summary>
	public static void playSingleSound(string name)
	{
		AudioClip clip = getSoundClip(name);
		if (clip == null)
		{
			return;
		}
		foreach (AudioSource source in Instance._sounds)
		{
			if (source.isPlaying && source.clip == clip)
			{
				return;
			}
		}
		Instance.Play(clip);
	}

	private void Play(AudioClip clip)
	{
		AudioSource free = null;
		foreach (AudioSource source in _sounds)
		{
			if (!source.isPlaying)
			{
				free = source;
				break;
			}
		}
		if (free == null)
		{
			// All busy: the source that started first gives way.
			free = _sounds[0];
			_sounds.RemoveAt(0);
			_sounds.Add(free);
		}
		free.Stop();
		free.clip = clip;
		free.volume = _soundVolume;
		free.Play();
	}

	/// <summary>
	/// The named sound's clip (Resources/Sounds/NAME), loaded once.
	/// </summary>
	public static AudioClip getSoundClip(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		return LoadClip(SOUNDS_PATH + name);
	}

	/// <summary>
	/// Same as getSoundClip: the clip of a sound or a spoken line by its name.
	/// </summary>
	public static AudioClip GetSound(string name)
	{
		return getSoundClip(name);
	}

	#endregion

	private static AudioClip LoadClip(string path)
	{
		AudioClip clip;
		if (!_clips.TryGetValue(path, out clip) || clip == null)
		{
			clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			_clips[path] = clip;
		}
		return clip;
	}

	private static UserData CurrentUser()
	{
		GameManager gm = GameManager.Instance;
		if (gm == null || gm.Settings == null)
		{
			return null;
		}
		return gm.Settings.User;
	}
}
