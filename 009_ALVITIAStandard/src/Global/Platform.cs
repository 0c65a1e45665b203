/// <summary>
/// The facts of the platform the app runs on.
/// </summary>
public static class Platform
{
    public static MSBuildProperties MSBuild { get; } = new MSBuildProperties();
}
