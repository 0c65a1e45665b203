/*
 * Header views for lists, built on a layout whose single content view comes from the subclass's
 * _createContent. HeaderLayout colors itself by header type and forwards each new binding context
 * first to the content, then to _handleBindingContextChanged. SimpleHeaderLayout supplies a title
 * label with a minimum height. GroupedHeaderLayout<T> adds expand and collapse icons plus a tap
 * command, and sends taps and expanded-state queries to the nearest IGroupedHeaderTapHandler found
 * within ten parents.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using System;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public abstract class HeaderLayout : Layout<View>
    {
        protected readonly IWindowContext _window_context;
        protected readonly View _content;

        public Wrapper Wrapper
        {
            get => _window_context.Wrapper;
        }

        protected abstract View _createContent();
        protected abstract void _handleBindingContextChanged(object binding_context);

        protected HeaderLayout(IWindowContext window_context)
        {
            _window_context = window_context;
            // _createContent runs inside the base constructor, before any derived constructor
            // body, so overrides must not depend on fields a subclass sets later;
            // SimpleHeaderLayout assigns its _title here.
            _content = _createContent();
            this.Children.Add(_content);
            this.Padding = (Thickness)5;
            this.Margin = new Thickness(0, AppStyle.CellHalfSpacing, 0, AppStyle.CellHalfSpacing);
            // Set only after _content exists, because the setter calls the virtual _applyColors,
            // which colors the content and, in SimpleHeaderLayout, the title.
            this.Type = HeaderCellType.FIRST_LEVEL;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var padding = this.Padding;
            // The content alone fills the given rectangle, and the header's measure is the
            // content's measure.
            _content.Layout(new Rectangle(x, y, width, height));
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return _content.Measure(widthConstraint, heightConstraint);
        }

        /// <summary>
        /// Write-only property that maps the header type to a background and text color pair and
        /// applies them immediately. FIRST_LEVEL and any unlisted value use the AppStyle list
        /// header background with white text.
        /// </summary>
        public HeaderCellType Type
        {
            set
            {
                Color background;
                Color foreground;
                switch (value)
                {
                    case HeaderCellType.DK:
                        background = Color.FromHex("66ff66");
                        foreground = Color.Black;
                        break;

                    case HeaderCellType.ADMIN:
                        background = Color.FromHex("ff8c66");
                        foreground = Color.White;
                        break;

                    case HeaderCellType.TEST:
                        background = Color.FromHex("ff6666");
                        foreground = Color.White;
                        break;

                    case HeaderCellType.SECOND_LEVEL:
                        background = Color.FromHex("c8c8c8");
                        foreground = Color.Black;
                        break;

                    case HeaderCellType.FIRST_LEVEL:
                    default:
                        background = AppStyle.ListHeaderBackgroundColor;
                        foreground = Color.White;
                        break;
                }
                _applyColors(background, foreground);
            }
        }

        protected virtual void _applyColors(Color background, Color foreground)
        {
            this.BackgroundColor = background;
            if (_content != null)
                _content.BackgroundColor = background;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // data binding

            try
            {
                // The content is bound before the subclass hook runs, so the hook sees bound
                // content. Any exception from either step is logged and shown in a message box
                // instead of propagating out of the binding-context change.
                var binding_context = this.BindingContext;
                _content.BindingContext = binding_context;
                _handleBindingContextChanged(binding_context);
            }
            catch (Exception e)
            {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }
    }

    public abstract class SimpleHeaderLayout : HeaderLayout
    {
        protected TextControl _title;

        protected SimpleHeaderLayout(IWindowContext window_context)
            : base(window_context)
        {
        }

        protected override View _createContent()
        {
            // title

            _title = new TextControl(_window_context)
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
            };

            // stack

            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 3),
                Orientation = StackOrientation.Vertical,
                Children = {
                    _title
                },
                Spacing = 1,
            };
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var result = base.OnMeasure(widthConstraint, heightConstraint);
            // Raises small positive heights to 24 while keeping the width; for example, a measured
            // 18 becomes 24, but 0 stays 0.
            if (result.Request.Height > 0 && result.Request.Height < 24)
            {
                result = new SizeRequest(new Size(result.Request.Width, 24));
            }
            return result;
        }

        protected override void _applyColors(Color background, Color foreground)
        {
            base._applyColors(background, foreground);
            // The title color follows the type's foreground; _title already exists because
            // _createContent runs before Type is first set.
            _title.TextColorNormal = foreground;
        }
    }

    public abstract class GroupedHeaderLayout<T> : HeaderLayout
    {
        protected readonly Command TapCommand;
        readonly IconButton _expandIconMore;
        readonly IconButton _expandIconLess;

        protected GroupedHeaderLayout(IWindowContext window_context)
            : base(window_context)
        {
            this.TapCommand = new Command(OnTap);
            // The tap recognizer sits on the content; both icons are input-transparent and let
            // taps pass through, though they also carry the same command.
            _content.GestureRecognizers.Add(new TapGestureRecognizer { Command = TapCommand });

            _expandIconMore = new IconButton(window_context, true)
            {
                InputTransparent = true,
                SizeRequest = 20,
                BackgroundColorNormal = Color.Transparent,
                FontIcon = AssetsSyvonex.FONT_ICON_EXPAND_MORE_BLACK,
                ClickedCommand = TapCommand,
            };
            this.Children.Add(_expandIconMore);

            _expandIconLess = new IconButton(window_context, true)
            {
                InputTransparent = true,
                SizeRequest = 20,
                BackgroundColorNormal = Color.Transparent,
                FontIcon = AssetsSyvonex.FONT_ICON_EXPAND_LESS_BLACK,
                ClickedCommand = TapCommand,
            };
            this.Children.Add(_expandIconLess);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var padding = this.Padding;
            // The content leaves one icon width free on the right, and both icons share that
            // column because the visibility rules never show both. For width 300 and SizeRequest
            // 20, the content is 280 wide and the icons start at x+280.
            _content.Layout(new Rectangle(x, y, width - _expandIconLess.SizeRequest, height));
            _expandIconMore.Layout(new Rectangle(x + width - _expandIconMore.SizeRequest, y, _expandIconMore.SizeRequest, height));
            _expandIconLess.Layout(new Rectangle(x + width - _expandIconLess.SizeRequest, y, _expandIconLess.SizeRequest, height));
        }

        protected override void OnBindingContextChanged()
        {
            // Visibility is updated before the base call rebinds the content. The less icon shows
            // only when expand logic is enabled, the item can expand and it is expanded; the more
            // icon shows under the same conditions when it is not expanded; otherwise both are
            // hidden.
            if (this.BindingContext is IHeaderItem header_item)
            {
                var is_expanded = this.IsHeaderExpanded();
                Log.Debug($"is_expanded: {is_expanded}");
                ValidationScope.IsVisible[_expandIconLess] = header_item.IsExpandLogicEnabled & is_expanded && header_item.CanExpand;
                ValidationScope.IsVisible[_expandIconMore] = header_item.IsExpandLogicEnabled && !is_expanded && header_item.CanExpand;
            }

            base.OnBindingContextChanged();
        }

        void OnTap()
        {
            // Does nothing when the item disables expand logic or cannot expand. Otherwise the
            // first IGroupedHeaderTapHandler among up to ten ancestors receives the item; with no
            // handler or a null payload, the tap is dropped.
            T header_data = default;
            var header_item = this.BindingContext as HeaderItem<T>;
            if (header_item != null)
            {
                header_data = header_item.Payload;
                if (!header_item.IsExpandLogicEnabled || !header_item.CanExpand)
                    return;
            }
            if (header_data != null)
            {
                var element = this.Parent;
                for (var n = 0; n < 10 && element != null; n++)
                {
                    Log.Debug("parent " + n + ": " + (element)?.GetType()?.Name);
                    if (element is IGroupedHeaderTapHandler handler)
                    {
                        handler.OnHeaderTapped(header_item);
                        break;
                    }
                    element = element?.Parent;
                }
            }
            else
            {
                Log.Debug("d");
            }
        }

        protected bool IsHeaderExpanded()
        {
            // Asks the same ancestor handler for the state, returning false when the payload is
            // null or no handler lies within ten parents.
            T header_data = default;
            var header_item = this.BindingContext as HeaderItem<T>;
            if (header_item != null)
                header_data = header_item.Payload;
            if (header_data != null)
            {
                var element = this.Parent;
                for (var n = 0; n < 10 && element != null; n++)
                {
                    if (element is IGroupedHeaderTapHandler handler)
                    {
                        return handler.IsHeaderExpanded(header_item);
                    }
                    element = element?.Parent;
                }
            }
            else
            {
                Log.Debug("d");
            }
            return false;
        }
    }
}
