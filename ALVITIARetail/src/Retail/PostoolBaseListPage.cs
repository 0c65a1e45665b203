/*
 * Builds a shop's postool list. It reads every postool with its products and materials from the
 * shop service, stores the counts on each postool, and lets a subclass filter the postools and
 * pair each with its active children. It groups the results by division and emits header, postool,
 * indented child and passive-placeholder items. Clicks fall back to the base page first, then open
 * edit, nested list, product or material pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Collections;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Postool;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	public abstract class PostoolBaseListPage : ListPage
	{
		public static readonly SettingsKey PostoolListPageUseMultiple = (SettingsKey) "postool.listpage.usemultiple";

		private readonly ShopModel _shop;
		/// <summary>
		/// Stays null with the first constructor, so no preselection filter applies in the list
		/// build.
		/// </summary>
		private readonly IReadOnlyList<PostoolModel> _postools_preselected;

		protected PostoolBaseListPage (IWindowContext window_context, String title, ShopModel shop) : base (window_context, title, Tables.GetTableName (typeof (PostoolModel)))
		{
			_shop = shop;
		}

		/// <summary>
		/// The nested list opened for a passive placeholder in _viewValue uses this constructor,
		/// which limits the rows to the given postools.
		/// </summary>
		protected PostoolBaseListPage (IWindowContext window_context, String title, ShopModel shop, ImmutableArray<PostoolModel> postools) : base (window_context, "#postools", Tables.GetTableName (typeof (PostoolModel)))
		{
			_shop = shop;
			_postools_preselected = postools;
		}

		public override async Task<MenuDefinition> GetMenuAsync () => await MenuDefinition_Shop.GetAsync (_window_context, _shop);

		protected override Task<string> _getTextNoResultsFoundAsync () => Task.FromResult ("#no postools found!");

		/// <summary>
		/// Any create request, whatever its kind, opens the postool type selection for this shop
		/// and reports success.
		/// </summary>
		protected override Boolean _createValue (String what, out Type page_type, out Func<BasePageControl> page_func)
		{
			page_type = typeof (TypePostoolSelectPage);
			page_func = () => new TypePostoolSelectPage (_window_context, new TypePostoolSelectOptions (_window_context, _shop.server_id, _shop, null, null));
			return true;
		}

		protected override bool _viewValue (Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			var result = base._viewValue (item, out page_type, out page_func);
			if (!result) {
				if (item is TableItem<PostoolModel> itemPostool) {
					// Only stored (positive id) non-passive postools open in view mode. Other rows
					// leave the result false.
					if (itemPostool.Payload.id > 0 && !itemPostool.Payload.IsPassive) {
						page_type = typeof (PostoolEditPage);
						page_func = () => new PostoolEditPage (_window_context, EditPageMode.View, itemPostool.Payload, useOnline: true, useOffline: true);
						result = true;
					}
				} else if (item is NonTableItem<PassivePostoolPlaceholder> itemPassivePostoolPlaceholder) {
					// Opens a new list of this shop limited to the passive postools held by the
					// placeholder.
					page_type = typeof (PostoolListPage);
					page_func = () => new PostoolListPage (_window_context, _shop, itemPassivePostoolPlaceholder.Payload.PassivePostools);
					result = true;
				}
			}
			return result;
		}

		protected override bool _customValue (String type, Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			var result = base._customValue (type, item, out page_type, out page_func);
			if (!result) {
				if (item is TableItem<PostoolModel> itemPostool) {
					// The type string picks a product or material list scoped to the clicked
					// postool. Other strings leave the result false.
					if (type == "ProductModel") {
						page_type = typeof (ProductListPage);
						page_func = () => new ProductListPage (_window_context, _shop, itemPostool.Payload);
						result = true;
					} else if (type == "MaterialModel") {
						page_type = typeof (MaterialListPage);
						page_func = () => new MaterialListPage (_window_context, _shop, itemPostool.Payload);
						result = true;
					}
				}
			}
			return result;
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync ()
		{
			// Without a shop there is nothing to load, so the list result is null.
			if (_shop == null)
				return null;

			// Preselection is matched by row id, not by model instance.
			IReadOnlyList<RowIdentifier> postools_preselected = _postools_preselected?.Select (o => o.id).ToImmutableArray ();

			var products_and_materials_by_postool = Wrapper.Get<ShopService> ().GetPostoolsAndProductsAndMaterials (_shop.server_id, _shop.id);
			// Counts and button flags are written onto each postool before filtering, so every row
			// shows them whatever the subclass keeps.
			foreach (var (postool, (products, materials)) in products_and_materials_by_postool) {
				postool._count_products = products.Count;
				postool._count_materials = materials.Count;
				postool._show_button_products = true;
				postool._show_button_materials = true;
			}

			// Only postools with a null pickup time reach the subclass filter. Groups are ordered
			// by division, and entries within a group by long label, with "null" as the fallback
			// text.
			var groups = _filterPostools (products_and_materials_by_postool.Keys.Where (postool => postool.postool_time_pickup.IsNull ()))
			.GroupBy (o => o.Item1.GetDivision ())
			.Select (g => new Grouping<Division, (PostoolModel, IReadOnlyList<PostoolModel>)> (g.Key, g.OrderBy (o => Table.ToLabelLong (o.Item1, "null"))));

			var items = new List<Item> ();
			foreach (var g in groups.OrderBy (g => g.Key)) {
				items.Add (new HeaderItem<Division> (g.Key));

				var postools_passive_without_actives = new List<PostoolModel> ();
				foreach (var (postool, actives) in g) {
					// A postool survives preselection if it or any of its actives is preselected.
					// For example, with preselection {7}, postool 3 with active 7 is kept, but its
					// other actives are still listed.
					if (postools_preselected != null) {
						if (!postools_preselected.Contains (postool.id))
							if (!actives.Any (cp => postools_preselected.Contains (cp.id)))
								continue; // Preselected filters are set so this postool is not one of them, and all postools' childrens are none of them, so skip
					}
					// A passive postool with actives gets its own placeholder. Passives without
					// actives are gathered into one placeholder at the end of the division.
					if (postool.IsPassive) {
						if (actives.Count == 0) {
							postools_passive_without_actives.Add (postool);
						} else {
							items.Add (new NonTableItem<PassivePostoolPlaceholder> (new PassivePostoolPlaceholder (new PostoolModel[] { postool })));
						}
					} else {
						items.Add (new TableItem<PostoolModel> (postool));
					}

					// Actives are indented one level under their postool, and passive actives
					// become single-postool placeholders.
					foreach (var active in actives) {
						if (active.IsPassive) {
							items.Add (new NonTableItem<PassivePostoolPlaceholder> (new PassivePostoolPlaceholder (new PostoolModel[] { active })) { Indent = 1 });
						} else {
							items.Add (new TableItem<PostoolModel> (active) { Indent = 1 });
						}
					}
				}
				if (postools_passive_without_actives.Count > 0) {
					items.Add (new NonTableItem<PassivePostoolPlaceholder> (new PassivePostoolPlaceholder (postools_passive_without_actives)));
				}
			}

			return items;
		}

		/// <summary>
		/// The subclass decides which postools appear and which active postools are listed beneath
		/// each.
		/// </summary>
		protected abstract IReadOnlyList<(PostoolModel product, IReadOnlyList<PostoolModel> package_products)> _filterPostools (IEnumerable<PostoolModel> postools);

		protected override Boolean _isSearchEnabled => false;
	}
}
