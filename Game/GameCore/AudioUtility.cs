using UnityEngine;

namespace GameCore
{
	static class AudioUtility
	{
		/// <summary>Gives the source the volume the player chose for that kind of sound.</summary>
		internal static void setSourceAudioSettings(AudioSource source, SoundKind kind)
		{
			if (source == null)
				return;
			source.volume = Singleton<AudioSettings>.Instance.GetVolume(kind);
			source.mute = source.volume <= 0f;
		}
	}
}
