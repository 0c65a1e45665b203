/// <summary>
/// A step of an Android activity's lifecycle, as Platform.Android.SendActivityStateChanged reports it.
/// </summary>
public enum ActivityState
{
    Created,
    Started,
    Resumed,
    Paused,
    Stopped,
    SaveInstanceState,
    Destroyed,
}
