using ALVITIA.DatabaseSchema;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The names of rows for labels, with a text for no row.
    /// </summary>
    public static class ModelLabelExtensions
    {
        public static string ToLabelLong(this Model model, string null_text = "") => model == null ? null_text : model.DisplayNameLong;

        public static string ToLabelShort(this Model model, string null_text = "") => model == null ? null_text : model.DisplayNameShort;
    }
}
