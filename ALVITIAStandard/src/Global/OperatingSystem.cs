/// <summary>
/// The operating system the app runs on (<see cref="Platform.OperatingSystem"/>).
/// </summary>
public enum OperatingSystem
{
    Unknown,
    Android,
    iOS,
    Windows,
    WinPhone,
    Uwp,
    MacOS,
    Linux,
    Web,
    ANDROID = Android,
    UWP = Uwp,
    Ios = iOS,
    WindowsPhone = WinPhone,
    Mac = MacOS,
    Xamarin_iOS = iOS,
    Xamarin_Forms_UWP = Uwp,

    /// <summary>
    /// Any Apple system: <see cref="Platform.Is(OperatingSystem)"/> holds on iOS and macOS.
    /// </summary>
    apple = 100,

    /// <summary>
    /// Not a system: <see cref="Platform.Is(OperatingSystem)"/> holds in a debug build.
    /// </summary>
    DEBUG = 101,

    /// <summary>
    /// Not a system: <see cref="Platform.Is(OperatingSystem)"/> holds while a test runtime
    /// (<see cref="Platform.IsTestRuntime"/>) drives the app.
    /// </summary>
    TEST_RUNTIME_HAS_BLAZED = 102,
}
