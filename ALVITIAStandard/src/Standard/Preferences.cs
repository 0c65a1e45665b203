namespace ALVITIA.Standard
{
    /// <summary>
    /// Home of the app's preference helpers; the survey models import it statically.
    /// </summary>
    public static class Preferences
    {
    }
}
