using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A tab of a form: the top level that blocks and fields are placed on.
    /// </summary>
    public interface IFormTab : IFormItem
    {
        RowIdentifier form_tab_id { get; }
        string form_tab_name { get; }
        string form_tab_title { get; }
        /// <summary>
        /// 1 when the tab may be read (written) in this context (app or web), else 0.
        /// </summary>
        uint form_tab_read_in_app { get; }
        uint form_tab_write_in_app { get; }

        IExpression GetReadRule();
        IExpression GetWriteRule();

        Table Table { get; }
    }
}
