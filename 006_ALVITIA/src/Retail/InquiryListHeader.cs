namespace ALVITIA.Retail
{
    /// <summary>
    /// The two groups of the inquiry list: open and finished inquiries.
    /// </summary>
    public enum InquiryListHeader
    {
        Offen,
        Abgeschlossen,
    }
}
