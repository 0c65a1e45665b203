namespace ALVITIA.Forms
{
	/// <summary>
	/// What an edit field holds, so the platform can offer stored values (autofill).
	/// </summary>
	public enum AutoFillHint
	{
		None = 0,
		Off = None,
		User,
		Email,
		Password,
		Telephone
	}
}
