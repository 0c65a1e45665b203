/*
 * A survey field that collects a single kind of input, a drawn signature, into a PhotoControl and
 * stores it as shop assets. Its flow matches the photo field: Initialize builds the controls and
 * must run first, LoadAsync restores the control from the "_serialized" entry, and SaveAsync
 * stamps survey data onto the rows, saves them, and writes the path list and serialization back.
 * Unlike the photo field, every row is typed SIGNATURE whatever its path, and the photo control is
 * not listed as a serializable child.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Linq;

namespace ALVITIA.Framework {
    public sealed class FmsSignatureControl : FmsControl {
        readonly IReadOnlyDictionary<string, object> _reference_data;

        FmsSurveyActionModel _fms_survey_action;
        PhotoControl _photo_control;
        ValidatableBoxControl _validatable_box;
        /// <summary>
        /// The only input button here, shown to every user with no role check.
        /// </summary>
        TextButton button_pick_signature;

        string _param_1;

        public FmsSignatureControl(IWindowContext window_context, FmsJsonData data, int depth, IReadOnlyDictionary<string, object> reference_data) : base(window_context, data, depth) {
            _reference_data = reference_data;
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action) {
            _tryAddHeader();
            _fms_survey_action = fms_survey_action;
            _photo_control = new PhotoControl(_window_context) {
                TitlePrefix = "#signature"
            };

            button_pick_signature = new TextButton(_window_context) {
                ColorType = ColorType.Tertiary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#signature".Translate()
            };
            button_pick_signature.ClickedCommand = new Command(() => _pickSignature());

            _validatable_box = new ValidatableBoxControl(_window_context) {
                Content = new StackLayout() {
                    Padding = 10,
                    Children = { _photo_control, button_pick_signature }
                }
            };

            _addView(_validatable_box, fill_horizontally: true);
        }

        void _pickSignature() {
            // A null path from the pad is skipped, so closing it without a result adds nothing.
            SignaturePad.PickSignatureThreaded(_window_context, async e => {
                if (e.FullPath != null) {
                    await _savePhotoAsync(new PhotoFile() { FullPath = e.FullPath });
                }
            });
        }

        async Task _savePhotoAsync(PhotoFile photo_file) {
            // Each new asset is named "fms", and ValueChanged then re-runs validation so the box
            // updates after a signature is added.
            await _photo_control.HandlePhotoAsync<ShopAssetModel>(_fms_survey_action.server_id, photo_file, shop_asset => {
                shop_asset.shop_asset_name = "fms";
            },
            on_save_values_callback: null,
            async () => {
                ValueChanged(ValidationReason.Changed);
            },
            null);
        }

        /// <summary>
        /// Called through ApplyAsync during SaveAsync; it fills the survey, shop and reference data
        /// into the row.
        /// </summary>
        async Task _beforeSaveForShopAssetAsync(ShopAssetModel shop_asset, ActionDataJson actionData) {
            // The action is saved locally first when needed, so that its id is real before the
            // asset points to it.
            if (actionData.is_saving) {
                if (_fms_survey_action.IsSavedLocally == false) {
                    await _fms_survey_action.SaveAsync();
                }
                shop_asset.fms_survey_action_id = _fms_survey_action.id;
            }

            shop_asset.division_id = _fms_survey_action.GetFmsSurvey()?.division_id ?? 0;
            shop_asset.shop_id = _fms_survey_action.shop_id;
            shop_asset.param1 = _param_1;
            // Set unconditionally, unlike the photo field, which decides the type from the file
            // path.
            shop_asset.shop_asset_type = "SIGNATURE";

            // Reference data runs last and so overrides any property of the same name set above.
            foreach (var (key, value) in _reference_data) {
                shop_asset.SetPropertyValue(key, value);
            }
        }

        public override async Task LoadAsync(ActionDataJson actionData) {
            _param_1 = _data.Id;

            // Both the Id key and its "_serialized" twin must be present; otherwise no state is
            // restored.
            if (actionData.mValues.ContainsKey(_data.Id)) {
                if (actionData.mValues.TryGetValue(_data.Id + "_serialized", out var serialized_string) == true) {
                    await _wrapper.Get<SerializedStateService>().IndependentDeserializationAsync(_photo_control, serialized_string);
                }
            }
        }

        public override async Task SaveAsync(ActionDataJson actionData) {
            // Linking the rows must come before saving, or the assets would be stored without the
            // survey action id.
            await _photo_control.ApplyAsync<ShopAssetModel>(o => _beforeSaveForShopAssetAsync(o, actionData));
            await _photo_control.SaveAsync();

            // Comma-joined paths of the signatures that are not deleted; this is empty when all
            // are removed.
            actionData.mValues[_data.Id] = _photo_control.GetPhotos().Where(p => p.IsDeleted == false).Select(entry => entry.Row.local_file_path).Join(",");

            actionData.mValues[_data.Id + "_serialized"] = _wrapper.Get<SerializedStateService>().IndependentSerialization(_photo_control);
        }

        public override bool PerformValidation() {
            // Valid only while at least one signature remains undeleted.
            bool valid = _photo_control.GetPhotos().Count(p => p.IsDeleted == false) != 0;

            _validatable_box.SetIsValidScoped($"{nameof(FmsSignatureControl)}.{nameof(PerformValidation)}", valid);
            return valid;
        }

        public override string[] Values => _photo_control.GetPhotos().Where(p => p.IsDeleted == false).Select(entry => entry.Row.local_file_path).ToArray();
    }
}
