namespace ALVITIA.Skia
{
	/// <summary>
	/// Size of the surface a frame is drawn on.
	/// </summary>
	public readonly struct DrawInfo
	{
		public int DrawWidth { get; }
		public int DrawHeight { get; }

		public DrawInfo(int draw_width, int draw_height)
		{
			DrawWidth = draw_width;
			DrawHeight = draw_height;
		}

		public DrawRect Rect => new DrawRect(0, 0, DrawWidth, DrawHeight);
	}
}
