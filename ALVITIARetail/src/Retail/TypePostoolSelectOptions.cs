/*
 * Drives a five-level drill-down (division, subdivision, group, generation, postool type) over
 * cached type records for one server, and also offers a serial search over stock serials and
 * existing postools. Only rows flagged in_app and allowed by the current user's divisions are
 * shown. Each level filters on the keys picked at earlier levels, read from the values dictionary,
 * so the states must be visited in order. Every path that ends in a choice builds or loads a
 * PostoolModel, assigns it to the shop and hands it to _handleResultAsync, which runs the optional
 * callbacks or opens the edit page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Network;

namespace ALVITIA.Retail
{
    public sealed class TypePostoolSelectOptions : SelectOptions<ListTypePostoolModel>
    {


        private readonly ShopModel _shop;
        /// <summary>
        /// Runs before either the post callback or the default navigation; the post callback, when
        /// given, replaces that navigation.
        /// </summary>
        private readonly Func<PostoolModel, Task> _pre_handle_result;
        private readonly Func<PostoolModel, Task> _post_handle_result;
        private readonly ServerIdentifier _server_id;

        
        public TypePostoolSelectOptions(IWindowContext window_context, ServerIdentifier server_id, ShopModel shop, Func<PostoolModel, Task> post_handle_result = null, Func<PostoolModel, Task> pre_handle_result = null) :
                base(window_context)
        {
            this._server_id = server_id;
            this._shop = shop;
            this._pre_handle_result = pre_handle_result;
            this._post_handle_result = post_handle_result;
        }




        /// <summary>
        /// The pre hook is awaited first when set. A post hook takes over completely; without one,
        /// earlier PostoolEditPage entries are removed from history before a new one is pushed. A
        /// blank or whitespace serial opens the page in Insert mode, any other serial in Edit mode.
        /// </summary>
        private async Task _handleResultAsync(PostoolModel row)
        {
            if (_pre_handle_result != default)
            {
                await _pre_handle_result(row);
            }

            if (_post_handle_result != default)
            {
                await _post_handle_result(row);
            }
            else
            {
                await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(PostoolEditPage));

                if (String.IsNullOrWhiteSpace(row.postool_serial))
                {
                    await _window_context.GetNavigation().NavigateToAsync(new PostoolEditPage(_window_context, EditPageMode.Insert, row, hide_sale_information: false, insert_on_leave: true));
                }
                else
                {
                    await _window_context.GetNavigation().NavigateToAsync(new PostoolEditPage(_window_context, EditPageMode.Edit, row, hide_sale_information: false, insert_on_leave: true));
                }
            }
        }


        /// <summary>
        /// A null model is ignored without feedback. The shop is assigned before the handler runs,
        /// so callbacks and the edit page already see it.
        /// </summary>
        public async Task AssignToShopAndOpenAsync(PostoolModel model)
        {
            if (model != default)
            {
                Log.Debug($"assign shop and open: {model}, {_shop}");

                model.AssignToShop(_shop);
                await _handleResultAsync(model);
            }
        }


        /// <summary>
        /// Array order sets the drill-down order, and each name is the key FilterOptions and
        /// GetSelection read from the values dictionary.
        /// </summary>
        public override SelectState[] States
        {
            get
            {
                return new[]
                {
                    new SelectState("division", "#division".Translate()),
                    new SelectState("subdivision", "#sub-division".Translate()),
                    new SelectState("group", "#gruppe".Translate()),
                    new SelectState("generation", "#generation".Translate()),
                    new SelectState("postool", "#postool".Translate()),
                };
            }
        }


        private IEnumerable<ListTypePostoolModel> _data
        {
            // Re-evaluated on every access against the service's unfiltered cache, keeping only
            // in_app == 1 rows of this options' server.
            get => _wrapper.Get<ListTypePostoolService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1 && r.server_id == _server_id);
        }


        protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
        {
            // Division ids are looked up per server by the row's server_id. A row passes when the
            // user has no division restriction, the row has division 0, or its division is in the
            // list: with ids [3, 5], division 7 is dropped and division 0 kept.
            var user_division_ids_all_servers = _wrapper.AuthenticationDetails.CurrentUser.user_division_ids;
            var rows = _data.Where(type_postool => 
            {
                var user_division_ids = user_division_ids_all_servers[type_postool.server_id];
                return user_division_ids.Length == 0 ||
                        type_postool.type_postool_division_id == 0 ||
                        user_division_ids.Contains(type_postool.type_postool_division_id);
            });


            IEnumerable<Option> options;

            if (state.Name == "division")
            {
                // Grouping uses the division option as key, and each key gets an indexed image
                // filtered by its division id.
                var groups = rows.GroupBy(row => row.GetDivision().ToOption(), row => row).ToList();

                foreach (var grouping in groups)
                {
                    _wrapper.AddIndexedImage(grouping.Key, "list_type_postool", $"division_id={grouping.Key.Key}");
                }

                options = groups.Select(ToOption).OrderBy(o => o.Title);
            }
            else if (state.Name == "subdivision")
            {
                // NullIfZero turns a zero id into null, so such rows never equal a chosen key
                // string; rows without a subdivision are also dropped here.
                var groups = rows.Where(row => row.type_postool_division_id.NullIfZero()?.ToString() == values["division"])
                                 .Where(row => row.type_postool_division_sub_id != 0)
                                 .GroupBy(row => row.GetDivisionSub().ToOption(), row => row)
                                 .ToList();

                foreach (var grouping in groups)
                {
                    _wrapper.AddIndexedImage(grouping.Key, "list_type_postool", $"division_sub_id={grouping.Key.Key}");
                }

                options = groups.Select(ToOption).OrderBy(o => o.Title);
            }
            else if (state.Name == "group")
            {
                // Group values act as keys directly, so the string-keyed ToOption overload builds
                // these options. The values indexer throws if an earlier level has no entry.
                options = rows.Where(row => row.type_postool_division_id.NullIfZero()?.ToString() == values["division"] &&
                                            row.type_postool_division_sub_id.NullIfZero()?.ToString() == values["subdivision"])
                              .GroupBy(row => row.type_postool_group, row => row)
                              .Select(ToOption)
                              .OrderBy(o => o.Title);
            }
            else if (state.Name == "generation")
            {
                // Same chain as the group level, narrowed by the chosen group and grouped by
                // generation.
                options = rows.Where(row => row.type_postool_division_id.NullIfZero()?.ToString() == values["division"] &&
                                            row.type_postool_division_sub_id.NullIfZero()?.ToString() == values["subdivision"] &&
                                            row.type_postool_group.NullIfZero() == values["group"])
                              .GroupBy(row => row.type_postool_generation, row => row)
                              .Select(ToOption)
                              .OrderBy(o => o.Title);
            }
            else if (state.Name == "postool")
            {
                Log.Debug($"FilterOptions: {values.ToJson(indent: true)}");
                // The last level does not group: each matching row becomes its own option via the
                // row overload.
                options = rows.Where(row => row.type_postool_division_id.NullIfZero()?.ToString() == values["division"] &&
                                            row.type_postool_division_sub_id.NullIfZero()?.ToString() == values["subdivision"] &&
                                            row.type_postool_group.NullIfZero() == values["group"] &&
                                            row.type_postool_generation.NullIfZero() == values["generation"])
                              .Select(ToOption)
                              .OrderBy(o => o.Title);
            }
            else
            {
                // Unknown state names yield an empty list.
                options = Enumerable.Empty<Option>();
            }

            return options.ToImmutableArray();
        }


        internal ShopModel GetShop()
        {
            return _shop;
        }


        /// <summary>
        /// Matches the chosen "postool" key against the row id as a string; a row with id 0 never
        /// matches, and null is returned when nothing matches.
        /// </summary>
        protected override ListTypePostoolModel GetSelection(Dictionary<string, string> values)
        {
            return _data.FirstOrDefault(row => row.id.NullIfZero()?.ToString() == values["postool"]);
        }


        /// <summary>
        /// A null type gives type_postool_id 0. The model is created on the shop's server.
        /// </summary>
        public override async Task HandleFinalModelSelectedAsync(ListTypePostoolModel type_postool)
        {
            var model = new PostoolModel(TableInstance.Create(_wrapper, _shop.server_id))
            {
                type_postool_id = type_postool?.id ?? 0,
            };
            await AssignToShopAndOpenAsync(model);
        }


        /// <summary>
        /// Stock serial hits come first, then at most 50 postools found by serial. All work is
        /// synchronous and returned in a completed task.
        /// </summary>
        public override Task<IEnumerable<Option>> Search(string search_text)
        {
            var result_rows = new List<Option>();


            var stock_serials = _wrapper.Get<StockSerialService>().Search<ListTypePostoolModel>(_server_id, search_text);
            result_rows.AddRange(stock_serials.Select(stock_serial =>
            {
                var o = Option.From(stock_serial.stock_article_serial, stock_serial.ToLabelLong());
                // The id is the stock serial id plus 10000000, so stock serial 42 gives id
                // 10000042.
                var postool_model = new PostoolModel(new ModelParameters
                {
                    Wrapper = _wrapper,
                    Mode = ModelCreationMode.Read,
                    id = (RowIdentifier)(10000000L + (long)stock_serial.id),
                    server_id = stock_serial.server_id
                });
                postool_model.postool_serial = stock_serial.stock_article_serial;
                // Type id comes from the stock article's ext id, or 0 when the serial has no
                // article.
                postool_model.type_postool_id = stock_serial.GetStockArticle()?.stock_article_ext_id ?? 0;
                postool_model._stock_name = stock_serial.GetStockName()?.NullIfEmpty() ?? "#unknown stock_name".Translate();

                o[OptionExtensions.VALUES.OBJECT] = postool_model;
                o[OptionExtensions.VALUES.ITEM] = new TableItem<PostoolModel>(postool_model);
                return o;
            }));


            var postools = _wrapper.Get<PostoolService>().SearchBySerial(_server_id, search_text, 50);
            result_rows.AddRange(postools.Select(p =>
            {
                // The location label is the shop name and city, or a translated unknown label when
                // the postool has no shop.
                var shop = p.GetShop();
                if (shop != default)
                {
                    p._stock_name = $"{shop.shop_name}, {shop.shop_addr_city}";
                }
                else
                {
                    p._stock_name = "#unknown stock_name".Translate();
                }
                var o = Option.From(p.postool_serial, p.ToLabelLong());
                o[OptionExtensions.VALUES.OBJECT] = p;
                o[OptionExtensions.VALUES.ITEM] = new TableItem<PostoolModel>(p);
                return o;
            }));


            return Task.FromResult((IEnumerable<Option>)result_rows);
        }


        /// <summary>
        /// The option key is the serial set in Search. An error message is shown, yet a model
        /// returned alongside it is still opened; exceptions are logged and shown in a message box.
        /// </summary>
        public override async Task HandleSearchResultSelectedAsync(Option option)
        {
            try
            {
                string serial = (string)option.Key;
                var serial_nr_model = this.Wrapper.Get<PostoolService>().GetBySerialOrFromStock(_server_id, serial, out string error_message);
                if (!string.IsNullOrEmpty(error_message))
                {
                    Dialogs.OpenMessageBox(_window_context, error_message);
                }

                if (serial_nr_model != default)
                {
                    await AssignToShopAndOpenAsync(serial_nr_model);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, $"{"#error during delivery".Translate()}: \n \n{e}");
            }
        }




        /// <summary>
        /// A single row gets one image by its file guid and one color.
        /// </summary>
        private Option ToOption(ListTypePostoolModel row)
        {
            var i = row.ToOptionShort();
            _wrapper.AddImageByGuid<FileModel>(i, row.type_postool_file_guid, AssetsSyvonex.IMAGE_EMPTY);
            i.AddColor(row.type_postool_bg_color);
            i[OptionExtensions.VALUES.OBJECT] = row;
            i[OptionExtensions.VALUES.ITEM] = new TableItem<ListTypePostoolModel>(row);
            return i;
        }



        /// <summary>
        /// A string group collects the image guids of all its rows and adds one color per row.
        /// </summary>
        private Option ToOption(IGrouping<string, ListTypePostoolModel> grouping)
        {
            var i = Option.FromString(grouping.Key);
            _wrapper.AddImageByGuid<FileModel>(i, grouping.Select(row => row.type_postool_file_guid).ToArray(), AssetsSyvonex.IMAGE_EMPTY);

            foreach (var row in grouping)
            {
                i.AddColor(row.type_postool_bg_color);
            }

            return i;
        }


        /// <summary>
        /// The key option is reused as is, so it is the same instance that got its indexed image in
        /// FilterOptions; only the rows' images are added, no colors.
        /// </summary>
        private Option ToOption(IGrouping<Option, ListTypePostoolModel> grouping)
        {
            var i = grouping.Key;
            _wrapper.AddImageByGuid<FileModel>(i, grouping.Select(row => row.type_postool_file_guid), AssetsSyvonex.IMAGE_EMPTY);

            return i;
        }


    }
}
