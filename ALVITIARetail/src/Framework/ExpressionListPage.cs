/*
 * Lists the function and test expressions of an expression context as rows grouped under one
 * header per code source, and opens a code view page for a chosen expression row. Creating new
 * items and searching are both turned off for this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    [DefaultPagePermissions("app-superadmin")]
    public class ExpressionListPage : ListPage, IPermissionsDisable
    {
        /// <summary>
        /// Called once for each list rebuild and again each time a view page is built, rather than
        /// holding one context for the page's lifetime.
        /// </summary>
        private readonly Func<ExpressionContextBase> _context_func;

        public ExpressionListPage(IWindowContext window_context, Func<ExpressionContextBase> context_func) :
            base(window_context, "Code")
        {
            _context_func = context_func;
        }

        protected override bool _shouldShowButtonNew() => false;

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            IExpression? function;
            var rv = base._viewValue(item, out page_type, out page_func);
            // The base handler gets the first chance; only rows it leaves unhandled that carry a
            // non-null expression payload open an ExpressionViewPage titled with the expression's
            // description.
            if (!rv && item is NonTableItem<IExpression> expression_item && (function = expression_item.Payload) != null)
            {
                page_type = typeof(ExpressionViewPage);
                page_func = () => new ExpressionViewPage(
                    _window_context, function.Description, _context_func(), function);

                rv = true;
            }

            return rv;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            var context = _context_func();
            // Every named script is loaded first so that the functions and tests queried next
            // include those from all scripts.
            foreach (var name in context.GetScriptNames())
                context.LoadScriptIfNotLoaded(name);

            var functions = context.GetFunctions();
            var test_functions = context.GetTests();
            // Sorting by description before grouping keeps each group's rows in description order;
            // the group key is "table: id" when the source has a code table name (table T and
            // entity 7 give "T: 7"), otherwise "unknown source".
            var expressions =
                from e in functions.OfType<IExpression>().Concat(test_functions.OfType<IExpression>())
                orderby e.Description
                group e by
                    e.Source.CodeTableName is {} table_name &&
                    e.Source.CodeEntityId is var entity_id
                        ? $"{table_name}: {entity_id}"
                        : "unknown source"
                into g
                orderby g.Key
                select g;

            var rv = new List<Item>();
            foreach (var source_group in expressions)
            {
                // Each group becomes a header row followed by its expression rows, giving one flat
                // list in key order.
                rv.Add(new HeaderItem<string>(source_group.Key));
                foreach (var expression in source_group)
                {
                    rv.Add(new NonTableItem<IExpression>(expression));
                }
            }

            return rv;
        }

        protected override bool _isSearchEnabled => false;
    }

}
