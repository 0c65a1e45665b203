namespace ALVITIA.Skia
{
	/// <summary>
	/// The renderer found for the purposes together (Renderer, Depth) and for each purpose on its
	/// own (SingleResults, in the order the purposes were given).
	/// </summary>
	public sealed class HitTestResult
	{
		public struct Single
		{
			public SkiaBaseRenderer Renderer;
			public int Depth;
		}

		public SkiaBaseRenderer Renderer;
		public int Depth;
		public readonly Single[] SingleResults;

		public HitTestResult(IHitTestPurpose purposes)
		{
			SingleResults = new Single[purposes.Count];
		}
	}
}
