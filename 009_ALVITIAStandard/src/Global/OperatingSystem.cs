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
}
