/*
 * Looks up, searches and groups postool rows through the query builder from the AbstractService
 * base, mostly filtering by server, shop, serial or a linked action. Serials are upper-cased
 * before matching, and several lookups hide postools that already have a pickup time unless
 * passive ones are asked for. Row id 0 and ids the base lookup cannot resolve fall back to a
 * per-server shop-owned placeholder. GetBySerialOrFromStock falls back to stock serials to build a
 * new postool, and GroupPostools splits a list into parent categories with their children plus a
 * regular remainder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.DataSources;
using ALVITIA.Logging;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The service that will handle PostoolModel instances.
    /// </summary>
    public sealed class PostoolService : AbstractService<PostoolModel>, IDivisionFilteredService<PostoolModel>
    {
        /// <summary>
        /// Returns postools of the given shop. The shop filter runs in the query, while a nonzero
        /// server_id narrows the fetched rows in memory, so 0 means any server.
        /// </summary>
        public IReadOnlyList<PostoolModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            var entities = _getSelect()
                .Where(row => (long)row.shop_id == (long)shop_id)
                .ExecuteQuery()
            ;

            if (server_id != 0)
            {
                entities = entities.Where(row => row.server_id == server_id).ToImmutableArray();
            }

            return entities;
        }

        /// <summary>
        /// Column name that the division-filtered service contract uses to restrict rows by
        /// division.
        /// </summary>
        string IDivisionFilteredService<PostoolModel>._getFieldNameDivisionId() => "postool_division_id";

        /// <summary>
        /// Serial 'UNKNOWN'
        /// </summary>
        public static PostoolModel UnknownPostool(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier id)
        {
            // Wraps an existing row id in a model marked passive, with division, type and parent
            // ids zeroed and status "OK".
            return new PostoolModel(TableInstance.FromExisting(wrapper, server_id, id))
            {
                IsPassive = true,
                postool_division_id = 0,
                type_postool_id = 0,
                postool_status = "OK",
                parent_postool_id = 0,
            };
        }

        public static PostoolModel PassivePostool(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier id)
        {
            // Builds the same passive, zero-typed model as UnknownPostool for the given row id.
            return new PostoolModel(TableInstance.FromExisting(wrapper, server_id, id))
            {
                IsPassive = true,
                postool_division_id = 0,
                type_postool_id = 0,
                postool_status = "OK",
                parent_postool_id = 0,
            };
        }

        /// <summary>
        /// Placeholder for row id 0 on a server, produced by the map's factory from the wrapper and
        /// server id; unlike the two builders above it is not marked passive.
        /// </summary>
        public static ServerBasedMap<PostoolModel> ShopOwnedPostool = new ServerBasedMap<PostoolModel>((wrapper, server_id) => {
            return new PostoolModel(TableInstance.FromExisting(wrapper, server_id, 0))
            {
                postool_division_id = 0,
                type_postool_id = 0,
                postool_status = "OK",
                parent_postool_id = 0,
            };
        });

        /// <summary>
        /// Resolves by id, substituting the shop-owned placeholder both for id 0 and for ids the
        /// base lookup returns null for, so a missing row yields the placeholder instead.
        /// </summary>
        protected override PostoolModel? _getById(ServerIdentifier server_id, RowIdentifier id)
        {
            if (id == 0)
            {
                return ShopOwnedPostool.Get(_wrapper, server_id);
            }

            return
                base._getById(server_id, id)
                ?? ShopOwnedPostool.Get(_wrapper, server_id)
            ;
        }

        /// <summary>
        /// Returns the first postool on the server whose serial equals the upper-cased input, or
        /// null for blank input or when nothing matches.
        /// </summary>
        public PostoolModel? GetBySerial(ServerIdentifier server_id, string postool_serial, bool include_passive = false)
        {
            if (string.IsNullOrWhiteSpace(postool_serial))
            {
                return null;
            }

            // Stored serials are compared in upper case, so an input of "ab12" matches a stored
            // "AB12".
            var postool_serial_clean = postool_serial?.ToUpperInvariant() ?? string.Empty;

            IEnumerable<PostoolModel> entities = _getSelect()
                .Where(postool => postool.server_id == server_id && postool.postool_serial == postool_serial_clean)
                .ExecuteQuery()
            ;

            // Rows flagged _is_pickup_unsynced stay visible even when a pickup time is already
            // set.
            if(!include_passive)
            {
                // an unpicked-up postool will never have a postool_time_pickup, so we can filter out passive postools that have been picked up
                //  by filtering out those with a non-null postool_time_pickup
                entities = entities.Where(postool => postool._is_pickup_unsynced == 1 || postool.postool_time_pickup.IsNull());
            }

            // Order is whatever the query returns, so if several rows share a serial, which one
            // comes first is not fixed here.
            return entities.FirstOrDefault();
        }

        /// <summary>
        /// Free-text serial search: every term must occur somewhere in the serial, and results are
        /// ordered by SearchRanking over the original, non-upper-cased terms.
        /// </summary>
        public IReadOnlyList<PostoolModel> SearchBySerial(ServerIdentifier server_id, string search_term, int limit, bool include_passive = false)
        {
            // Null input becomes empty, which yields no terms and therefore no serial condition at
            // all.
            search_term = search_term ?? string.Empty;

            // Example: "ab, 12;" splits into "ab", "", "12", "" and keeps only ["ab", "12"].
            var search_terms = search_term
                .Split(' ', ',', ';')
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray()
            ;

            var postools = _getSelect()
                .Take(limit)
                .Where(postool => postool.server_id == server_id)
            ;

            // Each term adds one more Contains condition, so all terms must match: with ["ab",
            // "12"] a serial needs both "AB" and "12".
            foreach (var search_term_inner in search_terms)
            {
                var search_term_inner_cleaned = search_term_inner.ToUpperInvariant();

                postools = postools.Where(p => p.postool_serial.Contains(search_term_inner_cleaned));
            }

            if (!include_passive)
            {
                // an unpicked-up postool will never have a postool_time_pickup, so we can filter out passive postools that have been picked up
                //  by filtering out those with a non-null postool_time_pickup
                postools = postools.Where(postool => postool._is_pickup_unsynced == 1 || postool.postool_time_pickup.IsNull());
            }

            // The query runs first; the ranking then sorts the fetched rows in ascending order in
            // memory.
            return postools.ExecuteQuery().Sort(SortOrder.Ascending, p => SearchableValueExtensions.SearchRanking(p, search_terms: search_terms)).ToImmutableArray();
        }

        /// <summary>
        /// Sis postools are the ones that have SIS modules in them.
        /// Even when they have a parent postool they appear on their own as a selectable options.
        /// </summary>
        public IReadOnlyList<PostoolModel> GetSisPostoolsByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            // Queries by shop, then filters server and SIS type in memory. Each row's type is
            // loaded through GetListTypePostool and a missing type counts as not SIS. Here
            // server_id is always compared, so 0 is not a wildcard as it is in GetByShopID.
            return _getSelect()
                .Where(postool => (long)postool.shop_id == (long)shop_id)
                .ExecuteQuery()
                .Where(postool => postool.server_id == server_id)
                .Where(postool => (postool.GetListTypePostool()?.type_postool_is_sis ?? 0) == 1)
                .ToImmutableArray()
            ;
        }

        /// <summary>
        /// Combi postools are the ones from type CSA_SIS.
        /// Even when they have a parent postool they appear on their own as a selectable options.
        /// </summary>
        public IReadOnlyList<PostoolModel> GetCombiPostoolsByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            // Applies the same shop, server and type_postool_is_sis filters as
            // GetSisPostoolsByShopID.
            return _getSelect()
                .Where(postool => (long)postool.shop_id == (long)shop_id)
                .ExecuteQuery()
                .Where(postool => postool.server_id == server_id)
                .Where(postool => (postool.GetListTypePostool()?.type_postool_is_sis ?? 0) == 1)
                .ToImmutableArray()
            ;
        }

        /// <summary>
        /// Groups the provided postools into three categories.
        /// </summary>
        public void GroupPostools(
            IEnumerable<PostoolModel> input,
            out IReadOnlyDictionary<PostoolModel, IReadOnlyList<PostoolModel>> out_postools_sis,
            out IReadOnlyDictionary<PostoolModel, IReadOnlyList<PostoolModel>> out_postools_specialconstructions,
            out IReadOnlyDictionary<PostoolModel, IReadOnlyList<PostoolModel>> out_postools_with_modules,
            out IReadOnlyList<PostoolModel> out_postools_regular
        )
        {
            // make sure no backing postool shows up in their own category etc.
            // we do this by keeping track of all items that are already grouped (i.e. have categroised) and removedinclude the postool from the main collection
            var postools = input.ToImmutableArray();
            // Each dictionary maps a parent postool to its children; the lists start empty and are
            // filled in the second pass.
            var dict_postools_sis = new Dictionary<PostoolModel, List<PostoolModel>>();
            var dict_postools_specialconstructions = new Dictionary<PostoolModel, List<PostoolModel>>();
            var dict_postools_with_modules = new Dictionary<PostoolModel, List<PostoolModel>>();
            var regular_postools = new List<PostoolModel>();

            // first step is to pull out all available SIS and special constructions, because they can be backed postools of concrete items that have to show up underneath those SIS or special constructions
            foreach(var postool in postools)
            {
                // The foreach enumerates the array value captured when the loop starts, so
                // reassigning postools with Remove only shrinks what the later passes see, never
                // this loop. Flags are checked in the order modules, SIS, special construction, so
                // a type with several flags lands only in the first matching category.
                var type = postool.GetListTypePostool();

                if(type != null)
                {
                    // Typed postools with none of these three flags stay in postools and are
                    // matched against parents in the next pass.
                    if (type.type_postool_has_modules != 0)
                    {
                        dict_postools_with_modules[postool] = new List<PostoolModel>();
                        postools = postools.Remove(postool);
                    }
                    else if (type.type_postool_is_sis != 0)
                    {
                        dict_postools_sis[postool] = new List<PostoolModel>();
                        postools = postools.Remove(postool);
                    }
                    else if(type.type_postool_is_specialconstruction != 0)
                    {
                        dict_postools_specialconstructions[postool] = new List<PostoolModel>();
                        postools = postools.Remove(postool);
                    }
                }
                else
                {
                    // A postool whose type cannot be resolved goes straight to regular and never
                    // becomes a parent or a child.
                    regular_postools.Add(postool);
                    postools = postools.Remove(postool);
                }
            }

            // Attaches each remaining postool to the parent whose id equals its parent_postool_id,
            // searching the modules parents first, then SIS, then special constructions. Example:
            // a child with parent_postool_id 7 goes under a modules parent with id 7 before any
            // SIS parent is checked.
            foreach (var postool in postools)
            {
                var parent_id = postool.parent_postool_id;
                var parent_sis = dict_postools_with_modules.Keys.FirstOrDefault(p => p.id == parent_id);
                if(parent_sis != null)
                {
                    dict_postools_with_modules[parent_sis].Add(postool);
                    postools = postools.Remove(postool);
                    continue;
                }

                var parent_specialconstruction = dict_postools_sis.Keys.FirstOrDefault(p => p.id == parent_id);
                if (parent_specialconstruction != null)
                {
                    dict_postools_sis[parent_specialconstruction].Add(postool);
                    postools = postools.Remove(postool);
                    continue;
                }

                var parent_module = dict_postools_specialconstructions.Keys.FirstOrDefault(p => p.id == parent_id);
                if (parent_module != null)
                {
                    dict_postools_specialconstructions[parent_module].Add(postool);
                    postools = postools.Remove(postool);
                    continue;
                }
            }


            // Typed postools without a matching parent become regular, after the untyped ones
            // added in the first pass.
            foreach(var postool in postools)
            {
                regular_postools.Add(postool);
                postools = postools.Remove(postool);
            }

            // Copies into new dictionaries whose values are the same List instances, cast to
            // IReadOnlyList.
            out_postools_sis = dict_postools_sis.ToDictionary(t => t.Key, t => (IReadOnlyList<PostoolModel>)t.Value);

            out_postools_specialconstructions = dict_postools_specialconstructions.ToDictionary(t => t.Key, t => (IReadOnlyList<PostoolModel>)t.Value);

            out_postools_with_modules = dict_postools_with_modules.ToDictionary(t => t.Key, t => (IReadOnlyList<PostoolModel>)t.Value);

            // The list itself is returned, holding untyped postools first and then unmatched typed
            // ones, each group in input order.
            out_postools_regular = regular_postools;

        }

        /// <summary>
        /// Lists a shop's postools that have no pickup time. A zero server_id or type_postool_id
        /// leaves that filter off, and every filter is applied in the query.
        /// </summary>
        public IReadOnlyList<PostoolModel> GetBy(ServerIdentifier server_id, RowIdentifier shop_id, RowIdentifier type_postool_id)
        {
            var postools = _getSelect().Where(postool => (long)postool.shop_id == (long)shop_id);

            if(server_id != 0)
            {
                postools = postools.Where(postool => postool.server_id == server_id);
            }

            if(type_postool_id != 0)
            {
                postools = postools.Where(postool => (long)postool.type_postool_id == (long)type_postool_id);
            }

            postools = postools.Where(postool => postool.postool_time_pickup.IsNull());

            return postools.ExecuteQuery();
        }

        /// <summary>
        /// Postools linked to the action, newest stime first; the four methods below do the same
        /// for other action kinds through their own link columns.
        /// </summary>
        public IReadOnlyList<PostoolModel> GetByAction(ActionModel action)
        {
            return _getSelect()
                .Where(postool => (long)postool.action_id == (long)action.id)
                .OrderByDescending(postool => postool.stime)
                .ExecuteQuery()
            ;
        }

        public IReadOnlyList<PostoolModel> GetByVisitAction(VisitActionModel visit_action)
        {
            return _getSelect()
                .Where(postool => (long)postool.postool_visit_action_id == (long)visit_action.id)
                .OrderByDescending(postool => postool.stime)
                .ExecuteQuery()
            ;
        }

        public IReadOnlyList<PostoolModel> GetByRequestAction(RequestActionModel request_action)
        {
            return _getSelect()
                .Where(postool => (long)postool.postool_request_action_id == (long)request_action.id)
                .OrderByDescending(postool => postool.stime)
                .ExecuteQuery()
            ;
        }

        public IReadOnlyList<PostoolModel> GetByTicketAction(TicketActionModel ticket_action)
        {
            return _getSelect()
                .Where(postool => (long)postool.postool_ticket_action_id == (long)ticket_action.id)
                .OrderByDescending(postool => postool.stime)
                .ExecuteQuery()
            ;
        }

        public IReadOnlyList<PostoolModel> GetByFmsSurveyAction(FmsSurveyActionModel fms_survey_action)
        {
            return _getSelect()
                .Where(postool => (long)postool.postool_fms_survey_action_id == (long)fms_survey_action.id)
                .OrderByDescending(postool => postool.stime)
                .ExecuteQuery()
            ;
        }

        /// <summary>
        /// Try to find an existing postool by it's id.
        /// If none could be found in the postool table, try to find a stock_serial
        /// If found a stock_serial, check the stock_article for the correct ext_table 'list_type_postool' and determine the type_postool_id
        /// Create the postool and return it.
        /// </summary>
        public PostoolModel? GetBySerialOrFromStock(ServerIdentifier server_id, string postool_serial, out string? out_error_message)
        {
            // Cleared first so callers can tell a blank-serial null, which carries no message,
            // from the other failures, which all set one.
            out_error_message = null;

            if (string.IsNullOrWhiteSpace(postool_serial))
            {
                return null;
            }

            // Upper-cased once so that the postool lookup, the stock lookup and a newly built
            // model all use the same form.
            postool_serial = postool_serial.ToUpperInvariant();

            // include_passive is true so that picked-up postools are still found and no new model
            // is built for them.
            var postool = GetBySerial(server_id, postool_serial, include_passive : true);

            if (postool != null)
            {
                Log.Debug("GetBySerialOrFromStock: result from postool table: {0}", postool);
            }
            else
            {
               // Only reached when no postool row matches; the stock serial then decides whether a
               // new model can be built.
               var stock_serial = Wrapper.Get<StockSerialService>().GetBySerial(postool_serial);

                Log.Debug("GetBySerialOrFromStock: result from stock: {0}", stock_serial);

                if (stock_serial != null)
                {
                    var stock_article               = stock_serial?.GetStockArticle();

                    // The stock article must point at the postool type table; a missing article
                    // also fails this check, because null differs from the table name.
                    if (stock_article?.stock_article_ext_table != Tables.GetTableName(typeof(ListTypePostoolModel)))
                    {
                        Log.Error ("#stock_article is not a postool".Translate() + $": {postool_serial }\n\nstock_serial = {stock_serial}\n\nstock_article = {stock_article}\n\nstock_article?.stock_article_ext_table = {stock_article?.stock_article_ext_table}");
                        out_error_message = "#stock_article is not a postool".Translate() + $": {postool_serial }\n\nstock_serial = {stock_serial}\n\nstock_article = {stock_article}\n\nstock_article?.stock_article_ext_table = {stock_article?.stock_article_ext_table}";

                        return null;    
                    }

                    // Builds a new model via TableInstance.Create, taking the article's ext id as
                    // the type_postool_id.
                    postool = new PostoolModel(TableInstance.Create(_wrapper, server_id))
                    {
                        postool_serial = postool_serial,
                        type_postool_id = stock_article?.stock_article_ext_id ?? 0,
                    };

                    var type_postool = Wrapper.Get<ListTypePostoolService>().GetById(postool.server_id, postool.type_postool_id);

                    // Rejects a type id of zero or below, a type that cannot be loaded, or a
                    // deleted one. Log.Mail receives the stock article and serial as JSON, while
                    // the caller's message names only the serial.
                    if (postool.type_postool_id <= 0  || type_postool == null || type_postool != null && type_postool.is_deleted == 1)
                    {
                        Log.Mail("#the postool with serial {0} was found in stock but does not have a valid type".Translate().Replace("{0}", postool_serial) + ": " + new { stock_article, stock_serial }.ToJson());
                        out_error_message = "#the postool with serial {0} was found in stock but does not have a valid type".Translate().Replace("{0}", postool_serial);
                        return null;
                    }
                }
                else
                {
                    // Neither the postool table nor stock knows the serial; the {0} placeholder in
                    // the translated text is replaced with it.
                    out_error_message = "#the postool with serial {0} could not be found in valteria or stock".Translate().Replace("{0}", postool_serial);

                    return null;
                }
            }

            return postool;
        }

        /// <summary>
        /// Option filter that keeps rows of the shop that have no pickup time; server_id is not
        /// used here.
        /// </summary>
        protected override DatabaseQueries.DatabaseQuery<PostoolModel> FilterNonGenericOptions(DatabaseQueries.DatabaseQuery<PostoolModel> ds, ServerIdentifier server_id, RowIdentifier shop_id)
        {
            return ds
                .Where(row => (long)row.shop_id == (long)shop_id && row.postool_time_pickup.IsNull())
            ;
        }
    }
}
