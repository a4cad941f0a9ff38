/*
 * Holds one social post's network and success flag; the defaults mean no post, succeeded.
 */
namespace GameCore
{
	public sealed class SocialPostResult
	{
		public SocialPostType PostType = SocialPostType.NoPost;
		public bool Succeeded = true;

		public enum SocialPostType
		{
			Twitter		= 0,
			Facebook	= 1,
			NoPost	    = 2
		}
	}
}
