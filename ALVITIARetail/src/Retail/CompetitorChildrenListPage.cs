/*
 * Shows, for one competitor in one shop, the SIS, POS tool and POP material records that have no
 * pickup time yet, each kind under its own header with the newest first. The create menu offers
 * three localized texts, and _createValue matches the chosen text against the same properties to
 * pick the page to open. For viewing and the custom action, the base class is asked first, and
 * only when it declines does this page open the edit page for the three record types. The custom
 * action also sets TakePhotoOnLoad. The shop and competitor are set once in the constructor and
 * read by every method.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.AppEnvironment;
using ALVITIA.Ax;
using ALVITIA.DatabaseSchema;
using ALVITIA.Definitions;
using ALVITIA.Diagnostics;
using ALVITIA.Diagnostics.Logging;
using ALVITIA.Demo;
using ALVITIA.Extensions;
using ALVITIA.Http;
using ALVITIA.Models;
using ALVITIA.Services;
using ALVITIA.Transfer;

using Newtonsoft.Json.Linq;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ALVITIA.Forms;
using System.Linq.Expressions;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Sqlite;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions(new[] { "competitor-appuser" })]
    public class CompetitorChildrenListPage : ALVITIA.Framework.ListPage
    {
        private readonly ShopModel _shop;

        private readonly CompetitorModel _competitor;

        // The competitor must not be null because the title is read from it. The title falls back
        // to "#competitor" when GetPageTitle returns null. The table name passed to the base comes
        // from the POP material model type.
        public CompetitorChildrenListPage(
            ALVITIA.Forms.IWindowContext window_context,
            ShopModel shop,
            CompetitorModel competitor)
            : base(window_context, competitor.GetPageTitle() ?? "#competitor", Tables.GetTableName(typeof(CompetitorPopmaterialModel)))
        {
            // The shop may be null, which _updateListInternalAsync handles, but _createValue reads
            // _shop.id and _shop.server_id without a check.
            _shop = shop;
            _competitor = competitor;
        }

        public override async Task<ALVITIA.Forms.MenuDefinition> GetMenuAsync()
        {
            // The menu is built from the shop alone, so it is the same for every competitor of
            // that shop.
            return await ALVITIA.Retail.MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }

        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult<string>("#no competitor info found!");
        }

        // The key is translated first and {0} is replaced afterwards, so a translation must keep
        // the literal {0} for the competitor title to appear. Each access rebuilds the string, and
        // _createValue relies on that rebuilt string being equal to the one shown in the menu.
        private string _text_competitor_postool => "#competitor_postool of {0} competitor".Translate().Replace("{0}", _competitor._competitor_title);

        private string _text_competitor_sis => "#competitor_sis of {0} competitor".Translate().Replace("{0}", _competitor._competitor_title);

        private string _text_competitor_popmaterial => "#competitor_popmaterial of {0} competitor".Translate().Replace("{0}", _competitor._competitor_title);

        // The index comments give the menu order only; the chosen entry is resolved by comparing
        // strings, not by position.
        protected override ValueTuple<string[], string, string> _whatCanBeCreated() => new ValueTuple<string[], string, string>(new[] {
            _text_competitor_sis, // 0
            _text_competitor_postool, // 1
			_text_competitor_popmaterial, // 2
		}, "#what do you want to create", "#cancel");

        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            // At most one open SIS is expected per competitor, so an existing row is opened
            // read-only and a new one is prepared only when GetRow finds none.
            if (what == _text_competitor_sis)
            {
                CompetitorSisModel competitor_sis = this.Wrapper.Get<CompetitorSisService>().GetRow(
                    (s) => s.competitor_sis_competitor_id == _competitor.id);
                EditPageMode mode = EditPageMode.View;
                if (competitor_sis == null)
                {
                    // The new row is created in the shop's server instance and is not saved here.
                    // Paste mode hands it to the edit page as new data, with the delivery time set
                    // to now.
                    competitor_sis = new CompetitorSisModel(ALVITIA.DatabaseSchema.TableInstance.Create(_wrapper, _shop.server_id))
                    {
                        competitor_sis_shop_id = _shop.id,
                        competitor_sis_competitor_id = _competitor.id,
                        competitor_sis_time_delivery = UnixTimestamp.Now,
                    };
                    mode = EditPageMode.Paste;
                }
                page_type = typeof(CompetitorSisEditPage);
                page_func = () => new CompetitorSisEditPage(_window_context, mode, competitor_sis, true, true);
                return true;
            }
            else if (what == _text_competitor_postool)
            {
                // POS tool and POP material entries go through a type selection page first, with
                // the shop and this competitor passed as preselected, instead of opening an edit
                // page directly.
                page_type = typeof(TypeCompetitorPostoolSelectPage);
                page_func = () => new TypeCompetitorPostoolSelectPage(
                    _window_context,
                    new TypeCompetitorPostoolSelectOptions(
                        _window_context,
                        _shop.server_id,
                        shop: _shop,
                        competitor_preselected: _competitor));
                return true;
            }
            else if (what == _text_competitor_popmaterial)
            {
                page_type = typeof(TypeCompetitorPopmaterialSelectPage);
                page_func = () => new TypeCompetitorPopmaterialSelectPage(
                    _window_context,
                    new TypeCompetitorPopmaterialSelectOptions(
                        _window_context,
                        _shop.server_id,
                        shop: _shop,
                        competitor_preselected: _competitor));
                return true;
            }
            else
            {
                // An unrecognized choice returns false with both out values null, so the caller
                // opens nothing.
                page_type = null;
                page_func = null;
                return false;
            }
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // The base handler goes first. When it handles the item, its page_type and page_func
            // are returned unchanged.
            bool handled = base._viewValue(item, out page_type, out page_func);
            if (!handled)
            {
                // The pattern match also binds the typed item, so the lambda below captures the
                // payload and not the general Item.
                if (item is TableItem<CompetitorSisModel> itemCompetitorSis)
                {
                    page_type = typeof(CompetitorSisEditPage);
                    page_func = () => new CompetitorSisEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorSis.Payload, true, true);
                    return true;
                }
                else if (item is TableItem<CompetitorPostoolModel> itemCompetitorPostool)
                {
                    page_type = typeof(CompetitorPostoolEditPage);
                    page_func = () => new CompetitorPostoolEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorPostool.Payload, true, true);
                    return true;
                }
                else if (item is TableItem<CompetitorPopmaterialModel> itemCompetitorPopmaterial)
                {
                    page_type = typeof(CompetitorPopmaterialEditPage);
                    page_func = () => new CompetitorPopmaterialEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorPopmaterial.Payload, true, true);
                    return true;
                }
            }
            // When neither the base nor any branch matches, this returns false and keeps the out
            // values the base set.
            return handled;
        }

        protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // This mirrors _viewValue, except that the type argument is only passed on to the
            // base. Any of the three record kinds opens in View mode with TakePhotoOnLoad set, so
            // the page starts with a photo capture.
            bool handled = base._customValue(type, item, out page_type, out page_func);
            if (!handled)
            {
                if (item is TableItem<CompetitorSisModel> itemCompetitorSis)
                {
                    page_type = typeof(CompetitorSisEditPage);
                    page_func = () => new CompetitorSisEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorSis.Payload, true, true)
                    { TakePhotoOnLoad = true };
                    return true;
                }
                else if (item is TableItem<CompetitorPostoolModel> itemCompetitorPostool)
                {
                    page_type = typeof(CompetitorPostoolEditPage);
                    page_func = () => new CompetitorPostoolEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorPostool.Payload, true, true)
                    { TakePhotoOnLoad = true };
                    return true;
                }
                else if (item is TableItem<CompetitorPopmaterialModel> itemCompetitorPopmaterial)
                {
                    page_type = typeof(CompetitorPopmaterialEditPage);
                    page_func = () => new CompetitorPopmaterialEditPage(_window_context, ALVITIA.Forms.EditPageMode.View, itemCompetitorPopmaterial.Payload, true, true)
                    { TakePhotoOnLoad = true };
                    return true;
                }
            }

            return handled;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            // Without a shop no service is queried and the list is empty.
            if (_shop == null)
            {
                return new List<Item>();
            }
            else
            {
                var svcCompetitorSis = this.Wrapper.Get<CompetitorSisService>();
                // GetBy filters by competitor id, and the pickup check then runs in memory,
                // leaving only records not yet picked up. ToImmutableArray makes sure the query
                // runs once, so Length and the loop below use the same snapshot.
                var competitor_siss = svcCompetitorSis.GetBy((CompetitorSisModel c) => c.competitor_sis_competitor_id == _competitor.id).Where(c => c.competitor_sis_time_pickup.IsNull()).ToImmutableArray();
                var svcCompetitorPostool = this.Wrapper.Get<CompetitorPostoolService>();
                var competitor_postools = svcCompetitorPostool.GetBy((CompetitorPostoolModel c) => c.competitor_postool_competitor_id == _competitor.id).Where(c => c.competitor_postool_time_pickup.IsNull()).ToImmutableArray();
                var svcCompetitorPopmaterial = this.Wrapper.Get<CompetitorPopmaterialService>();
                var competitor_popmaterials = svcCompetitorPopmaterial.GetBy((CompetitorPopmaterialModel c) => c.competitor_popmaterial_competitor_id == _competitor.id).Where(c => c.competitor_popmaterial_time_pickup.IsNull()).ToImmutableArray();
                var items = new List<Item>();
                // A header is added only for a kind that has records. For example, 2 SIS, 0 POS
                // tool and 1 POP material give header, SIS, SIS, header, POP material, which is
                // five items with no POS tool header.
                if (competitor_siss.Length > 0)
                {
                    items.Add(new HeaderItem<string>("#headeritem competitor_sis"));
                    // OrderByDescending on stime puts the most recent record directly under the
                    // header. It is a stable sort, so records with equal stime keep their query
                    // order.
                    foreach (CompetitorSisModel competitor_sis in competitor_siss.OrderByDescending(c => c.stime))
                    {
                        items.Add(new TableItem<CompetitorSisModel>(competitor_sis));
                    }
                }
                if (competitor_postools.Length > 0)
                {
                    items.Add(new HeaderItem<string>("#headeritem competitor_postool"));
                    foreach (CompetitorPostoolModel competitor_postool in competitor_postools.OrderByDescending(c => c.stime))
                    {
                        items.Add(new TableItem<CompetitorPostoolModel>(competitor_postool));
                    }
                }
                if (competitor_popmaterials.Length > 0)
                {
                    items.Add(new HeaderItem<string>("#headeritem competitor_popmaterial"));
                    foreach (CompetitorPopmaterialModel competitor_popmaterial in competitor_popmaterials.OrderByDescending(c => c.stime))
                    {
                        items.Add(new TableItem<CompetitorPopmaterialModel>(competitor_popmaterial));
                    }
                }
                // The groups always come in the same order: SIS, then POS tool, then POP material,
                // whatever their timestamps.
                return items;
            }
        }

        // Search is turned off because the list holds only one competitor's open records, split
        // into at most three header groups.
        protected override bool _isSearchEnabled => false;
    }
}
