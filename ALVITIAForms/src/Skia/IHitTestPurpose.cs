using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// One or more hit test purposes asked in one pass over the renderer tree.
	/// </summary>
	public interface IHitTestPurpose
	{
		int Count { get; }

		/// <summary>
		/// Tests every purpose: single_result gets the index and result of each, and
		/// combined_result the results joined by the purpose's operator.
		/// </summary>
		void Check(Func<HitTestPurposeKind, bool> test, Action<int, bool> single_result, Action<bool> combined_result);
	}
}
