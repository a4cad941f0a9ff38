/*
 * Holds an error code and description, and ToString joins them into one line.
 */
using System;

namespace PlayHaven
{

	public class Error
	{
		public int code;
		public string description = String.Empty;
		
		public override string ToString ()
		{
			return String.Concat("code: ", this.code, ", description: ", this.description);
		}
	}

}
