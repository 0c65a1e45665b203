/*
 * Collects the parts of a list item layout for a row value of type TValue. Icons, images and
 * buttons go into their own lists, and texts go into Views with their grid cell. Every text and
 * every button also queues a binding action that takes the Item and the row value. Each Add method
 * builds the control, applies defaults, runs the caller's init callback so it can override them,
 * and then records the control. The builder only gathers state in its public lists and lays
 * nothing out itself; SetColumnWidth just appends width requests to ColumnLengths.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class ItemLayoutBuilder<TValue> where TValue : class
    {
        #region Private Fields

        /// <summary>
        /// Passed to every control the builder creates and to each OnlyVisibleIfNotEmptyBehavior it
        /// attaches.
        /// </summary>
        private readonly IWindowContext _window_context;

        #endregion //Private Fields

        #region Public Fields

        /// <summary>
        /// Icons, images and buttons carry no grid cell; their position in these lists sets their
        /// StyleId suffix.
        /// </summary>
        public readonly List<ItemIcon> Icons = new List<ItemIcon>();
        public readonly List<ItemImage> Images = new List<ItemImage>();
        public readonly List<ItemButton> Buttons = new List<ItemButton>();
        /// <summary>
        /// Each text is stored with its grid cell as _addText enqueues it: (y, x, y_span, x_span),
        /// the row first.
        /// </summary>
        public readonly List<(int y, int x, int y_span, int x_span, View view)> Views
            = new List<(int, int, int, int, View)>();
        /// <summary>
        /// One entry per text and per button, in the order they were added; icons and images add
        /// none.
        /// </summary>
        public readonly List<Action<Item, TValue>> BindingActions = new List<Action<Item, TValue>>();

        /// <summary>
        /// Column index and width pairs in call order; a repeated column index adds another entry
        /// rather than replacing the first one.
        /// </summary>
        public readonly List<(int, GridLength?)> ColumnLengths = new List<(int, GridLength?)>();

        #endregion //Public Fields

        #region Public Init

        public ItemLayoutBuilder(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        #endregion //Public Init

        #region Public Properties

        /// <summary>
        /// Counts only controls, so column widths or binding actions on their own leave this false.
        /// </summary>
        public bool HasViews => Views.Count > 0 || Icons.Count > 0 || Images.Count > 0 || Buttons.Count > 0;

        #endregion //Public Properties

        #region Public Methods

        public void SetColumnWidth(int x, GridLength length)
        {
            ColumnLengths.Add((x, length));
        }

        public ItemIcon AddIcon(Action<ItemIcon> init_func = null) => _addIcon(init_func);
        public ItemImage AddImage(Action<ItemImage> init_func = null) => _addImage(init_func);
        /// <summary>
        /// The enum value is turned into its name, so both overloads take the same string-typed
        /// path.
        /// </summary>
        public ItemButton AddButton(ItemButtonType type, Action<ItemButton> init_func = null)
            => _addButton(type.ToString(), init_func);
        public ItemButton AddButton(string type, Action<ItemButton> init_func = null)
            => _addButton(type, init_func);


        /// <summary>
        /// Full form with explicit spans; among the plain text overloads, only this one can
        /// right-align the text.
        /// </summary>
        public ItemText AddText(
            int y, int x, int y_span, int x_span,
            Action<Item, ItemText, TValue> assign_func = null,
            Action<ItemText> init_func = null,
            LineBreakMode? line_break_mode = null,
            bool only_if_not_empty = false,
            int? fixed_height = null,
            bool align_right = false) => _addText(
                y, x, y_span, x_span,
                assign_func, init_func, line_break_mode, only_if_not_empty, fixed_height, align_right);

        /// <summary>
        /// Single-cell shorthand: both spans are fixed at 1 and the text is never right-aligned.
        /// </summary>
        public ItemText AddText(
            int y, int x,
            Action<Item, ItemText, TValue> assign_func = null,
            Action<ItemText> init_func = null,
            LineBreakMode? line_break_mode = null,
            bool only_if_not_empty = false,
            int? fixed_height = null) => _addText(
                y, x, 1, 1,
                assign_func, init_func, line_break_mode, only_if_not_empty, fixed_height);

        /// <summary>
        /// Places the header at (y, x) and the value text at (y, x + 1), and returns the value
        /// text; hide_if_empty applies to the value text only.
        /// </summary>
        public ItemText AddTextWithHeader(
            int y, int x,
            string header_text,
            Action<Item, ItemText, TValue> assign_func = null,
            Action<ItemText> init_func = null,
            LineBreakMode? line_break_mode = null,
            bool hide_if_empty = true,
            int? fixed_height = null,
            bool header_bold = false,
            bool align_right = false) => _addTextWithHeader(
                y, x, header_text,
                assign_func, init_func, line_break_mode, hide_if_empty, fixed_height, header_bold, align_right);

        /// <summary>
        /// Puts the header in column 0 and the value in column 1 of row y.
        /// </summary>
        public ItemText AddTextWithHeader(
            int y,
            string header_text,
            Action<Item, ItemText, TValue> assign_func = null,
            Action<ItemText> init_func = null,
            LineBreakMode? line_break_mode = null,
            bool hide_if_empty = true,
            int? fixed_height = null,
            bool header_bold = false,
            bool align_right = false) => _addTextWithHeader(
                y, 0, header_text,
                assign_func, init_func, line_break_mode, hide_if_empty, fixed_height, header_bold, align_right);

        #endregion //Public Methods

        #region Private Methods

        public ItemIcon _addIcon(Action<ItemIcon> init_func)
        {
            // StyleId is numbered by how many icons already exist: the first is icon, the second
            // icon1, the third icon2.
            ItemIcon o = new ItemIcon(_window_context)
            {
                StyleId = Icons.Count <= 0 ? "icon" : $"icon{Icons.Count}"
            };
            init_func?.Invoke(o);
            Icons.Add(o);
            return o;
        }
        public ItemImage _addImage(Action<ItemImage> init_func)
        {
            // Same numbering as icons: image, image1, image2 and so on.
            ItemImage o = new ItemImage(_window_context)
            {
                StyleId = Images.Count <= 0 ? "image" : $"image{Images.Count}"
            };
            init_func?.Invoke(o);
            Images.Add(o);
            return o;
        }
        public ItemButton _addButton(string type, Action<ItemButton> init_func = null)
        {
            // Same numbering again: button, button1, button2 and so on.
            ItemButton o = new ItemButton(_window_context, type)
            {
                StyleId = Buttons.Count <= 0 ? "button" : $"button{Buttons.Count}"
            };
            init_func?.Invoke(o);
            Buttons.Add(o);

            // Visibility is decided per item at bind time: the button shows unless the bound
            // item's DisableCustomIconsFlag param is true.
            BindingActions.Add((item, row) =>
            {
                LayoutScope.IsVisible[o] = !item.GetParam<bool>(ItemLayout.DisableCustomIconsFlag);
            });

            return o;
        }

        private ItemText _addText(
            int y, int x, int y_span, int x_span,
            Action<Item, ItemText, TValue> assign_func,
            Action<ItemText> init_func,
            LineBreakMode? line_break_mode,
            bool? only_if_not_empty,
            int? fixed_height,
            bool align_right = false)
        {
            // A missing height becomes 20, so texts get a fixed height by default; passing 0 or a
            // negative value leaves HeightRequest unset, because the check below applies only
            // positive heights.
            if (!fixed_height.HasValue)
                fixed_height = 20;

            ItemText o = new ItemText(_window_context)
            {
                LineBreakMode = line_break_mode ?? LineBreakMode.WordWrap
            };
            if (align_right)
                o.HorizontalTextAlignment = TextAlignment.End;

            if (fixed_height is int height && height > 0)
                o.HeightRequest = height;

            // Runs after the defaults above, so init_func can override the line break mode,
            // alignment and height.
            init_func?.Invoke(o);
            Views.Add((y, x, y_span, x_span, o));
            // Captures o so that each binding writes into this same text; with no assign_func the
            // action is still added and does nothing.
            BindingActions.Add((item, row) => assign_func?.Invoke(item, o, row));

            // Compared with true because the header path passes null here to keep the behavior
            // off.
            if (only_if_not_empty == true)
            {
                o.Behaviors.Add(new OnlyVisibleIfNotEmptyBehavior(_window_context));
            }

            return o;
        }

        private ItemText _addTextWithHeader(
            int y, int x, string header_text,
            Action<Item, ItemText, TValue> assign_func = null,
            Action<ItemText> init_func = null,
            LineBreakMode? line_break_mode = null,
            bool only_if_not_empty = true,
            int? fixed_height = null,
            bool header_bold = false,
            bool align_right = false)
        {
            // The header's text is set once in its init callback rather than per row, and a null
            // header_text becomes an empty string before Translate and UppercaseFirst. The header
            // shares the line break mode and height with the value text.
            ItemText header = _addText(y, x, 1, 1, Events.Empty, o =>
            {
                o.Text = (header_text ?? string.Empty).Translate().UppercaseFirst();
                if (header_bold)
                    o.FontAttributes = FontAttributes.Bold;
            }, line_break_mode, null, fixed_height);
            // The value text sits one column to the right and gets the caller's init_func and
            // alignment. Its behavior flag is null here, and the behavior is added below instead.
            ItemText text = _addText(y, x + 1, 1, 1, assign_func, init_func, line_break_mode, null, fixed_height, align_right);

            BindingProperties.SetMaster(header, text, MasterSlaveRelationshipType.TopBottomOrChildParent);
            if (only_if_not_empty)
            {
                text.Behaviors.Add(new OnlyVisibleIfNotEmptyBehavior(_window_context));
            }
            return text;
        }
        #endregion //Private Methods
    }
}
