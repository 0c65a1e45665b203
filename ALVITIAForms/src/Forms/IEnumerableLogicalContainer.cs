using System.Collections.Generic;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A container that lists its parts itself (in visual order) for tree walks.
	/// </summary>
	public interface IEnumerableLogicalContainer
	{
		IEnumerable<object> GetLogicalChildren();
	}

	/// <summary>
	/// A container with one content view.
	/// </summary>
	public interface IContainerWithSingleContent
	{
		Xamarin.Forms.View ContentView { get; set; }
	}
}
