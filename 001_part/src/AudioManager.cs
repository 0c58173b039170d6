using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's clips, loaded once by name from Resources/Sounds: one music source and
/// numbered sound channels, channel 0 taking the one-shot sounds. While the sound setting is off
/// the music stays silent whatever volume a scene asks for.
/// </summary>
public static class AudioManager
{
	private static Dictionary<string, AudioClip> clips;
	private static AudioSource music;
	private static AudioSource[] channels;

	public static void Load(string[] names)
	{
		GameObject audioObject = new GameObject("AudioManager");
		Object.DontDestroyOnLoad(audioObject);
		music = audioObject.AddComponent<AudioSource>();
		music.loop = true;
		channels = new AudioSource[4];
		for (int i = 0; i < channels.Length; i++)
			channels[i] = audioObject.AddComponent<AudioSource>();

		clips = new Dictionary<string, AudioClip>();
		foreach (string name in names)
			clips[name] = Resources.Load("Sounds/" + name) as AudioClip;
	}

	public static void PlayMusic(string name)
	{
		music.clip = clips[name];
		music.Play();
	}

	public static void PlaySound(string name)
	{
		channels[0].PlayOneShot(clips[name]);
	}

	/// <summary>
	/// Plays the clip on its own channel, so StopSound can end it. With restart false, a clip
	/// already playing there goes on.
	/// </summary>
	public static void PlaySound(string name, int channel, bool loop, bool restart)
	{
		AudioSource source = channels[channel];
		if (!restart && source.isPlaying && source.clip == clips[name])
			return;
		source.clip = clips[name];
		source.loop = loop;
		source.Play();
	}

	public static void StopSound(int channel)
	{
		channels[channel].Stop();
	}

	public static void SetMusicVolume(float volume)
	{
		music.volume = GloVar.isSoundOn ? volume : 0;
	}

	public static void SetSoundVolume(float volume)
	{
		foreach (AudioSource source in channels)
			source.volume = volume;
	}
}
