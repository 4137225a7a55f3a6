// Stand-in for Unity's engine: AudioSource (no sound; playback state follows the clip length in game time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		// What was started, for tests: clip names of Play and PlayOneShot calls.
		public List<string> Played = new List<string>();
		bool _playing, _paused;
		float _start, _pausedAt;

		float Length => clip != null ? clip.length : 0f;
		float Elapsed => _paused ? _pausedAt : Time.time - _start;

		public bool isPlaying
		{
			get
			{
				if (!_playing || _paused) return false;
				if (!loop && Elapsed >= Length) _playing = false;
				return _playing;
			}
		}

		void OnEnable() { if (playOnAwake && clip != null && !_playing) Play(); }
		void OnDisable() { _playing = false; _paused = false; }

		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			_playing = true; _paused = false; _start = Time.time;
			Played.Add(clip != null ? clip.name : "(no clip)");
		}
		public void Stop() { _playing = false; _paused = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
			Played.Add(c.name);
		}
	}
}
