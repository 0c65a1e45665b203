/*
 * Serves as the base for edit pages of a time record that can attach photos, either taken with the
 * camera or picked from storage. Both paths end in _savePhotoAsync. It saves the record first and
 * then passes the photo to the photo control supplied by the subclass, tagging the file with data
 * that links it back to the record. A page cannot be saved unless the record has a start time.
 */
using System.Threading.Tasks;

using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("time-appuser")]
    public abstract class TimeRecordPage_Abstract : EditPage<TimeRecordModel>, IPermissionsDisable
    {
        #region methods

        protected TimeRecordPage_Abstract(IWindowContext window_context, EditPageMode mode, string title) : base(window_context, mode, title) { }

        #endregion methods

        #region properties

        protected abstract PhotoControl _photo_control { get; }

        #endregion properties

        #region methods: Image Camera

        protected void _takePhoto()
        {
            // Without a camera, the user only sees a message and no callback is registered.
            if (!CameraHelper.IsCameraAvailable(_wrapper))
            {
                Log.Error("no camera found");
                Dialogs.OpenMessageBox(_window_context, "Die Kamera konnte nicht gefunden werden!");
                return;
            }

            CameraHelper.TakePhoto(_window_context, async (photo_file) =>
            {
                // Only a non-null result is stored. It is cast to PhotoFile before saving.
                if (photo_file != null)
                {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            });
        }

        protected void _pickPhoto()
        {
            CameraHelper.PickPhoto(_window_context, async (photo_file) =>
            {
                if (photo_file != null)
                {
                    await _savePhotoAsync((PhotoFile)photo_file);
                }
            });
        }

        private async Task _savePhotoAsync(PhotoFile photo_file)
        {
            // Saving first ensures the row's server_id and id used below belong to the stored
            // record.
            await _row.SaveAsync();
            // If a subclass returns no control, the row is still saved but the photo is discarded.
            if (_photo_control != null)
            {
                await _photo_control.HandlePhotoAsync<FileModel>(_row.server_id, photo_file, (file) => {
                    // These fields tie the stored file to this record's type, guid and local id.
                    file.file_base = "TIME";
                    file.file_group = "RECORD";
                    file.file_param_1 = _row.time_record_type;
                    file.file_param_2 = _row.guid;
                    file.file_param_3 = (long)_row.id;
                });
            }
        }

        #endregion methods: Image Camera

        #region overrides

        /// <summary>
        /// Validation fails, and saving is blocked, while the start time is null.
        /// </summary>
        protected override async Task<bool> _validatePageBeforeAsync() { return _row.time_record_time_start.IsNotNull(); }

        #endregion
    }
}
