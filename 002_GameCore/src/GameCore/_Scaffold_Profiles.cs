namespace GameCore
{
	public abstract partial class DanceMove { public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); } public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); } }
	public sealed partial class DateRecord { public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); } public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); } }
}
