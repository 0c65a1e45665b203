namespace ALVITIA.Skia
{
	/// <summary>
	/// Keys a desktop host sends to SkiaHost.SendKeyDown / SendKeyUp.
	/// </summary>
	public enum SkiaKey
	{
		None,
		Back,
		Tab,
		Return,
		Escape,
		Delete,
		Left,
		Up,
		Right,
		Down,
		Home,
		End,
		LeftShift,
		RightShift,
		LeftCtrl,
		RightCtrl,
		LeftAlt,
		RightAlt,
		A,
		C,
		K,
		V,
		X,
		Y,
		Z,
		F7,
		F8,
		F9
	}
}
