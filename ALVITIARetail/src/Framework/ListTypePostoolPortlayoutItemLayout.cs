/*
 * List cell for a port layout entry that shows an image on the left and a title over a description
 * on the right. The constructor builds a fixed grid sized from the window width. SetupCell fills
 * the labels and image from the bound payload. OnMeasure gives the cell a fixed size derived from
 * the window width.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public class ListTypePostoolPortlayoutItemLayout: CellTypedItemLayout<ListTypePostoolPortlayoutModel>
	{
		private readonly Grid _grid;
		private readonly TextControl _label1;
		private readonly TextControl _label2;
		private readonly CachedImageControl _image;

		public ListTypePostoolPortlayoutItemLayout(IWindowContext window_context): base(window_context)
		{
			this._label1 = new TextControl(window_context) {
				FontSize = 16,
				FontAttributes = FontAttributes.Bold,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
			};
			this._label2 = new TextControl(window_context) {
				FontSize = 14,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};

			// The image column takes 60% of the window width. For example, a width of 400 gives
			// 240.
			double bounds_width = window_context.GetWindowBounds().Width;
			
			// If creating the image control throws, _image stays null and the grid is built
			// without an image. The error is logged on every platform except UWP.
			try {
				this._image = new CachedImageControl(window_context) {
					WidthRequest = bounds_width * 0.6,
					DownsampleToViewSize = true,
					RetryCount = 0,
					RetryDelay = 250,
					BitmapOptimizations = false,
					ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
					LoadingPlaceholderResource = AssetsSyvonex.IMAGE_MISSING
				};
			}
			catch (Exception e) {
				if (global::Platform.IsNot(OperatingSystem.UWP)) {
					Log.Error(e);
				}
			}
			
			this._grid = new Grid();
			// The first column is fixed at the image width. The star column takes the remaining
			// width after spacing and padding.
			this._grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(bounds_width * 0.6, GridUnitType.Absolute) });
			this._grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			
			this._grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			// The title row sizes to its text and the description row fills the rest. The image
			// spans both rows.
			this._grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			
			this._grid.ColumnSpacing = 10;
			this._grid.Padding = new Thickness(5, 5, 5, 5);
			
			if (this._image != null) {
				Grid.SetRowSpan(_image, 2);
				this._grid.Children.Add(_image, 0, 0);
			}

			this._grid.Children.Add(_label1, 1, 0);
			this._grid.Children.Add(_label2, 1, 1);

			this.Content = _grid;
		}
		
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			double bounds_width = this._window_context.GetWindowBounds().Width;
			// Ignores the constraints: the full window width and 40% of it as height. For example,
			// 400 gives 400×160.
			return new SizeRequest(new Size(bounds_width, bounds_width * 0.4));
		}
		
		protected override void SetupCell()
		{
			// With no binding context or payload, the labels and image keep whatever they showed
			// before.
			var payload = this.BindingContext?.Payload;
			
			if (payload != null) {
				this._label1.Text = payload.type_postool_portlayout_title;
				this._label2.Text = payload.type_postool_portlayout_description;

				if (this._image != null) {
					// Looks up the rendering file by its guid. Any result that is not a
					// FileImageResource shows the missing-image asset instead.
					var file_lookup = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultNull, (typeof(FileModel), payload.type_postool_portlayout_app_rendering_file_guid));
					
					if (file_lookup is FileImageResource file_image_resource) {
						this._image.Resource = file_image_resource;
					}
					else {
						this._image.Resource = AssetsSyvonex.IMAGE_MISSING;
					}
				}
			}
		}
	}
}
