namespace ALVITIA.Skia
{
	public enum HitTestPurposeKind
	{
		HOVER,
		TAP,
		WHEEL,
		BUTTON_LEFT_CLICK,
		BUTTON_LEFT_DRAG,
		BUTTON_RIGHT_CLICK,
		BUTTON_ALL,
		FOCUS_GET,
		FOCUS_VIEW,
		FOCUS_FIRST,
		FOCUS_REMOVE
	}

	public enum HitTestPurposeOperator
	{
		OR,
		AND
	}
}
