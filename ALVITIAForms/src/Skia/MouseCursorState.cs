namespace ALVITIA.Skia
{
	public enum MouseCursorState
	{
		None,
		DEFAULT,
		ARROW,
		HAND,
		HAND_POINT,
		N
	}
}
