/*
 * Converts strings to UTF-8 bytes and back through one UTF8Encoding shared by the singleton
 * instance.
 */
using System.Text;
namespace GameCore
{
	sealed class Utf8Wrapper: Singleton<Utf8Wrapper>
	{
		private UTF8Encoding encoding;
		
		internal Utf8Wrapper()
		{
			// With the default settings, invalid bytes decode to replacement characters instead of
			// throwing.
			this.encoding = new UTF8Encoding();
		}

		internal byte[] GetBytes(string text)
		{
			return encoding.GetBytes(text);
		}

		internal string GetString(byte[] bytes)
		{
			return encoding.GetString(bytes);
		}
	}
}
