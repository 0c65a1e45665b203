/*
 * Overlays floating action buttons on a content view. Content views sit at the front of Children,
 * inserted at index 0, and the buttons follow them. RemoveContent, ReplaceContent and ClearFabs
 * tell the two apart only by whether a child is a FloatingActionButtonControl. Measuring uses the
 * first content child, while layout stretches content over the whole area and stacks visible
 * buttons at a fixed step from the chosen corner. The size of the first button overrides Size on
 * each layout pass.
 */
using ALVITIA.Forms;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class FloatingActionButtonContainer : FloatingActionButtonContainerBase
    {
        readonly IWindowContext _window_context;

        public FloatingActionButtonSize Size { get; set; } = FloatingActionButtonSize.NORMAL;
        public double MarginY { get; set; } = 2;
        public double MarginX { get; set; } = 2;

        public FloatingActionButtonContainer(IWindowContext window_context)
        {
            _window_context = window_context;
            // Marks the container as headless for Xamarin.Forms layout compression, so it gets no
            // native view of its own.
            CompressedLayout.SetIsHeadless(this, true);
        }

        /// <summary>
        /// Content. Setting the content moves existing items up.
        /// </summary>
        public View Content
        {
            // Inserting at index 0 keeps the new view ahead of every button. A view set earlier is
            // not removed: it shifts to index 1 and is still laid out full size, so use
            // ReplaceContent to swap content.
            set => this.Children.Insert(0, value);
        }

        public FloatingActionButtonGravity Gravity { get; set; }

        public void AddFab(FloatingActionButtonControl value)
        {
            this.Children.Add(value);
        }

        public void RemoveContent()
        {
            // Iterates a copy so that removing children does not change the collection being
            // enumerated.
            foreach (var child in this.Children.ToArray())
                if (!(child is FloatingActionButtonControl))
                    this.Children.Remove(child);
        }

        public void ReplaceContent(View value)
        {
            foreach (var child in this.Children.ToArray())
                if (!(child is FloatingActionButtonControl))
                    this.Children.Remove(child);
            this.Children.Insert(0, value);
        }

        public void ClearFabs()
        {
            foreach (var child in this.Children.ToArray())
                if (child is FloatingActionButtonControl)
                    this.Children.Remove(child);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // get size

            foreach (var child in this.Children)
            {
                // Only the first button found sets Size; with no buttons, the value set directly
                // or from XAML is kept.
                if (child is FloatingActionButtonControl fab)
                {
                    Size = fab.Size;
                    break;
                }
            }

            // calculate size

            int size, insets, margin_x, margin_y;
            switch (global::Platform.OperatingSystem)
            {
                // iOS
                case OperatingSystem.iOS:
                    size = Size == FloatingActionButtonSize.NORMAL ? 56 : 40;
                    insets = Size == FloatingActionButtonSize.NORMAL ? 70 : 50;
                    margin_x = 10;
                    margin_y = 10;
                    break;

                // Android
                case OperatingSystem.Android:
                    size = Size == FloatingActionButtonSize.NORMAL ? 56 : 40;
                    insets = Size == FloatingActionButtonSize.NORMAL ? 70 : 50;
                    margin_x = 20;
                    margin_y = 20;
                    break;

                default:
                    size = Size == FloatingActionButtonSize.NORMAL ? 56 : 40;
                    insets = Size == FloatingActionButtonSize.NORMAL ? 70 : 50;
                    margin_x = 0;
                    margin_y = 0;
                    break;
            }

            // layout children

            var visible_child_count = 0;
            foreach (var child in this.Children)
            {
                // Hidden children, whether content or buttons, are not laid out, and a hidden
                // button takes no slot in the stack.
                if (child.IsVisible)
                {
                    if (child is FloatingActionButtonControl)
                    {
                        // Example on Android with BOTTOM_RIGHT, a 400x800 area, MarginX and
                        // MarginY of 2 and NORMAL size: x = 400-2-20-56 = 322, the first button's
                        // y = 800-2-20-56 = 722 and the second's y = 722-70 = 652. Any other
                        // gravity gives Rectangle.Zero.
                        var bounds = Gravity == FloatingActionButtonGravity.BOTTOM_RIGHT ? new Rectangle(width - MarginX - margin_x - size, height - MarginY - margin_y - (insets * visible_child_count) - size, size, size) :
                                Gravity == FloatingActionButtonGravity.TOP_RIGHT ? new Rectangle(width - MarginX - margin_x - size, MarginY + margin_y + (insets * visible_child_count), size, size) :
                                Rectangle.Zero;
                        child.Layout(bounds);
                        visible_child_count++;
                    }
                    else
                    {
                        child.Layout(new Rectangle(x, y, width, height));
                    }
                }
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The first child is the content and will specify the actual size.
            var child = this.Children.FirstOrDefault(c => !(c is FloatingActionButtonControl));

            if (child != null)
            {
                // The content's size request becomes the container's, so the buttons add nothing
                // to it.
                return child.Measure(widthConstraint, heightConstraint);
            }
            else
            {
                return base.OnMeasure(widthConstraint, heightConstraint);
            }
        }

        // XAML

        public void SetGravityFromXaml(FloatingActionButtonGravity value)
        {
            Gravity = value;
        }

        public void SetSizeFromXaml(FloatingActionButtonSize value)
        {
            Size = value;
        }

        public void SetMarginXFromXaml(double value)
        {
            MarginX = value;
        }

        public void SetMarginYFromXaml(double value)
        {
            MarginY = value;
        }
    }
}
