namespace ALVITIA.Forms
{
	/// <summary>
	/// How a list control turns its rows into options (IOptionListControl.GetOptions); the
	/// default converts all rows as shown.
	/// </summary>
	public struct OptionConversionParameters
	{
	}
}
