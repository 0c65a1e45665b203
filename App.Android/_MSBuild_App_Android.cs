/// <summary>
/// Holds the Android app's build metadata as string fields and, through Apply, copies the same
/// values into Platform.MSBuild for other code to read there. Apply assigns its own literals rather
/// than reading these fields, so an edit must be made in both places.
/// </summary>
public static class _MSBuild_App_Android
{
    public static void Apply()
    {
        Platform.MSBuild.AppVersionMajor = "3";
        Platform.MSBuild.AppVersionMinor = "2";
        Platform.MSBuild.AppVersionPatch = "4";
        Platform.MSBuild.AppVersionBuild = "2758";
        // The full name is the four parts joined with dots, so 3, 2, 4 and 2758 give 3.2.4.2758;
        // nothing computes it, so changing a part means editing this string too.
        Platform.MSBuild.AppVersionName = "3.2.4.2758";
        Platform.MSBuild.BuildUnixTimestamp = "1603916809";
        Platform.MSBuild.ExecutableName = "";
        Platform.MSBuild.ProjectName = "App.Android";
        Platform.MSBuild.GitBranch = "prod_android_estore_tallerel";
        Platform.MSBuild.CompilerOS = "Windows_NT";
        Platform.MSBuild.CompilerHostName = "build-host.example";
        Platform.MSBuild.AppNameShort = "estore_tallerel";
        Platform.MSBuild.XamarinAndroidVersion = "11.0.2-0";
        Platform.MSBuild.AndroidSdkToolsVersion = "26.1.1";
        Platform.MSBuild.AndroidSdkPlatformToolsVersion = "29.0.5";
        Platform.MSBuild.AndroidSdkBuildToolsVersion = "29.0.2";
        Platform.MSBuild.AndroidNdkVersion = "16.1";
        Platform.MSBuild.TargetFrameworkVersion = "v9.0";
        // Flags are kept as the strings True and False, not bools, so readers must compare or
        // parse text.
        Platform.MSBuild.AotAssemblies = "True";
        Platform.MSBuild.AndroidSupportedAbis = "arm64-v8a";
        Platform.MSBuild.EnableLLVM = "False";
    }

    /// <summary>
    /// These fields are writable and Apply never reads them, so reassigning one at runtime does not
    /// change what Apply sets.
    /// </summary>
    public static string AppVersionMajor = "3";

    public static string AppVersionMinor = "2";

    public static string AppVersionPatch = "4";

    public static string AppVersionBuild = "2758";

    /// <summary>
    /// This is the same hand-kept dotted join as in Apply and must stay in step with the four parts
    /// above.
    /// </summary>
    public static string AppVersionName = "3.2.4.2758";

    public static string BuildUnixTimestamp = "1603916809";

    public static string ExecutableName = "";

    public static string ProjectName = "App.Android";

    public static string GitBranch = "prod_android_estore_tallerel";

    public static string CompilerOS = "Windows_NT";

    public static string CompilerHostName = "build-host.example";

    public static string AppNameShort = "estore_tallerel";

    public static string XamarinAndroidVersion = "11.0.2-0";

    public static string AndroidSdkToolsVersion = "26.1.1";

    public static string AndroidSdkPlatformToolsVersion = "29.0.5";

    public static string AndroidSdkBuildToolsVersion = "29.0.2";

    public static string AndroidNdkVersion = "16.1";

    public static string TargetFrameworkVersion = "v9.0";

    public static string AotAssemblies = "True";

    public static string AndroidSupportedAbis = "arm64-v8a";

    public static string EnableLLVM = "False";
}
