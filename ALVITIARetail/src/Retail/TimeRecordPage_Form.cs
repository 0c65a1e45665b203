using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The edit page of one time record in its plainest form: the start (and stop) time, the
    /// sub-type (param_text_2), a comment and photos. "Stop" ends a running record and saves it.
    /// A page for a record type adds its own rows to <see cref="_layout"/> above the comment.
    /// Without a record the page starts a new one of its type.
    /// </summary>
    public abstract class TimeRecordPage_Form : TimeRecordPage_Abstract
    {
        protected readonly StackLayout _layout;
        private readonly TextControl _text_time;
        private readonly TextEditControl _entry_sub_type;
        private readonly TextEditMultilineControl _editor_comment;
        private readonly PhotoControl _photos;
        private readonly TextButton _button_stop;
        private readonly ValidationSubmitTextButton _button_save;

        protected TimeRecordPage_Form(IWindowContext window_context, EditPageMode mode, TimeRecordType type, TimeRecordModel time_record, string title)
            : base(window_context, time_record != null && time_record.IsSavedLocally ? mode : EditPageMode.Create, title)
        {
            _row = time_record ?? TimeRecordModel.Create(_wrapper, type);

            _text_time = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            _entry_sub_type = new TextEditControl(window_context)
            {
                Placeholder = "#type".Translate(),
                TextChangedCommand = new Command<TextChangedEventArgs>(e => _row.time_record_param_text_2 = e.NewTextValue ?? string.Empty),
            };
            _editor_comment = new TextEditMultilineControl(window_context)
            {
                Placeholder = "#comment".Translate(),
                HeightRequest = 100,
                TextChangedCommand = new Command<TextChangedEventArgs>(e => _row.time_record_comment = e.NewTextValue ?? string.Empty),
            };
            _photos = new PhotoControl(window_context);
            var button_take_picture = new TextButton(window_context) { Text = "#photo".Translate() };
            button_take_picture.Clicked += (s, e) => _takePhoto();
            var button_pick_picture = new TextButton(window_context) { Text = "#gallery".Translate() };
            button_pick_picture.Clicked += (s, e) => _pickPhoto();
            _button_stop = new TextButton(window_context) { Text = "#stop".Translate() };
            _button_stop.Clicked += (s, e) =>
            {
                _row.End();
                TriggerSave();
            };
            _button_save = new ValidationSubmitTextButton(window_context) { Text = "#save".Translate() };

            _layout = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                Children = { _text_time, _entry_sub_type },
            };
            var bottom = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 10),
                Spacing = 10,
                Children = { _editor_comment, _photos, button_take_picture, button_pick_picture, _button_stop, _button_save },
            };
            Content = new ScrollView { Content = new StackLayout { Spacing = 0, Children = { _layout, bottom } } };
        }

        protected override TextButton base_button_save => _button_save;

        protected override PhotoControl _photo_control => _photos;

        public override Task InitializeEditModeAsync()
        {
            var guid = _row.guid;
            _photos.Load<FileModel, FileService>(file => file.file_base == "TIME" && file.file_group == "RECORD" && file.file_param_2 == guid);
            return _showAsync();
        }

        public override Task InitializeCreateModeAsync()
        {
            return _showAsync();
        }

        /// <summary>
        /// Shows the record's own fields of a record type.
        /// </summary>
        protected virtual Task _showTypeAsync() => Task.CompletedTask;

        /// <summary>
        /// Saves what a record type keeps beside the record (e.g. a mileage reading).
        /// </summary>
        protected virtual Task _saveTypeAsync() => Task.CompletedTask;

        public override async Task SaveAsync()
        {
            await _saveTypeAsync();
            await _row.SaveAsync();
            await _photos.SaveAsync();
            await _window_context.GetNavigation().NavigateBackAsync();
        }

        private Task _showAsync()
        {
            _text_time.Text = _row.time_record_time_start.FormatLocal()
                + (_row.IsFinished ? " - " + _row.time_record_time_stop.FormatLocal() : string.Empty);
            _entry_sub_type.Text = _row.time_record_param_text_2;
            _editor_comment.Text = _row.time_record_comment;
            DeclarationScope.IsVisible[_button_stop] = !_row.IsFinished;
            return _showTypeAsync();
        }
    }
}
