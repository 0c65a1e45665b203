using System;

namespace ALVITIA.Skia.Managed
{
	internal static class ColorArrayExtensions
	{
		/// <summary>
		/// Sets count pixels from start to value.
		/// </summary>
		public static void Fill(this DrawColor[] array, DrawColor value, int start, int count) => Array.Fill(array, value, start, count);
	}
}
