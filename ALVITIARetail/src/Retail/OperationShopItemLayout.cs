/*
 * Lays out one operation-shop card as a framed grid of text rows, each filled by a callback when a
 * model is bound. Plain properties fill some rows. Others go through private formatters that hide
 * the attempt, progress, merchandiser and date rows when there is nothing to show.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema.Extensions;
using ALVITIA.DataSources;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Forms.Extensions;

namespace ALVITIA.Retail
{
    public sealed class OperationShopItemLayout : ItemLayout<OperationShopModel>
    {
        public OperationShopItemLayout(IWindowContext window_context)
            : base(window_context, true)
        {
            this.SetHasFrame(true);
        }

       

        protected override void InitializeCell()
        {
            // row++ gives each field its own grid row in order, so the seven fields land in rows 0
            // to 6.
            int row = 0;

            _builder.AddText(row++, 0, 1, 2, (it, o, row)=>
            {
                // A null model gives null text; the operation group may also be missing, and then
                // the title is null too.
                o.Text = row?.GetOperation().GetOperationGroup()?.GetTitle();
            }, (o) => o.FontAttributes = FontAttributes.Bold);

            _builder.AddText(row++, 0, 1, 2, (it, o, row) =>
            {
                o.Text = row?.GetOperation().operation_name;
            }, (o) => o.FontAttributes = FontAttributes.Bold);

            _builder.AddText(row++, 0, 1, 2, (it, o, row) =>
            {
                o.Text = row?.GetOperation().operation_subtitle;
            }, (o) => o.FontAttributes = FontAttributes.None);

            _builder.AddText(row++, 0, 1, 2, (it, o, row) =>
            {
                o.Text = this._formatAttempt(row);
            }, null, Xamarin.Forms.LineBreakMode.TailTruncation, align_right: true);

            _builder.AddTextWithHeader(row++, 0, "#progress: ", (it, o, row) =>
            {
                o.Text = this._formatProgress(row);
            }, null, Xamarin.Forms.LineBreakMode.TailTruncation, align_right: true);

            _builder.AddTextWithHeader(row++, 0, "#operation_shop tourplanner merchandiser: ", async(it, o, row) =>
            {
                // This callback awaits the tourplanner lookup, so this row can fill in after the
                // others.
                o.Text = await _formatTourMerchandiserAsync(row);
            }, null, Xamarin.Forms.LineBreakMode.TailTruncation, align_right: true);

            _builder.AddTextWithHeader(row++, 0, "#operation_shop tourplanner date: ", (it, o, row) =>
            {
                o.Text = this._formatTourDate(row);
            }, null, Xamarin.Forms.LineBreakMode.TailTruncation, align_right: true);
        }



        /// <summary>
        /// The number is formatted into the key before Translate runs, so attempt 3 translates
        /// "#operation_shop_attempt 3 long". Attempts below 2 show an empty line.
        /// </summary>
        string _formatAttempt(OperationShopModel operation_shop)
        {
            if (operation_shop.operation_shop_attempt >= 2)
            {
                return string.Format("#operation_shop_attempt {0} long", operation_shop.operation_shop_attempt).Translate();
            }
            else
            {
                return string.Empty;
            }
        }



        string _formatProgress(OperationShopModel operation_shop)
        {
            // Progress counts actions whose action_status is non-empty. For example, 5 actions
            // with 3 statuses set give "3 von 5", and no actions give the translated unknown text.
            var actions = operation_shop.GetActions();

            if (actions.Count > 0)
            {
                return actions.Count(a => !string.IsNullOrEmpty(a.action_status)) + " von " + actions.Count;
            }
            else
            {
                return "#unknown".Translate();
            }
        }



        async Task<string> _formatTourMerchandiserAsync(OperationShopModel operation_shop)
        {
            // An empty string is passed to the lookup, and a whitespace-only result collapses to
            // an empty string.
            var result = await operation_shop.GetTourplannerTextUserAsync(string.Empty);

            if (string.IsNullOrWhiteSpace(result) == false)
            {
                return result;
            }

            return string.Empty;
        }

        string _formatTourDate(OperationShopModel operation_shop)
        {
            // Only cells with indent 0 show a date; indented cells leave the row blank.
            if (this.GetIndent() != 0) return string.Empty;

            var result = operation_shop.GetTourplannerTextDate();
      
            if (string.IsNullOrWhiteSpace(result) == false)
            {
                return result;
            }

            return string.Empty;
        }



        /// <summary>
        /// Nothing is set up here; all content comes from the callbacks registered in
        /// InitializeCell.
        /// </summary>
        protected override void SetupCell(OperationShopModel row)
        {
        }
    }
}
