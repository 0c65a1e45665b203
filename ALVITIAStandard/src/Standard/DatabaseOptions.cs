namespace ALVITIA.Standard
{
    /// <summary>
    /// Options for choosing the app's database; the default names the app's one persistent
    /// database.
    /// </summary>
    public readonly struct DatabaseOptions
    {
    }
}
