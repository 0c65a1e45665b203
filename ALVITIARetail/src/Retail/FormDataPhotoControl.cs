/*
 * Shows the images attached to one field of a form row and lets the user add more with a camera or
 * gallery button. The constructor places the two buttons, then adds an image cell for each file
 * the row already holds for the field. A new photo goes through _savePhotoAsync, which saves the
 * row, queues the asset and creates the linking form file. The resulting file returns to
 * _addFormFile on the main thread. Every added file is also kept in _form_files, which
 * ComputeIsValid checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DeviceInformation;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataPhotoControl : ResponsiveTable, Forms.IPermissionsDisable, IPhotoControlRowParent, Forms.Properties.IValidatableView
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();

        private readonly ResponsiveCell _firstButtonCell;
        /// <summary>
        /// Holds each file passed to _addFormFile, both loaded and newly saved ones; validation
        /// counts entries from here.
        /// </summary>
        private readonly AtomicArray<IFormFileModel> _form_files = new AtomicArray<IFormFileModel>();

        public FormDataPhotoControl(Forms.IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context)
        {
            _row = row;
            _form_data = form_data;
            _field = field;

            StyleId = field.field_name;

            var photos_button = new Forms.TextButton(_window_context)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#new photo".Translate(),
                ColorType = Forms.ColorType.Calm
            };
            var gallery_button = new Forms.TextButton(_window_context)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#gallery".Translate(),
                ColorType = Forms.ColorType.Calm
            };
            photos_button.ClickedCommand = new Command(() => _takePhoto());
            gallery_button.ClickedCommand = new Command(() => _pickPhoto());
            // Kept in _firstButtonCell so that each image cell is inserted ahead of this button
            // cell.
            var first_buttons = new ResponsiveCell(_window_context)
            {
                Clear = true,
                Content = photos_button,
                S = 50, M = 50, L = 50
            };
            _firstButtonCell = first_buttons;
            Add(first_buttons);

            Add(new ResponsiveCell(_window_context)
            {
                Content = gallery_button,
                S = 50, M = 50, L = 50
            });
            // Files already linked to the row are added the same way as new ones, so photos saved
            // earlier show up when the form is reopened.
            var files = row.GetFilesOfField(field);
            Log.Debug(string.Format("files of field {0}: {1}", field, files.Select(i => i.id).Join(", ")));
            foreach (var file in files)
            {
                _addFormFile(file);
            }
        }

        /// <summary>
        /// Records the file, wraps it in an image-only row and inserts it before the new photo
        /// button. Inserting each cell before the same cell keeps arrival order: with A shown,
        /// adding C gives A, C, then buttons.
        /// </summary>
        private void _addFormFile(IFormFileModel form_file)
        {
            _form_files.Add(form_file);

            ModelBasedPhotoControlRow row = new OnlyImagePhotoControlRow(this, _window_context, new PhotoControlEntry(form_file));
            var formFileContainer = new ResponsiveCell(_window_context)
            {
                Content = row
            };
            var bounds = _window_context.GetPageBounds();
            // A page 600 wide gets 50 per cell, two images per line; a page 480 wide gets 100, one
            // per line.
            formFileContainer.Always = bounds.Width >= 500 ? 50 : 100;
            InsertBefore(formFileContainer, _firstButtonCell);
        }

        private void _takePhoto()
        {
            // Without a camera the button does nothing; no message is shown here.
            if (!CameraHelper.IsCameraAvailable(_wrapper))
            {
                return;
            }
            CameraHelper.TakePhoto(_window_context, async (photo_file) =>
            {
                // A null result, as when nothing is captured, leaves the control unchanged.
                if (photo_file != null)
                {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            });
        }

        private void _pickPhoto()
        {
            CameraHelper.PickPhoto(_window_context, async (photo_file) =>
            {
                if (photo_file != null)
                {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            });
        }

        /// <summary>
        /// Order matters: the row is saved before the queue handler for its server_id is fetched.
        /// The file callback sets field values on the row. The completion callback saves the file
        /// and creates and saves the form file that links it to the field. Only then does it add
        /// the cell.
        /// </summary>
        private async Task _savePhotoAsync(PhotoFile photo_file)
        {
            await Task.Run(async () =>
            {
                await _row.SaveAsync();
                await QueueFileHandler.Get(_window_context, _row.server_id).InsertAssetAsync(photo_file, (file) =>
                {
                    _row.OnFileSetValuesOfField(file as FileModel, _field);
                }, async (f) =>
                {
                    await f.SaveAsync();
                    var form_file = _row.CreateFileOfField(_field, f);
                    await form_file.SaveAsync();
                    // _addFormFile changes the layout, so it is called on the main thread, not on
                    // the Task.Run thread.
                    await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                    {
                        _addFormFile(form_file);
                    });
                });
            });

        }

        int IPhotoControlRowParent.GetRowHeight()
        {
            // Half the page width, truncated: a page 801 wide gives 400.
            return (int)(_window_context.GetPageBounds().Width * 0.5);
        }

        int IPhotoControlRowParent.GetRowWidth()
        {
            return _wrapper.Get<IDeviceService>().ScreenWidth;
        }

        float IPhotoControlRowParent.GetImageWidth()
        {
            return 0.4f;
        }

        public Aspect GetImageAspect()
        {
            return Aspect.AspectFit;
        }

        bool Forms.Properties.IValidatableView.ComputeIsValid()
        {
            // Valid only when at least one file has is_deleted equal to 0; an empty list is
            // invalid.
            return _form_files.Count(p => p.is_deleted == 0) != 0;
        }
    }
}
