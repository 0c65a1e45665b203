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

        /// <summary>
        /// A locked-down device that runs only this app.
        /// </summary>
        Android_Kiosk,
        Droid = Android,

        /// <summary>
        /// The Material look (Android's): <see cref="Platform.Is(UserInterface)"/> holds on Android.
        /// </summary>
        MATERIAL = 100,

        /// <summary>
        /// A desktop computer: <see cref="Platform.Is(UserInterface)"/> holds for desktop
        /// interfaces.
        /// </summary>
        PC = 101,

        /// <summary>
        /// The Windows desktop: <see cref="Platform.Is(UserInterface)"/> holds for desktop
        /// interfaces on Windows.
        /// </summary>
        DesktopWPF = 102,
    }
}
