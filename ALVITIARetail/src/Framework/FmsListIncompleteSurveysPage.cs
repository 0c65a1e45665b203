/*
 * Lists the current user's survey actions for the work day that already hold action data, as a
 * single group, and opens a survey page when one is tapped. The shop given to the constructor is
 * passed to the action query and to every survey page opened from here. _viewValue handles survey
 * and survey-action items only when the base class declined the item. The new-item button and
 * search are turned off.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using ALVITIA.Collections;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    [DefaultPagePermissions("fms-appuser")]
    public sealed class FmsListIncompleteSurveysPage : ListPage
    {
        /// <summary>
        /// May be null, which is the constructor's default; it is forwarded unchanged to GetByAsync
        /// and to FmsSurveyPage.
        /// </summary>
        private readonly ShopModel shop;

        /// <summary>
        /// Constructor
        /// </summary>
        public FmsListIncompleteSurveysPage(IWindowContext window_context, ShopModel shop = null)
            : base(window_context, "#incomplete surveys", Tables.GetTableName(typeof(FmsSurveyModel)))
        {
            this.shop = shop;
        } // FmsListIncompleteSurveysPage

        /// <summary>
        /// It's not possible to create new fms_surveys from here
        /// </summary>
        protected override bool _shouldShowButtonNew()
        {
            return false;
        } // _shouldShowButtonNew

        /// <summary>
        /// Get the text no no results found
        /// </summary>
        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no fms_surveys found!");
        } // _getTextNoResultsFoundAsync

        /// <summary>
        /// Opens the fms_survey
        /// </summary>
        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // The base class gets the first chance; its out values are kept unless it returns
            // false and one of the type checks below matches.
            var view_value = base._viewValue(item, out page_type, out page_func);

            if (!view_value)
            {
                if (item is TableItem<FmsSurveyModel> itemFmsSurvey)
                {
                    page_type = typeof(FmsSurveyPage);
                    page_func = () =>
                    {
                        return new FmsSurveyPage(_window_context, itemFmsSurvey.Payload, null, shop);
                    };
                    view_value = true;
                }

                // For an action item, the survey is looked up now, outside the lambda; if
                // GetFmsSurvey returns null, view_value stays false and nothing opens.
                if (item is TableItem<FmsSurveyActionModel> itemFmsSurveyAction)
                {
                    var fms_survey = itemFmsSurveyAction.Payload.GetFmsSurvey();
                    if (fms_survey != null)
                    {
                        page_type = typeof(FmsSurveyPage);
                        page_func = () =>
                        {
                            return new FmsSurveyPage(_window_context, fms_survey, itemFmsSurveyAction.Payload, shop);
                        };
                        view_value = true;
                    } // if
                }
            } // if

            return view_value;
        } // _viewValue

        /// <summary>
        /// Update the current items
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            var input_objs = new List<Grouping<string, FmsSurveyActionModel>>();
            var fms_survey_actions = await _wrapper.Get<FmsSurveyActionService>().GetByAsync(user_ids: _wrapper.AuthenticationDetails.CurrentUser.user_ids, shop: shop, order_by_index: 0, within_work_day: true);
            // Only actions with HasActionData are kept; ToList materialises them so that the
            // ShowShopInCell flag set below stays on the same objects that go into the group.
            var incomplete_fms_surveys = fms_survey_actions.Where(a => a.HasActionData).ToList();
            foreach (var action in incomplete_fms_surveys)
            {
                action.ShowShopInCell = true;
            } // foreach
            input_objs.Add(new Grouping<string, FmsSurveyActionModel>("#incomplete surveys", incomplete_fms_surveys));
            // Removes the group when no action qualifies, so an empty result gives an empty list
            // with no group header.
            input_objs = input_objs.Where(grouping => grouping.Count > 0).ToList();

            return input_objs.UnWrapGroupedList();
        } // _updateListInternalAsync

        protected override bool _isSearchEnabled
        {
            get => false;
        } // _isSearchEnabled
    } // FmsListIncompleteSurveysPage
} // ALVITIA.Framework
