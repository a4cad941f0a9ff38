/*
 * Marker attribute for properties only; it carries no data of its own.
 */
using System;

namespace GameCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class SavedAttribute: Attribute
	{
		public SavedAttribute()
		{
		}
	}
}
