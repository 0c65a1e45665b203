/*
 * Builds a three-step picker (group, subgroup, graphic) over graphic rows for one media item and
 * writes the chosen graphic's id back onto that media. The constructor loads the rows once into
 * _data through _fetchData. Those rows are the existing graphics for the space type plus a new,
 * unsaved graphic for each division theme that has none yet. FilterOptions narrows _data by the
 * values picked in earlier states, and GetSelection maps the last pick back to a row. Search ranks
 * rows by free text. A chosen row is saved only at selection time, then rmd_media is updated and
 * on_result called, except inside an open dialog.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Retail
{
	public sealed class RmdGraphicSelectOptions : SelectOptions<RmdGraphicModel>
	{
		private readonly EditPageMode mode = default;
		private readonly RmdMediaModel rmd_media = default;
		private readonly RowIdentifier type_rmd_space_id = default;
		private readonly Division division = default;
		private readonly Action<RmdMediaModel> on_result = default;

		/// <summary>
		/// A new array is built on each access; the state names double as the keys FilterOptions
		/// and GetSelection read from the values dictionary.
		/// </summary>
		public override SelectState[] States
		{
			get
			{
				return new[]
				{
					new SelectState("group", "#gruppe".Translate()),
					new SelectState("group_sub", "#group_sub".Translate()),
					new SelectState("rmd_media", "#rmd_media".Translate())
				};
			}
		}

		private readonly List<RmdGraphicModel> _data = default;

		/// <summary>
		/// Existing rows qualify only when in_app is 1, the type space matches, a theme is set, and
		/// the row has no space or exactly the given space. Empty group names on those row objects
		/// are overwritten with the translated "#other".
		/// </summary>
		private static List<RmdGraphicModel> _fetchData(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier rmd_space_id, RowIdentifier type_rmd_space_id, Division division)
		{
			var data = new List<RmdGraphicModel>();

			// With a type space id of zero or less no existing rows are taken, so every in-app
			// theme of the division gets a new row below.
			if (type_rmd_space_id > 0)
			{
				foreach (var row in wrapper.Get<RmdGraphicService>().CachedDataUnfiltered.GetAll()
					.Where(r => r.in_app == 1 && r.rmd_graphic_type_rmd_space_id == type_rmd_space_id))
				{
					if (row.rmd_graphic_rmd_theme_id > 0)
					{
						if (row.rmd_graphic_rmd_space_id <= 0 || row.rmd_graphic_rmd_space_id == rmd_space_id)
						{
							row.rmd_graphic_group = row.rmd_graphic_group?.NullIfEmpty() ?? "#other".Translate();
							row.rmd_graphic_group_sub = row.rmd_graphic_group_sub?.NullIfEmpty() ?? "#other".Translate();
							data.Add(row);
						}
					}
				}
			}

			var rmd_theme_ids = new HashSet<RowIdentifier>(data.Select(g => g.rmd_graphic_rmd_theme_id));

			foreach (var t in wrapper.Get<RmdThemeService>().CachedDataUnfiltered.GetAll()
				.Where(t => t.in_app == 1 && t.rmd_theme_division_id == division.division_id))
			{
				// Example: existing graphics use themes 3 and 5 and the division has themes 3, 5
				// and 7; one new row for theme 7 is added, and it is not saved here.
				if (!rmd_theme_ids.Contains(t.id))
				{
					var row = new RmdGraphicModel(TableInstance.Create(wrapper, server_id))
					{
						rmd_graphic_rmd_theme_id = t.id,
						rmd_graphic_division_cluster_id = division.GetDivisionCluster().division_cluster_id,
						rmd_graphic_division_id = division.division_id,
						rmd_graphic_group = t.rmd_theme_group?.NullIfEmpty() ?? "#other".Translate(),
						rmd_graphic_group_sub = t.rmd_theme_group_sub?.NullIfEmpty() ?? "#other".Translate(),
						rmd_graphic_source = "APP",
						rmd_graphic_status = "OK",
						rmd_graphic_rmd_space_id = rmd_space_id,
						rmd_graphic_type_rmd_space_id = type_rmd_space_id,
						in_app = 1,
					};
					data.Add(row);
				}
			}

			return data;
		}

		public RmdGraphicSelectOptions(IWindowContext window_context, EditPageMode mode, RmdMediaModel rmd_media, RowIdentifier rmd_space_id, RowIdentifier type_rmd_space_id, Division division, Action<RmdMediaModel> on_result)
			: base(window_context)
		{
			this.mode = mode;
			this.rmd_media = rmd_media;
			this.type_rmd_space_id = type_rmd_space_id;
			this.division = division;
			this.on_result = on_result;
			// Data is fetched once, so options reflect the caches as they were at construction.
			_data = _fetchData(_wrapper, rmd_media.server_id, rmd_space_id, type_rmd_space_id, division);
		}

		/// <summary>
		/// Runs the full fetch, including building new rows, just to count; it is true even when
		/// only new theme rows exist.
		/// </summary>
		public static bool ExistsForTypeRmdSpace(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier rmd_space_id, RowIdentifier type_rmd_space_id, Division division)
		{
			return _fetchData(wrapper, server_id, rmd_space_id, type_rmd_space_id, division).Count > 0;
		}

		protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
		{
			IEnumerable<Option> options;

			// Blank group names are skipped; the string grouping yields one option per distinct
			// group with images and colours from all its rows.
			if (state.Name == "group")
			{
				options = _data
					.Where(row => !string.IsNullOrWhiteSpace(row.rmd_graphic_group))
					.OrderBy(row => row.rmd_graphic_group)
					.GroupBy(row => row.rmd_graphic_group)
					.Select(ToOption)
					.OrderBy(o => o.Title);
			}
			else if (state.Name == "group_sub")
			{
				// The values dictionary must already hold "group", or the indexer throws.
				options = _data
					.Where(row => row.rmd_graphic_group.NullIfZero() == values["group"])
					.OrderBy(row => row.rmd_graphic_group_sub)
					.GroupBy(row => row.rmd_graphic_group_sub)
					.Select(ToOption)
					.OrderBy(o => o.Title);
			}
			else if (state.Name == "rmd_media")
			{
				Log.Debug("FilterOptions: {0}", values.ToJson(true));
				// Rows must match both earlier picks, and each remaining row becomes its own
				// option.
				options = _data
					.Where(row => row.rmd_graphic_group.NullIfZero() == values["group"])
					.Where(row => row.rmd_graphic_group_sub.NullIfZero() == values["group_sub"])
					.OrderBy(row => row.ToLabelShort())
					.Select(r => ToOption(r))
					.OrderBy(o => o.Title);
			}
			else
			{
				options = Enumerable.Empty<Option>();
			}

			return ImmutableArray.ToImmutableArray(options);
		}

		protected override RmdGraphicModel GetSelection(Dictionary<string, string> values)
		{
			// The last pick is compared with the row id formatted with "D"; the "rmd_media" key
			// must be present.
			return _data.FirstOrDefault(row => row.id.NullIfZero()?.ToString("D") == values["rmd_media"]);
		}

		public async override Task HandleFinalModelSelectedAsync(RmdGraphicModel result)
		{
			// Inside an open dialog the row is saved and the dialog closed, while rmd_media and
			// on_result are left untouched.
			if (_page is DialogControl dialog && dialog.IsDialogOpen)
			{
				result.Save();
				dialog.CloseDialog();
			}
			else
			{
				Log.Debug("OnResult: {0}", result);
				result.Save();
				rmd_media.rmd_media_rmd_graphic_id = result.id;
				on_result?.Invoke(rmd_media);
			}
		}

		public override Task<IEnumerable<Option>> Search(string search_text)
		{
			// Lowercases and splits on space, comma and semicolon, dropping empty pieces; "Logo,
			// Rot" gives ["logo", "rot"].
			var search_terms = search_text.ToLowerInvariant().Split(' ', ',', ';').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
			var search_options = GetSearchOptions();

			var options = _data
				.Select(row =>
				{
					var ranking = row.SearchRanking(search_terms, search_options);
					// Rows ranking zero or below are dropped, and the rest are listed highest rank
					// first.
					return ranking <= 0 ? null : new { row, ranking };
				})
				.Where(x => x != null)
				.OrderByDescending(x => x.ranking)
				.Select(x => ToOption(x.row, longText: true));

			// The query is lazy, so ranking runs when the caller enumerates the result.
			return Task.FromResult(options);
		}

		public async override Task HandleSearchResultSelectedAsync(Option option)
		{
			try
			{
				var row = _data.FirstOrDefault(r => (OptionKey)r.id.NullIfZero() == option.Key);
				if (row != null) await row.SaveAsync();
				// When no row matches the key, the option key itself is cast to the graphic id.
				rmd_media.rmd_media_rmd_graphic_id = row != null ? row.id : (RowIdentifier)option.Key;

				on_result?.Invoke(rmd_media);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, $"Fehler beim Einbuchen des neuen Mediums in den Shop:\n\n{ex}");
			}
		}

		private Option ToOption(RmdGraphicModel row, bool longText = false)
		{
			// The image comes from the row's theme file, falling back to the empty image, and the
			// row's background colour is added.
			var option = longText ? row.ToOptionLong() : row.ToOptionShort();
			option.AddImageByGuid<FileModel>(_wrapper, row.GetRmdTheme()?.rmd_theme_file_guid, AssetsSyvonex.IMAGE_EMPTY);
			option.AddColor(row.rmd_graphic_bg_color);
			return option;
		}

		private Option ToOption(IGrouping<string, RmdGraphicModel> grouping)
		{
			var option = Option.FromString(grouping.Key);
			// Collects every non-empty theme image in the group and adds each row's colour, so one
			// group option can carry several images and colours.
			var image_guids = grouping.Select(row => row.GetRmdTheme()?.rmd_theme_file_guid).Where(i => !string.IsNullOrEmpty(i)).ToArray();
			option.AddImageByGuid<FileModel>(_wrapper, image_guids, AssetsSyvonex.IMAGE_EMPTY);
			foreach (var row in grouping)
			{
				option.AddColor(row.rmd_graphic_bg_color);
			}
			return option;
		}

		private Option ToOption(IGrouping<Option, RmdGraphicModel> grouping)
		{
			// Only the first non-empty theme image of the group is used, added onto the existing
			// key option.
			var option_row_image = grouping.Select(row => row.GetRmdTheme()?.rmd_theme_file_guid).FirstOrDefault(i => !string.IsNullOrEmpty(i));
			var option = grouping.Key;
			option.AddImageByGuid<FileModel>(_wrapper, option_row_image, AssetsSyvonex.IMAGE_EMPTY);
			return option;
		}
	}

	[DefaultPagePermissions("rmd-appuser")]
	public sealed class RmdGraphicSelectPage : SelectPage<RmdGraphicSelectOptions, RmdGraphicModel>
	{
		public RmdGraphicSelectPage(IWindowContext window_context, RmdGraphicSelectOptions options)
			: base(window_context, options, true)
		{
			try
			{
				// Any failure while setting the placeholder is logged and shown in a message box,
				// so construction does not throw.
				_searchbar.Placeholder = "#search";

			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}
	}
}
