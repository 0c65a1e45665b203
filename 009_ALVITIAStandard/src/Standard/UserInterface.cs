namespace ALVITIA.Standard
{
    /// <summary>
    /// The kind of user interface the app shows (<see cref="Platform.UserInterface"/>).
    /// </summary>
    public enum UserInterface
    {
        Unknown,
        Phone,
        Tablet,
        Desktop,
        Wide,
        FULL,
        iOS,
        Android,
        UWP,
        MAC,
    }
}
