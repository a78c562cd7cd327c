using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds by name. Each name gets its own AudioSource the first time it is played,
/// with the clip loaded from Resources "Sounds/" + name. Names starting with "Music" are looping
/// music and follow GlobalData.MusicEnabled; every other name is a sound effect and follows
/// GlobalData.SoundEnabled. A disabled sound still plays, muted, so MuteUnmute can bring it back.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager instance = null;
	public static AudioManager Instance { get { return instance; } }
	
	/// <summary>
	/// Seconds a fade-out takes from full volume to silence.
	/// </summary>
	private const float FADE_TIME = 0.5f;
	
	private Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
	private List<AudioSource> fading = new List<AudioSource>();
	
	/// <summary>
	/// True while any sound is fading out; MenuManager waits for this before swapping menus.
	/// </summary>
	public bool IsFading
	{
		get { return fading.Count > 0; }
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Update()
	{
		for (int i = fading.Count - 1; i >= 0; i--)
		{
			fading[i].volume -= Time.deltaTime / FADE_TIME;
			if (fading[i].volume <= 0f)
			{
				fading[i].Stop();
				fading[i].volume = 1f;
				fading.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// The source for a name, created on first use; null when there is no such sound.
	/// </summary>
	private AudioSource GetSource(string name)
	{
		AudioSource source;
		if (sources.TryGetValue(name, out source))
		{
			return source;
		}
		
		AudioClip clip = Resources.Load("Sounds/" + name) as AudioClip;
		if (clip == null)
		{
			Debug.LogWarning("No sound " + name);
			sources[name] = null;
			return null;
		}
		
		source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = IsMusic(name);
		source.mute = !Enabled(name);
		sources[name] = source;
		return source;
	}
	
	private bool IsMusic(string name)
	{
		return name.StartsWith("Music");
	}
	
	private bool Enabled(string name)
	{
		return IsMusic(name) ? GlobalData.MusicEnabled : GlobalData.SoundEnabled;
	}
	
	/// <summary>
	/// Starts the sound from the beginning. Music that is already playing keeps playing (a fade-out
	/// of it is called off) instead of restarting.
	/// </summary>
	public void PlaySound(string name)
	{
		AudioSource source = GetSource(name);
		if (source == null)
		{
			return;
		}
		
		source.mute = !Enabled(name);
		
		if (fading.Contains(source))
		{
			fading.Remove(source);
			source.volume = 1f;
			if (IsMusic(name))
			{
				return;
			}
		}
		else if (IsMusic(name) && source.isPlaying)
		{
			return;
		}
		
		source.volume = 1f;
		source.Play();
	}
	
	public void PlayRandomSound(string[] names)
	{
		PlaySound(names[Random.Range(0, names.Length)]);
	}
	
	public void StopSound(string name)
	{
		AudioSource source = GetSource(name);
		if (source != null)
		{
			fading.Remove(source);
			source.volume = 1f;
			source.Stop();
		}
	}
	
	public bool SoundIsPlaying(string name)
	{
		AudioSource source;
		return sources.TryGetValue(name, out source) && source != null && source.isPlaying;
	}
	
	/// <summary>
	/// Fades a playing sound out and then stops it; a sound that is not playing is left alone.
	/// </summary>
	public void FadeSoundOut(string name)
	{
		AudioSource source;
		if (sources.TryGetValue(name, out source) && source != null && source.isPlaying && !fading.Contains(source))
		{
			fading.Add(source);
		}
	}
	
	/// <summary>
	/// Applies the current GlobalData flags to every sound, so calling it twice changes nothing.
	/// </summary>
	public void MuteUnmute()
	{
		foreach (KeyValuePair<string, AudioSource> pair in sources)
		{
			if (pair.Value != null)
			{
				pair.Value.mute = !Enabled(pair.Key);
			}
		}
	}
}
