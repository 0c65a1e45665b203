namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// A bool that can also be "no opinion" (Unknown), stored per scope on a view.
    /// </summary>
    public enum NullableBool
    {
        Unknown = 0,
        False = 1,
        True = 2
    }
}
