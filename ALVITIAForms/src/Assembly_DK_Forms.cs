/// <summary>
/// Empty sealed class; it exists only to name the Forms assembly (services are registered from
/// the assembly that holds it).
/// </summary>
public sealed class Assembly_DK_Forms
{
}
