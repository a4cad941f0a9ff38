namespace GameCore
{
	/// <summary>
	/// Volumes by kind of sound: music, dance and previews follow the music switch, effects and
	/// voices the sound switch, of the current user or, without one, of the session.
	/// </summary>
	sealed class AudioSettings : Singleton<AudioSettings>
	{
		internal float GetVolume(SoundKind kind)
		{
			ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
			SessionState session = Singleton<SessionState>.Instance;
			bool on;
			if (kind == SoundKind.Sfx || kind == SoundKind.VOICE)
				on = user != null ? user.SoundEnabled : session.SoundOn;
			else
				on = user != null ? user.MusicEnabled : session.MusicOn;
			return on ? 1f : 0f;
		}
	}
}
