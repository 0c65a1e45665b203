/*
 * Shows a shop's tickets as collapsible sections grouped by status, from the ticket service or
 * from a fixed preselected array, optionally narrowed to one postool. All public constructors
 * chain to a private one that sets the title and table and starts with the OPEN, PROGRESS and
 * EVIDENCE sections expanded. Tapping a header toggles its entry in the visible-header set and
 * rebuilds the list. Creating offers IM and/or CE according to the user's division clusters, and
 * viewing picks the edit page from the row's division cluster key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Catalog;
using ALVITIA.Catalog.Models;
using ALVITIA.Standard;
using ALVITIA.Collections;
using System.Threading.Tasks;

using Model = ALVITIA.Models.TicketCeModel;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions("ticketce-appuser")]
	public class TicketCeListPage : ListPage
	{
		#region Fields
		private readonly ShopModel _shop;
		private readonly PostoolModel _postool;
		/// <summary>
		/// Left as the default (uninitialized) array unless the third constructor sets it;
		/// IsDefault checks then tell "no preselection" apart from an empty preselection.
		/// </summary>
		private readonly ImmutableArray<TicketCeModel> _tickets_preselected;

		#endregion
		#region Constructor
		public TicketCeListPage(IWindowContext window_context, ShopModel shop) : this(window_context, "#tickets".Translate())
		{
			_shop = shop;
		}
		/// <summary>
		/// The postool's shop becomes the list's shop; _postool then filters fetched rows and
		/// prefills postool and division ids on new tickets.
		/// </summary>
		public TicketCeListPage(IWindowContext window_context, PostoolModel postool) : this(window_context, "#tickets".Translate())
		{
			_shop = postool.GetShop();
			_postool = postool;
		}
		#endregion
		#region Overrides
		protected override bool _shouldShowButtonNew()
		{
			// A preselected list is a fixed set, so no New button is offered for it.
			if (!_tickets_preselected.IsDefault)
			{
				return false;
			}

			return base._shouldShowButtonNew();
		}
		/// <summary>
		/// _postool stays null here, so the preselected rows are shown without the postool filter.
		/// </summary>
		public TicketCeListPage(IWindowContext window_context, ShopModel shop, ImmutableArray<TicketCeModel> tickets_preselected) : this(window_context, "#tickets".Translate())
		{
			_shop = shop;
			_tickets_preselected = tickets_preselected;
		}
		/// <summary>
		/// Headers are rebuilt fresh on every list update, so Contains and Remove depend on the
		/// set's equality for TicketCeListHeader rather than on instance identity.
		/// </summary>
		private readonly HashSet<TicketCeListHeader> _visibleHeaders = new HashSet<TicketCeListHeader>();

		/// <summary>
		/// Sections for any status not added here start collapsed.
		/// </summary>
		private TicketCeListPage(IWindowContext window_context, string title) : base(window_context, title, DatabaseSchema.Tables.GetTableName(typeof(Model)))
		{
			_visibleHeaders.Add(new TicketCeListHeader(TicketCeStatusType.OPEN));
			_visibleHeaders.Add(new TicketCeListHeader(TicketCeStatusType.PROGRESS));
			_visibleHeaders.Add(new TicketCeListHeader(TicketCeStatusType.EVIDENCE));
		}

		public async override Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override Task<string> _getTextNoResultsFoundAsync()
		{
			return Task.FromResult("#no tickets found!");
		}

		public bool _canSeeDivisionCluster(string division_cluster_key, ServerIdentifier server_id)
		{
			var user_division_ids = _wrapper.AuthenticationDetails.CurrentUser.user_division_ids[server_id];

			// An empty division list means the user is not restricted, so every cluster counts as
			// visible.
			if (user_division_ids.Length == 0)
			{
				Log.Debug("checking for division_cluster with key " + division_cluster_key + ": user can see all division clusters");
				return true;
			}

			foreach (var division_id in user_division_ids)
			{
				// Each division is resolved to its cluster key, and the loop stops at the first
				// match.
				var cluster_key = Wrapper.Get<ListDivisionService>().Get(division_id, server_id).GetDivisionCluster().division_cluster_key;

				if (cluster_key == division_cluster_key)
				{
					Log.Debug($"checking for division_cluster with key {division_cluster_key}: found as parent of division_id = {division_id}");
					return true;
				}
			}

			Log.Debug("checking for division_cluster with key " + division_cluster_key + ": not found (user_division_ids = " + user_division_ids.Join(",") + ")");
			return false;
		}

		string _text_division_cluster_im { get { return "IM"; } }
		string _text_division_cluster_ce { get { return "CE"; } }

		/// <summary>
		/// Returns the choice names, prompt and cancel text; in test mode the whole tuple is null,
		/// and a user matching neither cluster gets an empty array.
		/// </summary>
		protected override (string[] names, string value, string header) _whatCanBeCreated()
		{
			if (global::Platform.TestMode)
			{
				return (null, null, null);
			}

			var can_see_im = _canSeeDivisionCluster(_text_division_cluster_im, _shop.server_id);
			var can_see_ce = _canSeeDivisionCluster(_text_division_cluster_ce, _shop.server_id);

			var what_list = new List<string>();

			if (can_see_im)
			{
				what_list.Add(_text_division_cluster_im);
			}

			if (can_see_ce)
			{
				what_list.Add(_text_division_cluster_ce);
			}

			var what = what_list.ToArray();

			return (what, "#please choose division_cluster for ticket_ce", "#cancel");
		}

		/// <summary>
		/// Any value other than "IM", null included, takes the CE branch, and true is returned in
		/// both cases.
		/// </summary>
		protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (what == _text_division_cluster_im)
			{
				page_type = typeof(TicketImEditPage);
				// Without a postool, the division and postool ids fall back to 0.
				page_func = () => new TicketImEditPage(_window_context, EditPageMode.New, new TicketCeModel(DatabaseSchema.TableInstance.Create(_wrapper, _shop.server_id))
				{
					ticket_ce_shop_id = _shop.id,
					user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop.server_id],
					ticket_ce_division_cluster_id = (RowIdentifier)1, // IM
					ticket_ce_division_id = _postool?.postool_division_id ?? 0,
					ticket_ce_status = "OPEN",
					postool_id = _postool?.id ?? 0,
					ticket_ce_priority = "NORMAL",
					ticket_ce_time_created = UnixTimestamp.Now,
					ticket_ce_category = "DEFAULT"
				});
			}
			else
			{
				page_type = typeof(TicketCeEditPage);
				page_func = () => new TicketCeEditPage(_window_context, EditPageMode.New, new TicketCeModel(DatabaseSchema.TableInstance.Create(_wrapper, _shop.server_id))
				{
					ticket_ce_shop_id = _shop.id,
					user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop.server_id],
					ticket_ce_division_cluster_id = (RowIdentifier)2, // CE
					ticket_ce_division_id = _postool?.postool_division_id ?? 0,
					ticket_ce_status = "OPEN",
					postool_id = _postool?.id ?? 0,
					ticket_ce_priority = "NORMAL",
					ticket_ce_time_created = UnixTimestamp.Now,
					ticket_ce_category = "DEFAULT"
				});
			}

			return true;
		}

		/// <summary>
		/// The base lookup runs first; only when it finds nothing is the page chosen from the row's
		/// cluster key, and an unknown key is logged with found left false.
		/// </summary>
		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			var found = base._viewValue(item, out page_type, out page_func);

			if (!found)
			{
				if (item is TableItem<Model> table_item)
				{
					var row = table_item.Payload;

					if (row.GetDivisionCluster().division_cluster_key == _text_division_cluster_im)
					{
						page_type = typeof(TicketImEditPage);
						page_func = () => new TicketImEditPage(_window_context, EditPageMode.View, row);
						found = true;
					}
					else if (row.GetDivisionCluster().division_cluster_key == _text_division_cluster_ce)
					{
						page_type = typeof(TicketCeEditPage);
						page_func = () => new TicketCeEditPage(_window_context, EditPageMode.View, row);
						found = true;
					}
					else
					{
						Log.Important($"division_cluster could not be determined for ticket_ce: {row}");
					}
				}
			}

			return found;
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			IReadOnlyList<TicketCeModel> rows;

			if (!_tickets_preselected.IsDefault)
			{
				rows = _tickets_preselected;
			}
			else
			{
				rows = Wrapper.Get<TicketCeService>().GetByShopID(_shop.server_id, _shop.id);

				if (_postool != null)
				{
					// Applied only to service rows, never to a preselected array.
					rows = rows.Where(t => t.postool_id == _postool.id).ToList();
				}
			}

			var list = new List<Grouping<TicketCeListHeader, Item>>();

			// Sorting by id descending before GroupBy keeps the newest first inside each group,
			// because GroupBy keeps source order: ids 5 OPEN, 3 PROGRESS, 7 OPEN give OPEN [7, 5]
			// and PROGRESS [3]. The groups are then ordered by status type, and a status with no
			// rows gets no header.
			foreach (var g in rows.OrderByDescending(t => t.id).GroupBy(t => t.GetStatusType()).OrderBy(g => g.Key))
			{
				var header = new TicketCeListHeader(g.Key);

				if (_isGroupVisible(header))
				{
					list.Add(new Grouping<TicketCeListHeader, Item>(header, g.Select(t => new TableItem<Model>(t))));
				}
				else
				{
					// A collapsed group keeps its header plus a small spacer, so it can still be
					// tapped to expand.
					list.Add(new Grouping<TicketCeListHeader, Item>(header, new Item[] { new SpecialListItem.EmptySpaceSmall() }));
				}
			}

			// Flattens the groups into a single item list of headers followed by their items.
			return ListItemHelper.UnWrapGroupedList(list, item => item);
		}

		protected override bool _isSearchEnabled
		{
			get { return false; }
		}

		protected virtual bool _isGroupVisible(TicketCeListHeader key)
		{
			// A null key, which comes from a header payload of another type, counts as collapsed.
			return key != null && _visibleHeaders.Contains(key);
		}

		protected override void _onHeaderTapped(IHeaderItem item)
		{
			if (item.Payload is TicketCeListHeader header)
			{
				if (_visibleHeaders.Contains(header))
				{
					_visibleHeaders.Remove(header);
				}
				else
				{
					_visibleHeaders.Add(header);
				}

				// Fire-and-forget, so the tap handler returns at once while the list rebuilds with
				// the new visibility.
				Tasks.Forget(TriggerUpdateListAsync());
			}
		}

		protected override bool _isHeaderExpanded(IHeaderItem item)
		{
			// `as` gives null for payloads of other types, which _isGroupVisible reports as
			// collapsed.
			return _isGroupVisible(item.Payload as TicketCeListHeader);
		}
		#endregion
	}
}
