namespace ALVITIA.Framework
{
    /// <summary>
    /// The app's named texts: a text key ("barcode scanner setup") in the user's language, through
    /// the translation service.
    /// </summary>
    public static class Appn
    {
        public static string String(string key)
        {
            return ("#" + key).Translate();
        }
    }
}
