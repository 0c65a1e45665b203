/*
 * Lists surveys for an optional shop and survey list type in two groups: surveys to fill in, and
 * the current user's pending survey actions that carry action data. _updateListInternalAsync loads
 * both groups through services, drops empty ones and flattens them into table items. _viewValue
 * turns a selected item into navigation to FmsSurveyPage. Both methods use the shop and list type
 * fixed by the constructor, and the new button and search are turned off.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Collections;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    [DefaultPagePermissions("fms-appuser")]
    public class FmsListSurveysPage : ListPage
    {
        private readonly ShopModel? shop;
        private readonly FmsListTypeSurveyModel? fms_list_type_survey;

        public FmsListSurveysPage(IWindowContext window_context, FmsListTypeSurveyModel? fms_list_type_survey, ShopModel? shop)
            : base(window_context, "#surveys", Tables.GetTableName(typeof(FmsSurveyModel)))
        {
            this.shop = shop;
            this.fms_list_type_survey = fms_list_type_survey;
        }

        protected override bool _shouldShowButtonNew() => false;

        protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no fms_surveys found!");

        /// <summary>
        /// Only runs its own handling when the base class declines the item. A survey item returns
        /// true at once, before its visibility check finishes, so a hidden survey counts as handled
        /// even though nothing opens.
        /// </summary>
        protected override bool _viewValue(Item item, out Type? page_type, out Func<BasePageControl?>? page_func)
        {
            var result = base._viewValue(item, out page_type, out page_func);
            if (!result)
            {
                if (item is TableItem<FmsSurveyModel> itemFmsSurvey)
                {
                    Task.Run(async () =>
                    {
                        var fms_survey = itemFmsSurvey.Payload;
                        if (await fms_survey.IsVisibleAsync(shop))
                        {
                            // The visibility check runs on a background task, so navigation is
                            // sent back to the main thread.
                            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
                            {
                                await _window_context.GetNavigation().NavigateToAsync(() => new FmsSurveyPage(_window_context, itemFmsSurvey.Payload, null, shop));
                            });
                        }
                    }).Forget();
                    result = true;
                }
                // Action items instead hand back a page type and factory for the caller to open,
                // passing the action so the page can continue it. If the action has no survey,
                // result stays false.
                if (item is TableItem<FmsSurveyActionModel> itemFmsSurveyAction)
                {
                    var fms_survey = itemFmsSurveyAction.Payload.GetFmsSurvey();
                    if (fms_survey != null)
                    {
                        page_type = typeof(FmsSurveyPage);
                        page_func = () => new FmsSurveyPage(_window_context, fms_survey, itemFmsSurveyAction.Payload, shop);
                        result = true;
                    }
                }
            }
            return result;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            // Diagnostics are on if the setting is enabled or the platform reports a debug build,
            // and the flag goes to the survey service.
            var show_diagnostics = _wrapper.Settings().Get(FrameworkSettings.DebugVisibilityDiagnostics) || global::Platform.Is(global::OperatingSystem.DEBUG);
            // Falls back to the default id when no shop is given, and this value is written into
            // every survey item below.
            var shop_id = shop?.id ?? default;
            var items = new List<Grouping<string, Model>>();
            var list_all_items = await _wrapper.Get<FmsSurveyService>().GetByShopAsync(shop, fms_list_type_survey, show_diagnostics);
            list_all_items = FilterSurveys(list_all_items);
            items.Add(new Grouping<string, Model>("#fill in fms_survey", list_all_items));

            // CurrentUser must be set here, or the null-forgiving access fails.
            var incomplete_surveys = (await _wrapper.Get<FmsSurveyActionService>().GetByAsync(null, _wrapper.AuthenticationDetails.CurrentUser!.user_ids, shop, 0, fms_list_type_survey, pending_only: true)).Where(a => a.HasActionData).ToImmutableArray();
            items.Add(new Grouping<string, Model>("#incomplete surveys", incomplete_surveys));

            // Drops groups with no items so none of them reach the flattened list.
            items = items.Where(grouping => grouping.Count > 0).ToList();
            return ListItemHelper.UnWrapGroupedList(items, table =>
            {
                if (table is FmsSurveyModel survey)
                {
                    survey.SetPropertyValue("shop_id", shop_id);
                    return new TableItem<FmsSurveyModel>(survey);
                }
                if (table is FmsSurveyActionModel survey_action)
                {
                    return new TableItem<FmsSurveyActionModel>(survey_action);
                }
                // Any other model becomes a small empty spacer item.
                return new SpecialListItem.EmptySpaceSmall();
            });
        }

        /// <summary>
        /// A survey is hidden only when both conditions hold. A matching name with type 3 is
        /// dropped, while the same name with type 2 is kept.
        /// </summary>
        protected virtual IReadOnlyList<FmsSurveyModel> FilterSurveys(IReadOnlyList<FmsSurveyModel> surveys)
        {
            // hide report surveys of survey type 3
            return surveys.Where(s => !s.fms_survey_name.Contains("Einsatzbericht") || s.fms_type_survey_id != (RowIdentifier)3L).ToImmutableArray();
        }

        protected override bool _isSearchEnabled => false;
    }
}
