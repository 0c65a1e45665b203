/*
 * Drives a four-step picker (division, category, sub-category, material) over cached type-material
 * rows of one server that are flagged in_app, plus a free-text search over the same rows.
 * FilterOptions builds each step's options from the choices already made, which the values
 * dictionary holds under each state's name. A final pick, from the steps or from search, becomes a
 * new MaterialModel. That model is assigned to the shop and preselected postool, then handed to
 * the optional callbacks or opened in a material edit page.
 */
using ALVITIA.Framework;
using ALVITIA.Zebra;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Models;
using Newtonsoft.Json;
using ALVITIA.Stamp;
using System.Net.Http;
using System.IO;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
	public sealed class TypeMaterialSelectOptions : SelectOptions<ListTypeMaterialModel>
	{
		readonly ShopModel _shop;
		readonly PostoolModel _postool_preselected;
		/// <summary>
		/// Runs first when set, before either the post callback or the default navigation.
		/// </summary>
		readonly Func<MaterialModel,Task> _pre_handle_result;
		/// <summary>
		/// When set, replaces the default navigation to the edit page.
		/// </summary>
		readonly Func<MaterialModel,Task> _post_handle_result;
		readonly ServerIdentifier _server_id;

		public override SelectState[] States => new SelectState[]
		{
			new SelectState("division", "#division".Translate()),
			new SelectState("category", "#type_material_category".Translate()),
			new SelectState("category_sub", "#type_material_category_sub".Translate()),
			new SelectState("material", "#material".Translate()),
		};

		/// <summary>
		/// Recomputed on every access, so each filter, search and selection reads the current
		/// cache. Rows must have in_app == 1 and the server id given to the constructor.
		/// </summary>
		IEnumerable<ListTypeMaterialModel> data => _wrapper.Get<ListTypeMaterialService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1 && r.server_id == _server_id);

		public ServerIdentifier ServerId => _server_id;

		public TypeMaterialSelectOptions( IWindowContext window_context, ServerIdentifier server_id, ShopModel shop , PostoolModel postool_preselected, Func<MaterialModel,Task> post_handle_result = null, Func<MaterialModel,Task> pre_handle_result = null): base(window_context)
		{
			_server_id = server_id;
			_shop = shop;
			_postool_preselected = postool_preselected;
			_pre_handle_result = pre_handle_result;
			_post_handle_result = post_handle_result;
		}

		async Task _handleResultAsync(MaterialModel row)
		{
			if( _pre_handle_result != null)
			{
				await _pre_handle_result(row);
			}

			if( _post_handle_result != null)
			{
				await _post_handle_result(row);
			}
			else
			{
				// Removes any MaterialEditPage already in the navigation history before the new
				// one is pushed.
				await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(MaterialEditPage));

				// Ids above Model.OFFSET_QUEUE_ID_TRANSLATE open in Synchronization mode, all
				// others in New mode.
				if( row.id > Model.OFFSET_QUEUE_ID_TRANSLATE )
				{
					await _window_context.GetNavigation().NavigateToAsync(new MaterialEditPage(_window_context, EditPageMode.Synchronization, row, false, true));
				}
				else
				{
					await _window_context.GetNavigation().NavigateToAsync(new MaterialEditPage(_window_context, EditPageMode.New, row, false, true));
				}
			}
		}

		public async Task AssignToShopAndOpenAsync(MaterialModel model)
		{
			// A null model is ignored: nothing is assigned or opened.
			if( model != null)
			{
				Log.Debug ( $"assign shop and open: model = {model}, shop = {_shop}");

				model.AssignToShop(_shop, _postool_preselected);
				
				await _handleResultAsync(model);
			}
		}

		protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
		{
			IEnumerable<Option> result;

			if( state.Name == "division" )
			{   
				// Grouped once into a list so the same groups feed both the image index and the
				// options. Each key is the division's Option, whose Key serves as the division id.
				var grouping = data.GroupBy(row => row.GetDivision().ToOption(), row => row  ).ToList ();

				foreach( var g in grouping )
				{
					_wrapper.AddIndexedImage (g.Key, "list_type_material", "division_id=" + (string)g.Key.Key);
				}

				result = grouping.Select(ToOption).OrderBy(o => o.Title);
			}

			else if( state.Name == "category" )
			{   
				// Later states read the ids chosen in earlier states from values, so a missing key
				// throws KeyNotFoundException. Rows with a zero division id yield null and never
				// match a selection.
				result = data.Where( row => row.type_material_division_id.NullIfZero()?.ToString() == values["division"] )
				.GroupBy(row => row.GetCategory() , row => row).Select(ToOption).OrderBy(o => o.Title);
			}

			else if( state.Name == "category_sub" )
			{   
				// String-keyed groups go through the IGrouping<String> overload, which combines
				// the images and colors of every row in the group.
				result = data.Where( row => row.type_material_division_id.NullIfZero()?.ToString() == values["division"] && row.GetCategory().NullIfZero() == values["category"]   )
					.GroupBy(row => row.GetCategorySub(), row => row).Select(ToOption).OrderBy(o => o.Title);		
			}

			else if( state.Name == "material" )
			{   
				Log.Debug ( "FilterOptions: {0}", values.ToJson(true));

				result = data.Where(row => row.type_material_division_id.NullIfZero()?.ToString() == values["division"] && 
					row.GetCategory().NullIfZero() == values["category"] && 
					row.GetCategorySub().NullIfZero() == values["category_sub"] )
					.Select(r => ToOption(r)).OrderBy(o => o.Title);		
			}
			else
			{
				result = Enumerable.Empty<Option>();
			}

			Log.Debug ( "result: " + result.ToJson(false));

			return result.ToImmutableArray();
		}

		protected override ListTypeMaterialModel GetSelection(Dictionary<string, string> values)
		{
			// Matches the chosen material by row id; a zero id becomes null and never matches, so
			// the result can be null.
			return data.FirstOrDefault( row => row.id.NullIfZero()?.ToString() == values["material"]);
		}

		public override async Task HandleFinalModelSelectedAsync(ListTypeMaterialModel type_material)
		{
			// Built on the shop's server id; a null selection gives a type-material id of 0.
			var row = new MaterialModel(TableInstance.Create(_wrapper, _shop.server_id))
			{
				material_type_material_id = type_material?.id ?? 0
			};

			await AssignToShopAndOpenAsync(row);
		}

		public override Task<IEnumerable<Option>> Search(string search_text)
		{
			// Example: "Red, shirt;" gives the terms "red" and "shirt", and the empty pieces
			// between adjacent separators are dropped.
			var search_terms = search_text.ToLowerInvariant().Split(new []{ ' ' , ',' , ';' }).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
			var search_options = GetSearchOptions();

			var search_result = data.Select(row =>
			{
				var ranking = row.SearchRanking(search_terms, search_options);
				// Rows without a positive ranking are left out; the rest come highest-ranked
				// first, with long option text.
				if (ranking <= 0) return null;

				return new
				{
					row = row,
					ranking = ranking
				};
			}).Where(x => x != null).OrderByDescending(x => x.ranking).Select(x => ToOption(x.row, true));

			// The query is deferred, so ranking runs only when the caller enumerates the result.
			return Task.FromResult(search_result);
		}

		public override async Task HandleSearchResultSelectedAsync(Option option)
		{
			try
			{
				// The option's Key must hold a RowIdentifier; a failed cast is caught below and
				// reported.
				var row = new MaterialModel(TableInstance.Create(_wrapper, _shop.server_id))
				{
					material_type_material_id = (RowIdentifier)option.Key
				};

				await AssignToShopAndOpenAsync(row);
			}
			catch(Exception ex)
			{
				Log.Error(ex);

				// Any failure while building or opening the material is logged and shown in a
				// message box with the exception text.
				Dialogs.OpenMessageBox(_window_context , $"{ "#error during delivery".Translate() }: \n \n{ex}");
			}
		}

		Option ToOption(ListTypeMaterialModel row, bool longText = false )
		{
			var option = longText ? row.ToOptionLong() : row.ToOptionShort();

			_wrapper.AddImageByGuid<FileModel>(option, row.type_material_file_guid, AssetsSyvonex.IMAGE_EMPTY);
			option.AddColor(row.type_material_bg_color);

			// The row is attached under OBJECT, and as a TableItem under ITEM, so the option
			// carries its source record.
			option["OBJECT"] = row;
			option["ITEM"] = new TableItem<ListTypeMaterialModel>( row );
			return option;
		}

		Option ToOption(IGrouping<String, ListTypeMaterialModel> grouping)
		{
			var option = Option.FromString(grouping.Key);

			_wrapper.AddImageByGuid<FileModel>(option, grouping.Select(row => row.type_material_file_guid).ToArray(), AssetsSyvonex.IMAGE_EMPTY);
			foreach( var row in grouping)
			{
				option.AddColor(row.type_material_bg_color);
			}

			return option;
		}

		Option ToOption(IGrouping<Option, ListTypeMaterialModel> grouping)
		{
			var option = grouping.Key;
			_wrapper.AddImageByGuid<FileModel>(option, grouping.Select(row => row.type_material_file_guid) , AssetsSyvonex.IMAGE_EMPTY);
			return option;
		}
	}
}
