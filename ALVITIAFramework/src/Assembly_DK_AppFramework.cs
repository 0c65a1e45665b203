/// <summary>
/// Declares an empty sealed class with no members, state or behavior.
/// </summary>
public sealed class Assembly_DK_AppFramework
{
}
