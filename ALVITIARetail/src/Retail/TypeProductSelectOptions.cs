/*
 * Drives a three-step pick of division, category and product over the cached product types of one
 * server that have in_app set to 1, limited to the current user's divisions. Each step's options
 * are computed from the keys chosen in earlier steps. The final pick, or a hit from the stock
 * serial or IMEI search, becomes a ProductModel that is assigned to the shop and optional
 * preselected postool, then handed to the caller's callbacks or opened in a ProductEditPage. Shop,
 * postool, server id and callbacks are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class TypeProductSelectOptions :
        SelectOptions<ListTypeProductModel>
    {
        /// <summary>
        /// A new array is built on each access; the state names must match the branches in
        /// FilterOptions, and the later states read the values stored under the earlier names.
        /// </summary>
        public override SelectState[] States => new SelectState[]
        {
            new SelectState("division", "#division".Translate()),
            new SelectState("category", "#category".Translate()),
            new SelectState("product", "#product".Translate())
        };

        private readonly ShopModel _shop;
        private readonly PostoolModel? _postool_preselected;
        private readonly Func<ProductModel, Task>? _pre_handle_result;
        private readonly Func<ProductModel, Task>? _post_handle_result;
        private readonly ServerIdentifier _server_id;

        public ServerIdentifier GetServerId() => _server_id;

        /// <summary>
        /// Re-queries the unfiltered cache on every access and keeps in_app rows of this server
        /// only; the user's division check is applied in FilterOptions, not here.
        /// </summary>
        private IEnumerable<ListTypeProductModel> _data => Wrapper.Get<ListTypeProductService>()
            .CachedDataUnfiltered.GetAll()
            .Where(r => 
                r.in_app == 1 &&
                r.server_id == _server_id);

        public TypeProductSelectOptions(
            IWindowContext window_context, 
            ServerIdentifier server_id,
            ShopModel shop,
            PostoolModel? postool_preselected,
            Func<ProductModel, Task>? post_handle_result = null,
            Func<ProductModel, Task>? pre_handle_result = null) : base(window_context)
        {
            _server_id = server_id;
            _shop = shop;
            _postool_preselected = postool_preselected;
            _pre_handle_result = pre_handle_result;
            _post_handle_result = post_handle_result;
        }

        /// <summary>
        /// The pre callback runs first whenever set; a post callback then replaces the default
        /// navigation entirely, otherwise existing ProductEditPage entries are removed from history
        /// before a new edit page is pushed.
        /// </summary>
        private async Task _handleResultAsync(ProductModel row)
        {
            if (_pre_handle_result != null)
            {
                await _pre_handle_result(row);
            }

            if (_post_handle_result != null)
            {
                await _post_handle_result(row);
                return;
            }

            await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(ProductEditPage));

            // A product without an IMEI opens in NewFromTable mode, one with an IMEI in EnterData
            // mode; the other arguments are the same.
            if (string.IsNullOrWhiteSpace(row.product_imei))
            {
                await _window_context.GetNavigation().NavigateToAsync(
                    new ProductEditPage(
                        _window_context,
                        EditPageMode.NewFromTable,
                        row,
                        false,
                        true));
            }
            else
            {
                await _window_context.GetNavigation().NavigateToAsync(
                    new ProductEditPage(
                        _window_context,
                        EditPageMode.EnterData,
                        row,
                        false,
                        true));
            }
        }

        /// <summary>
        /// A null model is ignored; otherwise the shop and postool, which may be null, are assigned
        /// before the callbacks or edit page see the model.
        /// </summary>
        public async Task AssignToShopAndOpenAsync(ProductModel model)
        {
            if (model != null)
            {
                Log.Debug($"assign shop and open: model = {model}, shop = {_shop}");
                model.AssignToShop(_shop, _postool_preselected);
                await _handleResultAsync(model);
            }
        }

        protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
        {
            // user_division_ids is looked up by each product type's own server id, so a user's
            // divisions on one server do not affect types of another.
            var user_division_ids_all_servers = _wrapper.AuthenticationDetails.CurrentUser!.user_division_ids;
            var data = _data.Where(type_product =>
            {
                var user_division_ids_same_server = user_division_ids_all_servers[type_product.server_id];
                // With user divisions 4 and 7 on that server, types with division 0, 4 or 7 pass
                // and division 5 is hidden; a user with no divisions there sees every type.
                return user_division_ids_same_server.Length == 0 ||
                       type_product.type_product_division_id == 0 ||
                       user_division_ids_same_server.Contains(type_product.type_product_division_id);
            });

            IEnumerable<Option> enumerable;
            if (state.Name == "division")
            {
                // Types are grouped by their division option, and one indexed image is registered
                // per division under the query "division_id=" plus the option key, which must be a
                // string for the cast.
                var list = data
                    .GroupBy(
                        row => row.GetDivision().ToOption(), 
                        row => row)
                    .ToList();
                foreach (var grouping in list)
                {
                    _wrapper.AddIndexedImage(grouping.Key, "list_type_product", "division_id=" + (string)grouping.Key.Key);
                }

                
                // Uses the Option-keyed overload of ToOption, so each division option also gets
                // images from all of its types' files.
                enumerable = list
                    .Select(ToOption)
                    .OrderBy(o => o.Title);
            }
            else if (state.Name == "category")
            {
                // Division id 0 becomes null and never equals a chosen division key, so types
                // without a division are left out of every category.
                var source = data.Where(row =>
                    row.type_product_division_id.NullIfZero()?.ToString() == values["division"]);

                // Types sharing a category name merge into one option; blank categories are
                // skipped, an image is requested only while the option has no ImageResource yet,
                // and every type's background colour is added.
                var dictionary = new Dictionary<string, Option>();
                foreach (var item in source)
                {
                    var category = item.GetCategory();
                    if (string.IsNullOrWhiteSpace(category)) continue;

                    if (!dictionary.TryGetValue(category, out var option))
                    {
                        option = Option.FromString(category);
                        dictionary[category] = option;
                    }

                    if (option.GetParam<ImageResource>() == null)
                    {
                        _wrapper.AddImageByGuid<FileModel>(
                            option, item.type_product_file_guid, 
                            AssetsSyvonex.IMAGE_EMPTY);
                    }
                    option.AddColor(item.type_product_bg_color);
                }

                enumerable = dictionary.Values
                    .OrderBy(o => o.Title);
            }
            else if (state.Name == "product")
            {
                // Keeps types matching both earlier choices, for example division "3" and category
                // "Phones"; as in the category step, division 0 never matches.
                enumerable = data
                    .Where(row =>
                        row.type_product_division_id.NullIfZero()?.ToString() == values["division"] &&
                        row.GetCategory() == values["category"])
                    .Select(ToOption)
                    .OrderBy(o => o.Title);
            }
            else
            {
                // An unknown state name yields an empty list.
                enumerable = Enumerable.Empty<Option>();
            }

            return enumerable.ToImmutableArray();
        }

        internal ShopModel GetShop()
        {
            return _shop;
        }

        internal PostoolModel? GetPostool()
        {
            return _postool_preselected;
        }

        /// <summary>
        /// Matches the chosen product key against type ids as strings in _data, which carries no
        /// division check; id 0 never matches.
        /// </summary>
        protected override ListTypeProductModel? GetSelection(Dictionary<string, string> values)
        {
            return _data.FirstOrDefault(row => row.id.NullIfZero()?.ToString() == values["product"]);
        }

        /// <summary>
        /// A null type leaves type_product_id at 0; the new product is created for the shop's
        /// server id.
        /// </summary>
        public override async Task HandleFinalModelSelectedAsync(ListTypeProductModel? type_product)
        {
            var product = new ProductModel(TableInstance.Create(
                _wrapper,
                _shop.server_id))
            {
                type_product_id = type_product?.id ?? 0,
            };

            await AssignToShopAndOpenAsync(product);
        }

        /// <summary>
        /// Collects stock serial hits and then product IMEI hits, passing 50 to each search; the
        /// work is synchronous and returned as a completed task. Each option's key is the serial or
        /// IMEI string, which HandleSearchResultSelectedAsync reads back.
        /// </summary>
        public override Task<IEnumerable<Option>> Search(string search_text)
        {
            var list = new List<Option>();

            var results_serials = Wrapper.Get<StockSerialService>().Search<ListTypeProductModel>(_server_id, search_text, 50);
            list.AddRange(results_serials.Select(stock_serial =>
            {
                var option = Option.From(
                    key: stock_serial.stock_article_serial,
                    text: stock_serial.ToLabelLong("null"));

                // Stock hits become temporary products that are not stored; their id is offset, so
                // serial id 42 gives 10000042.
                var model = new ProductModel(new ModelParameters
                {
                    Wrapper = _wrapper,
                    Mode = ModelCreationMode.TemporaryNotInDatabase,
                    id = 10_000_000 + stock_serial.id,
                    server_id = stock_serial.server_id
                });
                model.product_imei = stock_serial.stock_article_serial;
                // The product type comes from the stock article's ext id, or 0 when the serial has
                // no article.
                model.type_product_id = stock_serial.GetStockArticle()?.stock_article_ext_id ?? 0;
                model._stock_name = (stock_serial.GetStockName()?.NullIfEmpty()) ?? "#unknown stock_name".Translate();
                option["OBJECT"] = model;
                option["ITEM"] = new TableItem<ProductModel>(model);
                return option;
            }));

            var results = Wrapper.Get<ProductService>()
                .SearchByImei(_server_id, search_text, 50, false);
            list.AddRange(results.Select(p =>
            {
                // The stock name shows the owning shop as "name, city", or a translated
                // placeholder when the product has no shop.
                var shop = p.GetShop();
                if (shop != null)
                {
                    p._stock_name = shop.shop_name + ", " + shop.shop_addr_city;
                }
                else
                {
                    p._stock_name = "#unknown stock_name".Translate();
                }
                
                var option = Option.From(
                    key: p.product_imei,
                    text: p.ToLabelLong("null"));
                option["OBJECT"] = p;
                option["ITEM"] = new TableItem<ProductModel>(p);
                return option;
            }));

            return Task.FromResult<IEnumerable<Option>>(list);
        }

        /// <summary>
        /// The product is looked up again by the key string rather than taken from the option's
        /// OBJECT; an error message is shown, yet a returned model is still opened. Exceptions are
        /// logged and shown, not rethrown.
        /// </summary>
        public override async Task HandleSearchResultSelectedAsync(Option option)
        {
            try
            {
                var serial = (string)option.Key;
                
                var model = Wrapper.Get<ProductService>().GetByImeiOrFromStock(_server_id, serial, out var error);
                if (!string.IsNullOrEmpty(error))
                {
                    Dialogs.OpenMessageBox(_window_context, error);
                }
                
                if (model != null)
                {
                    await AssignToShopAndOpenAsync(model);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, $"{"#error during delivery".Translate()}: \n \n{ex}");
            }
        }

        /// <summary>
        /// Builds the short option for one type with its file image, IMAGE_EMPTY as fallback, and
        /// its background colour.
        /// </summary>
        private Option ToOption(ListTypeProductModel row)
        {
            var option = row.ToOptionShort();
            _wrapper.AddImageByGuid<FileModel>(option, row.type_product_file_guid,
                AssetsSyvonex.IMAGE_EMPTY);
            option.AddColor(row.type_product_bg_color);
            return option;
        }

        /// <summary>
        /// Builds an option from a string group name, with images from all rows' files and every
        /// row's background colour.
        /// </summary>
        private Option ToOption(IGrouping<string, ListTypeProductModel> grouping)
        {
            var option = Option.FromString(grouping.Key);
            _wrapper.AddImageByGuid<FileModel>(option, grouping.Select(row => row.type_product_file_guid).ToArray(),
                AssetsSyvonex.IMAGE_EMPTY);
            foreach (var model in grouping)
            {
                option.AddColor(model.type_product_bg_color);
            }
            return option;
        }

        /// <summary>
        /// Reuses the group's key option and adds images from all rows' files, without colours.
        /// </summary>
        private Option ToOption(IGrouping<Option,ListTypeProductModel> grouping)
        {
            var option = grouping.Key;
            _wrapper.AddImageByGuid<FileModel>(option, grouping.Select(row => row.type_product_file_guid),
                AssetsSyvonex.IMAGE_EMPTY);
            return option;
        }
    }
}
