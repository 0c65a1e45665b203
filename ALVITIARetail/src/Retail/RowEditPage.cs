using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// An edit page built in code for one row: a label and a text field per column the page adds
    /// with <see cref="AddField"/>, and a save button that saves the row and goes back. Read-only,
    /// it shows the values as text and has no save button.
    /// </summary>
    public abstract class RowEditPage<T> : EditPage<T> where T : Model
    {
        private readonly TextButton _button_save;
        private readonly StackLayout _fields;
        private readonly List<(string label, Func<T, string> get, Action<T, string> set)> _columns = new List<(string, Func<T, string>, Action<T, string>)>();

        private bool _saved;

        protected readonly bool ReadOnly;

        /// <summary>
        /// Each changed value is saved at once, without the save button.
        /// </summary>
        protected bool SaveDirectly { get; set; }

        /// <summary>
        /// Leaving the page saves a row that was not saved on it (a row just made from a type).
        /// </summary>
        protected bool InsertOnLeave { get; set; }

        protected RowEditPage(IWindowContext window_context, EditPageMode mode, T row, string title, bool read_only = false)
            : base(window_context, mode, title)
        {
            _row = row;
            ReadOnly = read_only;
            Disappearing.Add(100, new Action(() =>
            {
                if (InsertOnLeave && !_saved && !ReadOnly)
                {
                    _saved = true;
                    Tasks.Forget(_row.SaveAsync());
                }
            }));
            _fields = new StackLayout { Padding = new Thickness(10), Spacing = 6 };
            _button_save = new TextButton(window_context)
            {
                Text = "#save".Translate(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = !read_only,
            };
            Content = new ScrollView { Content = new StackLayout { Children = { _fields, _button_save } } };
        }

        protected override TextButton base_button_save => _button_save;

        /// <summary>
        /// Adds a column; without a setter it is shown read-only.
        /// </summary>
        protected void AddField(string label, Func<T, string> get, Action<T, string> set = null)
        {
            _columns.Add((label, get, set));
        }

        public override Task InitializeEditModeAsync()
        {
            _loadFields();
            return Task.CompletedTask;
        }

        public override Task InitializeCreateModeAsync()
        {
            _loadFields();
            return Task.CompletedTask;
        }

        public override async Task SaveAsync()
        {
            _saved = true;
            await _row.SaveAsync();
            await _window_context.GetNavigation().NavigateBackAsync();
        }

        private void _loadFields()
        {
            _fields.Children.Clear();
            foreach (var (label, get, set) in _columns)
            {
                _fields.Children.Add(new TextControl(_window_context) { Text = label, FontAttributes = FontAttributes.Bold });
                var value = get(_row) ?? string.Empty;
                if (ReadOnly || set == null)
                {
                    _fields.Children.Add(new TextControl(_window_context) { Text = value, LineBreakMode = LineBreakMode.WordWrap });
                }
                else
                {
                    _fields.Children.Add(new TextEditControl(_window_context)
                    {
                        Text = value,
                        TextChangedCommand = new Command<TextChangedEventArgs>(e =>
                        {
                            set(_row, e.NewTextValue);
                            if (SaveDirectly)
                            {
                                _saved = true;
                                Tasks.Forget(_row.SaveAsync());
                            }
                        }),
                    });
                }
            }
        }
    }
}
