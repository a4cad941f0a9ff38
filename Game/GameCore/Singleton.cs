using System;

namespace GameCore
{
	/// <summary>
	/// One shared instance per class, made on first use; the class's constructor may be non-public.
	/// </summary>
	public abstract class Singleton<T> where T : class
	{
		static T instanceField;

		public static T Instance
		{
			get
			{
				if (instanceField == null)
					instanceField = (T)Activator.CreateInstance(typeof(T), true);
				return instanceField;
			}
		}
	}
}
