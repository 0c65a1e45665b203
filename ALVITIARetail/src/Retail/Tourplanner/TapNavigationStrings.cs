namespace ALVITIA.Retail.Tourplanner
{
    /// <summary>
    /// Button texts of the planner's dialogs ("#yes", "#cancel"), in the user's language.
    /// </summary>
    public static class TapNavigationStrings
    {
        public static string Get(string key) => key.Translate();
    }
}
