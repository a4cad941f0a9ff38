using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// Plays short sounds by key on a few audio sources of a host object; the keys map to clips in
	/// Resources through the Clock tables.
	/// </summary>
	sealed class SoundPlayer
	{
		AudioSource[] sources = new AudioSource[0];
		readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		int nextSource;

		internal void Init(GameObject host, int channels)
		{
			sources = new AudioSource[channels];
			for (int i = 0; i < channels; i++)
			{
				sources[i] = host.AddComponent<AudioSource>();
				sources[i].playOnAwake = false;
			}
		}

		internal void AddMenuSfx(Dictionary<string, string> sounds)
		{
			foreach (KeyValuePair<string, string> sound in sounds)
				clips[sound.Key] = Resources.Load(sound.Value) as AudioClip;
		}

		internal void PlayMenuSound(string key)
		{
			AudioClip clip;
			if (sources.Length == 0 || !clips.TryGetValue(key, out clip) || clip == null)
			{
				Debug.Log("No sound for " + key);
				return;
			}
			AudioSource source = sources[nextSource];
			nextSource = (nextSource + 1) % sources.Length;
			source.clip = clip;
			AudioUtility.setSourceAudioSettings(source, SoundKind.Sfx);
			source.Play();
		}
	}
}
