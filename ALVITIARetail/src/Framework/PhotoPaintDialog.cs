using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Draw over a photo: the paint control shows the photo of the row, and Save writes the
    /// drawing back into the photo file.
    /// </summary>
    public sealed class PhotoPaintDialog : DialogControl, IPermissionsDisable
    {
        private readonly PaintControl _paint;
        private readonly IFileModel _row;

        public PhotoPaintDialog(IWindowContext window_context, IFileModel row) : base(window_context, "#paint")
        {
            _row = row;
            _paint = new PaintControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 32 };
            buttons.Children.Add(new TextButton(window_context)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#clear".Translate(),
                ClickedCommand = new Command(() => _paint.Clear()),
            });
            buttons.Children.Add(new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#save".Translate(),
                ClickedCommand = new Command(() =>
                {
                    if (!_paint.Save(_row.local_file_path))
                    {
                        Dialogs.OpenMessageBox(_window_context, "#the drawing could not be saved".Translate());
                        return;
                    }
                    CloseDialog();
                }),
            });

            Content = new StackLayout { Padding = 10, Children = { _paint, buttons } };

            // The photo is drawn into the control once the native view is attached.
            Appeared.Add(0, () => _paint.DrawOverFile(_row.local_file_path));
        }
    }
}
