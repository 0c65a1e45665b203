/*
 * Shows a field's files as image cells in a responsive table. File guids come from two sources:
 * the comma-separated result of the field's source expression run as a rule, and the
 * comma-separated value stored in the row. The two are merged and sorted. On load, and again after
 * each rule application, the table is rebuilt only when the joined guid list differs from the one
 * shown last. Each guid is turned into a file path and shown in a cell whose share depends on page
 * width. The IPhotoControlRowParent members supply the sizes for those image rows.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using System.Collections.Immutable;
using ALVITIA.DeviceInformation;
using DeviceInformation;
using ALVITIA.Standard;

namespace ALVITIA.Retail {

    public class FormDataFileViewControl : ResponsiveTable, IPermissionsDisable, IPhotoControlRowParent, IFormDataControl {

        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private readonly IFormRuleViewCollection _view_collection;

        public FormDataFileViewControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context) {

            _row = row;
            _form_data = form_data;
            _field = field;
            _view_collection = view_collection;

            StyleId = field.field_name;
        }

        Task IFormDataControl.InitializeAsync() {
            return Task.CompletedTask;
        }

        async Task IFormDataControl.LoadAsync() {

            // Yielding first lets LoadAsync hand back an unfinished task to its caller before the
            // refresh runs.
            await Task.Yield();

            await _refreshFilesAsync();
        }

        async Task IFormDataControl.AfterAppliedRulesAsync() {
            // The refresh clears and adds cells, so after rules it is run on the main thread.
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () => {
                await _refreshFilesAsync();
            });
        }


        private async Task<ImmutableArray<string>> _getGuidsAsync() {

            var guids = ImmutableArray<string>.Empty;

            // get from rule
            {
                // Identifies the field's field_source column in its table as the origin of the
                // code, for both parsing and executing it.
                var expression_source = new ExpressionSource {
                    WindowContext = _window_context,
                    CodeTableName = _field.Table?.TableName,
                    CodeColumnName = "field_source",
                    CodeEntityId = _field.field_id,
                };

                // The rule source counts only when field_source holds code, and only when that
                // code parses to an expression.
                if(ExpressionParser.IsNotEmpty(_field.field_source, out var code)) {
                    var expression = _form_data.ParseCode(code, expression_source);
                    if(expression != null) {
                        // A null rule result counts as empty. Splitting drops empty entries but
                        // does not trim, so "a,,b" gives a and b, while "a, b" gives a and " b".
                        var result = await _view_collection.ExecuteRuleAsync(expression, string.Empty, expression_source) ?? string.Empty;
                        guids = guids.AddRange(result.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }

            // get from file
            {
                var file_value = _row.GetString(_field);
                // A null row value adds no guids.
                if(file_value != null) {
                    guids = guids.AddRange(file_value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }

            // Sorting makes the cache key independent of source order. Duplicates are kept, so a
            // guid from both sources is listed twice.
            guids = guids.OrderBy(g => g).ToImmutableArray();


            return guids;
        }

        /// <summary>
        /// Holds the joined guids of the last rebuild. It starts as null, so the first refresh with
        /// a non-null key always rebuilds.
        /// </summary>
        private string _previous_file_guids_cache_key;
        private async Task _refreshFilesAsync() {

            var guids = await _getGuidsAsync();
            var guids_cache_key = guids.Join(",");

            // Example: a rule result of "b,a" and a row value of "c" give the key "a,b,c". A later
            // rule run that yields the same guids leaves the existing cells untouched.
            if(_previous_file_guids_cache_key != guids_cache_key) {
                _previous_file_guids_cache_key = guids_cache_key;

                // All old cells are removed before the current guids are added.
                Clear();

                Log.Debug($"file guids of field {_field}: {guids.Join(", ")}");
                foreach(var guid in guids) {
                    _addFormFile(guid);
                }
            }

        }

        private void _addFormFile(string file_guid) {

            // The guid is resolved to a full path for a FileModel file.
            var path = _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>(file_guid);
            BasePhotoControlRow photo_control_row = new OnlyImagePathBasedPhotoControlRow(this, _window_context, path);

            var photo_cell = new ResponsiveCell(_window_context) {
                Content = photo_control_row,
            };
            var window_bounds = _window_context.GetPageBounds();
            // A page width of 500 or more gives 50, and a narrower page gives 100. For example,
            // 480 gives 100.
            photo_cell.Always = window_bounds.Width >= 500 ? 50 : 100;
            Add(photo_cell);
        }


        int IPhotoControlRowParent.GetRowHeight() {
            // Half the page width, truncated: 375 gives 187.
            return (int)(_window_context.GetPageBounds().Width * 0.5);
        }

        int IPhotoControlRowParent.GetRowWidth() {
            // Uses the device screen width rather than the page bounds.
            return _wrapper.Get<IDeviceService>().ScreenWidth;
        }

        float IPhotoControlRowParent.GetImageWidth() {
            return 0.4f;
        }

        public Aspect GetImageAspect() {
            return Aspect.AspectFill;
        }

        int? IFormDataControl.GetDataCellWidth() => null;
    }
}
