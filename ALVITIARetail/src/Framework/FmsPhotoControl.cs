/*
 * A survey field that gathers photos from the camera, from the gallery or, for admins, from a
 * signature pad into a PhotoControl, and stores them as shop assets. Initialize must run first,
 * since it builds the controls that every other member uses. LoadAsync restores the photo control
 * from the field's serialized entry in the action data. SaveAsync stamps survey data onto the
 * asset rows through _beforeSaveForShopAssetAsync, saves the photos, and then writes back a
 * comma-joined path list and a fresh serialization. Validation passes while at least one photo is
 * not deleted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Linq;

namespace ALVITIA.Framework {
    public sealed class FmsPhotoControl : FmsControl {
        /// <summary>
        /// Key/value pairs copied onto asset rows as named properties at save time, after the
        /// survey fields are set.
        /// </summary>
        readonly IReadOnlyDictionary<string, object> _reference_data;

        FmsSurveyActionModel _fms_survey_action;
        PhotoControl _photo_control;
        TextButton _button_take_photo, _button_pick_photo, _button_pick_signature;
        ValidatableBoxControl _validatable_box;

        /// <summary>
        /// Set to the field Id in LoadAsync and copied to each asset's param1, so it stays null if
        /// SaveAsync runs before any load.
        /// </summary>
        string _param_1;

        public FmsPhotoControl(IWindowContext window_context, FmsJsonData data, int depth, IReadOnlyDictionary<string, object> reference_data) : base(window_context, data, depth) {
            _reference_data = reference_data;
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action) {
            _tryAddHeader();
            _fms_survey_action = fms_survey_action;
            _photo_control = new PhotoControl(_window_context) {
                TitlePrefix = "#photo"
            };

            _button_take_photo = new TextButton(_window_context) {
                ColorType = ColorType.Tertiary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#new photo".Translate()
            };
            _button_take_photo.ClickedCommand = new Command(() => _takePhoto());

            _button_pick_photo = new TextButton(_window_context) {
                ColorType = ColorType.Tertiary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#pick photo".Translate()
            };
            _button_pick_photo.ClickedCommand = new Command(() => _pickPhoto());

            _button_pick_signature = new TextButton(_window_context) {
                ColorType = ColorType.Secondary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#signature".Translate() + " (Test für Admins)"
            };
            _button_pick_signature.Clicked += _pickSignature;
            // The signature button shows only for users holding one of these three roles.
            DeclarationScope.IsVisible[_button_pick_signature] = _wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug");

            _validatable_box = new ValidatableBoxControl(_window_context) {
                Content = new StackLayout() {
                    Padding = 10,
                    Children = { _photo_control, _button_take_photo, _button_pick_photo, _button_pick_signature }
                }
            };

            _addView(_validatable_box, fill_horizontally: true);
        }

        void _takePhoto() {
            // Without a camera the button hides itself and the click does nothing, so later clicks
            // cannot reach TakePhoto.
            if (CameraHelper.IsCameraAvailable(_wrapper) == false) {
                DeclarationScope.IsVisible[_button_take_photo] = false;
                return;
            }

            // A null file, such as when capture is cancelled, is skipped; only a real file is
            // handed to the photo control.
            CameraHelper.TakePhoto(_window_context, async photo_file => {
                if (photo_file != null) {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            }, default);
        }

        void _pickPhoto() {
            CameraHelper.PickPhoto(_window_context, async photo_file => {
                if (photo_file != null) {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            });
        }

        void _pickSignature(object sender, EventArgs e) {
            SignaturePad.PickSignatureThreaded(_window_context, async a => {
                // A null path from the signature pad is ignored; a real path is wrapped as a
                // PhotoFile and saved like a photo.
                if (a.FullPath != null) {
                    await _savePhotoAsync(new PhotoFile() { FullPath = a.FullPath });
                }
            });
        }

        async Task _savePhotoAsync(PhotoFile photo_file) {
            // The first callback names every new asset "fms". The third raises ValueChanged, so
            // validation re-runs once the photo is in the control.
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
        /// Runs through ApplyAsync in SaveAsync, filling survey and shop data into an asset row
        /// before the rows are saved.
        /// </summary>
        async Task _beforeSaveForShopAssetAsync(ShopAssetModel shop_asset, ActionDataJson actionData) {
            // Only on a real save is the survey action stored locally if needed, so that its id
            // exists before it is linked to the asset.
            if (actionData.is_saving) {
                if (_fms_survey_action.IsSavedLocally == false) {
                    await _fms_survey_action.SaveAsync();
                }
                shop_asset.fms_survey_action_id = _fms_survey_action.id;
            }

            // Falls back to division 0 when the action has no survey.
            shop_asset.division_id = _fms_survey_action.GetFmsSurvey()?.division_id ?? 0;
            shop_asset.shop_id = _fms_survey_action.shop_id;
            shop_asset.param1 = _param_1;

            // Rows are typed by file path: for example, a path like ".../signature_3.png" becomes
            // SIGNATURE, while other rows keep their type.
            if (shop_asset.local_file_path?.Contains("signature") == true) {
                shop_asset.shop_asset_type = "SIGNATURE";
            }

            // Applied last, so a reference key that matches a property set above overwrites it.
            foreach (var (key, value) in _reference_data) {
                shop_asset.SetPropertyValue(key, value);
            }
        }

        public override async Task LoadAsync(ActionDataJson actionData) {
            _param_1 = _data.Id;

            // Restoring needs both the Id key and the "_serialized" key; otherwise the photo
            // control stays as built in Initialize.
            if (actionData.mValues.ContainsKey(_data.Id)) {
                if (actionData.mValues.TryGetValue(_data.Id + "_serialized", out var serialized_string) == true) {
                    await _wrapper.Get<SerializedStateService>().IndependentDeserializationAsync(_photo_control, serialized_string);
                }
            }
        }

        public override async Task SaveAsync(ActionDataJson actionData) {
            // Rows get their links before SaveAsync persists them; reversing these two calls would
            // save assets without survey fields.
            await _photo_control.ApplyAsync<ShopAssetModel>(o => _beforeSaveForShopAssetAsync(o, actionData));
            await _photo_control.SaveAsync();

            // For example, two kept photos give "a.jpg,b.jpg" and no kept photos gives an empty
            // string.
            actionData.mValues[_data.Id] = _photo_control.GetPhotos().Where(p => p.IsDeleted == false).Select(entry => entry.Row.local_file_path).Join(",");

            // Read back by LoadAsync on the next load to rebuild the photo list.
            actionData.mValues[_data.Id + "_serialized"] = _wrapper.Get<SerializedStateService>().IndependentSerialization(_photo_control);
        }

        public override bool PerformValidation() {
            bool valid = _photo_control.GetPhotos().Count(p => p.IsDeleted == false) != 0;

            // The scope name ties this validity flag to this method, keeping it apart from other
            // flags on the same box.
            _validatable_box.SetIsValidScoped($"{nameof(FmsPhotoControl)}.{nameof(PerformValidation)}", valid);
            return valid;
        }

        /// <summary>
        /// Uses the same non-deleted filter as the stored path list and as validation.
        /// </summary>
        public override string[] Values => _photo_control.GetPhotos().Where(p => p.IsDeleted == false).Select(entry => entry.Row.local_file_path).ToArray();

        /// <summary>
        /// Adds the photo control to the serializable children of this field.
        /// </summary>
        protected override IEnumerable<object> _getSerializableChildren() {
            yield return _photo_control;
        }
    }
}
