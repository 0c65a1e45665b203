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

        /// <summary>
        /// The row as a select box choice (its id as key, its long or short name as title); no row
        /// gives the empty option.
        /// </summary>
        public static ALVITIA.Forms.Option ToOptionLong(this Model model) => model == null ? ALVITIA.Forms.Option.EmptyOption : ALVITIA.Forms.Option.From((OptionKey)model.id, model.DisplayNameLong);

        public static ALVITIA.Forms.Option ToOptionShort(this Model model) => model == null ? ALVITIA.Forms.Option.EmptyOption : ALVITIA.Forms.Option.From((OptionKey)model.id, model.DisplayNameShort);
    }
}
