/*
 * Shows one expression as pseudo-code in a scrollable, word-wrapped text control; the text is
 * produced asynchronously in the page's initialization step rather than in the constructor.
 */
using ALVITIA.AppEnvironment;
using ALVITIA.Expressions;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    public sealed class ExpressionViewPage : PageControl, IPermissionsDisable
    {
        private readonly IExpression _expression;

        public ExpressionViewPage(IWindowContext window_context, string title, IExpressionContext context, IExpression expression) : base(window_context, title)
        {
            _expression = expression;
            IsIsolatedPage = true;
            IsDeserializable = false;

            var text_code = new TextControl(_window_context) { LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap };
            Content = new Xamarin.Forms.ScrollView { Content = text_code };

            Initialize.Add(0, async () =>
            {
                // The pseudo target is pushed onto the given context only around the processing
                // call and popped right after it; a null result leaves the text empty.
                context.PushTarget(ExpressionTargetLanguage.Pseudo);
                var y = (await ExpressionHelper.ProcessExpressionAsync(context, expression, 0))?.ToString();
                context.PopTarget();
                text_code.Text = y ?? string.Empty;
            });
        }
    }
}
