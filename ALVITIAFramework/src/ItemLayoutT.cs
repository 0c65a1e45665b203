using System;
using System.Linq;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// List cell of an item whose payload is a TValue. A subclass declares its icons, images,
    /// texts and buttons with _builder in InitializeCell (run once, at the first binding) and
    /// adjusts them per row in SetupCell. Icons and images stand in the first column, the texts
    /// on their grid to the right (rows and columns as given to the builder), the buttons at the
    /// right edge.
    /// </summary>
    public abstract class ItemLayout<TValue> : Grid where TValue : class
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        protected readonly ItemLayoutBuilder<TValue> _builder;
        private bool _is_built;

        /// <summary>
        /// True for cells that show a row's content (rather than a header or spacer).
        /// </summary>
        public bool IsContent { get; }

        public Wrapper Wrapper => _wrapper;

        protected ItemLayout(IWindowContext window_context, bool is_content)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _builder = new ItemLayoutBuilder<TValue>(window_context);
            IsContent = is_content;
            ColumnSpacing = 5;
            RowSpacing = 2;
        }

        /// <summary>
        /// The tree depth of the entry the cell shows (0 at the top level or when unbound).
        /// </summary>
        public int GetIndent() => (BindingContext as Item)?.GetIndent() ?? 0;

        protected abstract void InitializeCell();

        protected virtual void SetupCell(TValue row)
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is Item item) || !(item.Payload is TValue row))
            {
                return;
            }
            if (!_is_built)
            {
                InitializeCell();
                _build();
                _is_built = true;
            }
            foreach (var action in _builder.BindingActions)
            {
                action(item, row);
            }
            SetupCell(row);
        }

        private void _build()
        {
            // A text's cell is (row, column, row span, column span), in the order the builder
            // stores it.
            var texts = _builder.Views.Select(v => (row: v.Item1, column: v.Item2, row_span: v.Item3, column_span: v.Item4, view: v.Item5)).ToArray();
            var row_count = Math.Max(1, texts.Length == 0 ? 1 : texts.Max(t => t.row + t.row_span));
            var text_columns = texts.Length == 0 ? 0 : texts.Max(t => t.column + t.column_span);
            var first_text_column = (_builder.Icons.Count + _builder.Images.Count) > 0 ? 1 : 0;

            for (var r = 0; r < row_count; r++)
            {
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            if (first_text_column == 1)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var left = new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Start };
                foreach (var view in _builder.Icons.Cast<View>().Concat(_builder.Images))
                {
                    left.Children.Add(view);
                }
                Children.Add(left, 0, 1, 0, row_count);
            }
            for (var c = 0; c < text_columns; c++)
            {
                var length = _builder.ColumnLengths.LastOrDefault(l => l.Item1 == c).Item2;
                ColumnDefinitions.Add(new ColumnDefinition { Width = length ?? GridLength.Star });
            }
            foreach (var t in texts)
            {
                Children.Add(t.view, first_text_column + t.column, first_text_column + t.column + t.column_span, t.row, t.row + t.row_span);
            }
            if (_builder.Buttons.Count > 0)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var right = new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Start };
                foreach (var button in _builder.Buttons)
                {
                    right.Children.Add(button);
                }
                Children.Add(right, first_text_column + text_columns, first_text_column + text_columns + 1, 0, row_count);
            }
        }
    }
}
