namespace ALVITIA.Models
{
    /// <summary>
    /// Base of the read-only copies of process masterdata (types, statuses, transitions of tickets
    /// and requests) that are serialised for export.
    /// </summary>
    public abstract class MasterdataObject
    {
    }
}
