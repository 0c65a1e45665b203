using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A status of a process (ticket or request type) in the masterdata export.
    /// </summary>
    public interface IMasterdataProcessStatus
    {
        RowIdentifier id { get; set; }
        string title { get; set; }
        string name { get; set; }
        string type { get; set; }
    }
}
