namespace ALVITIA.Skia
{
	public static class DrawColors
	{
		public static readonly DrawColor Transparent = new DrawColor(0, 0, 0, 0);
		public static readonly DrawColor White = new DrawColor(255, 255, 255);
		public static readonly DrawColor WhiteSmoke = new DrawColor(245, 245, 245);
		public static readonly DrawColor Black = new DrawColor(0, 0, 0);
		public static readonly DrawColor Red = new DrawColor(255, 0, 0);
	}
}
