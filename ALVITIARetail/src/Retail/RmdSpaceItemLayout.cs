/*
 * Lays out a list cell for a space row: a bold type title, five labelled text lines and an image
 * taken from the space's media. InitializeCell builds the image slot and the text slots once, and
 * each text slot keeps a callback that fills it from a row. SetupCell then picks the image for
 * each row, so InitializeCell must run first to set _image.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Network;
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms;


namespace ALVITIA.Retail
{
	public sealed class RmdSpaceItemLayout : ItemLayout<RmdSpaceModel>
	{
		ItemImage _image;

		public RmdSpaceItemLayout(ALVITIA.Forms.IWindowContext window_context)
			: base(window_context, true)
		{
		}

		void SetupTypeRmdSpaceText (Item it,ItemText o,RmdSpaceModel row)
		{
			// When the row has no linked type, it falls back to the OTHER model for the row's
			// server and division. If both give null, the text is empty.
			o.Text = (row.GetListTypeRmdSpace() ?? ALVITIA.Models.ListTypeRmdSpaceModel.OTHER(_wrapper, row.server_id, row.GetDivision()))?.type_rmd_space_name ?? string.Empty;
		}

		protected override void InitializeCell()
		{
			_image = _builder.AddImage(null);

			// The index is incremented after each use, so the six text slots take rows 0 to 5 in
			// the order they are added.
			var index = 0;

			_builder.AddText(
				index++,
				0,
				1,
				2,
				SetupTypeRmdSpaceText,
				o => {
					o.FontAttributes = FontAttributes.Bold;
				});
			_builder.AddTextWithHeader(
				index++,
				"#rmd_space_location_name: ",
				(it,o, row) => {
					o.Text = row.rmd_space_location_name;
				});
			_builder.AddTextWithHeader(
				index++,
				"#rmd_space_location: ",
				(it,o, row) => {
					var list = Wrapper.Get<ListService>().ListRmdSpaceLocation;
					o.Text = !string.IsNullOrEmpty(row.rmd_space_location) ? list.Get(row.rmd_space_location, row.rmd_space_location) : string.Empty;
				});
			_builder.AddTextWithHeader(
				index++,
				"#rmd_space_location_sub: ",
				(it,o, row) => {
					var list = Wrapper.Get<ListService>().ListRmdSpaceLocationSub;
					o.Text = list.Get(row.rmd_space_location_sub, row.rmd_space_location_sub) ;
				});
			_builder.AddTextWithHeader(
				index++,
				"#rmd_space_position: ",
				(it,o, row) => {
					var list = Wrapper.Get<ListService>().ListRmdSpacePosition;
					var list_sub = Wrapper.Get<ListService>().ListRmdSpacePositionSub;
					var item = list.Get(row.rmd_space_position, row.rmd_space_position) ?? string.Empty;
					// The sub-position is appended only for positions starting with "FROM_". For
					// example, a FROM_ position with sub-position S shows as "label (S label)".
					if ((row.rmd_space_position?.StartsWith("FROM_") ?? false) && !string.IsNullOrEmpty(row.rmd_space_position_sub))
					{
						item += " (" + list_sub.Get(row.rmd_space_position_sub, row.rmd_space_position_sub) + ")";
					}
					o.Text = item;
				});

			_builder.AddTextWithHeader(
				index++,
				"#briefing: ",
				(it,o, row) => {
					var value = row.rmd_space_comment?.Trim() ?? string.Empty;
					if (!string.IsNullOrEmpty(value))
					{
						// Trim('"') strips every leading and trailing quote before the value is
						// re-wrapped once. So both "hi" and hi display as "hi", and an empty
						// comment stays empty with no quotes.
						if (value.StartsWith("\"") && value.EndsWith("\""))
						{
							value = value.Trim('"').Trim();
						}
						value = "\"" + value + "\"";
					}
					o.Text = value;
				});
		}

		protected override void SetupCell(RmdSpaceModel row)
		{
			string rmd_theme_file_guid = null;

			// Only media with no pickup time count, and the first match is used.
			var media = _wrapper.Get<RmdMediaService>()
				.GetBy(m => m.rmd_media_rmd_space_id == row.id && m.rmd_media_time_pickup.IsNull())
				.FirstOrDefault();

			if (media != null)
			{
				Log.Debug("rmd_media_id: {0}", media.id);
				var graphic = media.GetRmdGraphic();
				if (graphic != null)
				{
					Log.Debug("rmd_media_id: {0}", graphic.id);
					rmd_theme_file_guid = graphic.GetRmdTheme()?.rmd_theme_file_guid;
				}

			}

			// The guid stays null when no media, graphic or theme is found, and the lookup then
			// runs with that null key.
			_image.Resource = _wrapper.Get<IndexedFileHelper>().GetImage(
				FileLookupMode.DefaultEmptyImage,
				((TableType)typeof(FileModel), rmd_theme_file_guid));
		}
	}
}
