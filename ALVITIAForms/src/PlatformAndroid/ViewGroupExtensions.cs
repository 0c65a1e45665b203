/*
 * Lazily walks a view tree depth-first and yields each descendant of type T, at any depth, in
 * child order.
 */
using System.Collections.Generic;

namespace ALVITIA.PlatformAndroid
{
	internal static class ViewGroupExtensions
	{
		internal static IEnumerable<T> GetChildrenOfType<T>(this Android.Views.ViewGroup self) where T : Android.Views.View
		{
			for (int i = 0; i < self.ChildCount; i++)
			{
				var child = self.GetChildAt(i);
				if (child is T childAsT)
				{
					yield return childAsT;
				}
				// A matching ViewGroup is yielded first and then searched, so parents come before
				// their children.
				if (child is Android.Views.ViewGroup)
				{
					foreach (var result in GetChildrenOfType<T>(child as Android.Views.ViewGroup))
					{
						yield return result;
					}
				}
			}
		}
	}
}
