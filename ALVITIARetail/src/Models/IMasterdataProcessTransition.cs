using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A transition between two statuses of a process, with the statuses it leads to on ok and not
    /// ok.
    /// </summary>
    public interface IMasterdataProcessTransition
    {
        RowIdentifier id { get; }
        string type { get; }
        RowIdentifier source_status_id { get; }
        RowIdentifier target_status_id_ok { get; }
        RowIdentifier target_status_id_notok { get; }
        string button_text { get; }
        string approval_email { get; }
    }
}
