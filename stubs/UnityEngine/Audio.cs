// Part of a stand-in for the Unity engine (headless, only what the game uses): audio clips and sources. Nothing is
// heard; a source counts as playing for the length of its clip.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds (from the .wav header).</summary>
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startTime;

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>True from Play until the clip's length has elapsed (game time), or until Stop when looping.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) return false;
				if (loop) return true;
				return Time.time - startTime < clip.length;
			}
		}
	}
}
