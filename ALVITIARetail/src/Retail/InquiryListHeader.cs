namespace ALVITIA.Retail
{
	/// <summary>
	/// Group headers of the inquiry list: open inquiries first, then the finished ones.
	/// </summary>
	public enum InquiryListHeader
	{
		Offen = 0,
		Abgeschlossen = 1,
	}
}
