/*
 * Shows one image for each shop asset GUID linked to a field. The GUIDs come from two sources: the
 * field's rule result and the comma-separated value stored on the row. LoadAsync and
 * AfterAppliedRulesAsync both call _refreshShopAssetsAsync. That method rebuilds the cells only
 * when the sorted, joined GUID list differs from the last one shown, so rule passes that change
 * nothing leave the images in place.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DeviceInformation;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataShopAssetViewControl : ResponsiveTable, Forms.IPermissionsDisable, IPhotoControlRowParent, IFormDataControl
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;

        private readonly IFormRuleViewCollection _view_collection;
        /// <summary>
        /// Joined, sorted GUIDs of the last rebuild; null until the first refresh.
        /// </summary>
        private string _previous_shop_asset_guids_cache_key = null;

        public FormDataShopAssetViewControl(Forms.IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context)
        {
            _row = row;
            _form_data = form_data;
            _field = field;
            _view_collection = view_collection;

            StyleId = field.field_name;
        }

        Task IFormDataControl.InitializeAsync()
        {
            return Task.CompletedTask;
        }

        async Task IFormDataControl.LoadAsync()
        {
            await Task.Yield();
            await _refreshShopAssetsAsync();
        }

        async Task IFormDataControl.AfterAppliedRulesAsync()
        {
            await _refreshShopAssetsAsync();
        }

        /// <summary>
        /// Combines rule output and stored value, drops empty pieces, keeps duplicates and sorts.
        /// For example, rule "b,a" and stored "a,,c" give a, a, b, c. With no rule and a null
        /// stored value the result is empty.
        /// </summary>
        private async Task<ImmutableArray<string>> _getGuidsAsync()
        {
            ImmutableArray<string> guids = ImmutableArray<string>.Empty;
            var expressionSource = new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = "field_source",
                CodeEntityId = _field.field_id
            };
            if (ExpressionParser.IsNotEmpty(_field.field_source, out var code) && (_form_data.ParseCode(code, expressionSource) is IExpression rule))
            {
                var field_string = await _view_collection.ExecuteRuleAsync(rule, string.Empty, expressionSource) ?? string.Empty;
                guids = guids.AddRange(field_string.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            string current_guids_string = _row.GetString(_field);
            if (current_guids_string != null)
            {
                guids = guids.AddRange(current_guids_string.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            // Sorting makes the same GUIDs in any order produce the same cache key.
            guids = ImmutableArray.ToImmutableArray(guids.OrderBy(g => g));
            return guids;
        }

        private async Task _refreshShopAssetsAsync()
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
            {
                var guids = await _getGuidsAsync();
                var guids_string = guids.Join(",");
                // On the first refresh the key is null, so even an empty list ("") passes this
                // check once and clears the table.
                if (_previous_shop_asset_guids_cache_key != guids_string)
                {
                    _previous_shop_asset_guids_cache_key = guids_string;
                    // All cells are removed before rebuilding, so the table only ever holds the
                    // current asset images.
                    Clear();
                    Log.Debug(string.Format("shop_asset guids of field {0}: {1}", _field, guids.Join(", ")));
                    foreach (var guid in guids)
                    {
                        _addFormShopAsset(guid);
                    }
                }
            });
        }

        private void _addFormShopAsset(string shop_asset_guid)
        {
            // The image is loaded from the local path FilePathHelper derives for a ShopAssetModel
            // with this GUID.
            string full_path = _wrapper.Get<FilePathHelper>().FullPath_Guid<ShopAssetModel>(shop_asset_guid);
            BasePhotoControlRow row = new OnlyImagePathBasedPhotoControlRow(this, _window_context, full_path);
            var formFileContainer = new ResponsiveCell(_window_context)
            {
                Content = row
            };
            var bounds = _window_context.GetPageBounds();
            formFileContainer.Always = bounds.Width >= 500 ? 50 : 100;
            // A plain Add is used because this table holds no other cells; the same 50/100 width
            // rule as the photo control applies.
            Add(formFileContainer);
        }

        int IPhotoControlRowParent.GetRowHeight()
        {
            // Half the page width, truncated: a page 700 wide gives 350.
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

        int? IFormDataControl.GetDataCellWidth()
        {
            return null;
        }
    }
}
