namespace ALVITIA.Standard
{
    /// <summary>
    /// How a list page searches its rows (handed to each row's SearchRanking); the default
    /// searches every text of a row.
    /// </summary>
    public struct SearchOptions
    {
    }
}
