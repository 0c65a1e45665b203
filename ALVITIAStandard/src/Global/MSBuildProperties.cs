/// <summary>
/// The build's facts (version, branch, toolchain) that the head's generated class fills at start,
/// as text, the way MSBuild hands them over.
/// </summary>
public sealed class MSBuildProperties
{
    public string AndroidNdkVersion { get; set; } = "";
    public string AndroidSdkBuildToolsVersion { get; set; } = "";
    public string AndroidSdkPlatformToolsVersion { get; set; } = "";
    public string AndroidSdkToolsVersion { get; set; } = "";
    public string AndroidSupportedAbis { get; set; } = "";
    public string AotAssemblies { get; set; } = "";
    public string AppNameShort { get; set; } = "";
    public string AppVersionBuild { get; set; } = "";
    public string AppVersionMajor { get; set; } = "";
    public string AppVersionMinor { get; set; } = "";
    public string AppVersionName { get; set; } = "";
    public string AppVersionPatch { get; set; } = "";
    public string BuildUnixTimestamp { get; set; } = "";
    public string CompilerHostName { get; set; } = "";
    public string CompilerOS { get; set; } = "";
    public string EnableLLVM { get; set; } = "";
    public string ExecutableName { get; set; } = "";
    public string GitBranch { get; set; } = "";
    public string ProjectName { get; set; } = "";
    public string TargetFrameworkVersion { get; set; } = "";
    public string XamarinAndroidVersion { get; set; } = "";
}
