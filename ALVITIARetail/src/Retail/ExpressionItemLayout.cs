using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of an expression operator: the operator in bold and its description.
    /// </summary>
    public sealed class ExpressionItemLayout : ItemLayout<IExpression>
    {
        public ExpressionItemLayout(IWindowContext window_context) : base(window_context, false)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, (it, o, row) => { o.Text = row.Operator; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, (it, o, row) => { o.Text = row.Description; }, only_if_not_empty: true);
        }
    }
}
