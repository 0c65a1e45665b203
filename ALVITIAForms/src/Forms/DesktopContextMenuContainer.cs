/*
 * Hosts one main content view and draws popups such as context menus, tooltips and other hovering
 * controls on top of it. A popup finds the nearest enclosing container by walking up its parent
 * chain. The factory methods then install open and close commands on the popup's
 * IDesktopContextMenuController: opening adds the popup to Children and closing removes it. Every
 * child other than the content carries an attached location, in window coordinates, and a gravity.
 * LayoutChildren converts that location to local coordinates by subtracting the container's summed
 * offsets, then shifts the popup by its gravity.
 */
using System.Collections.Generic;
using ALVITIA.Logging;
using ALVITIA.Skia;

using SkiaSharp;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public static class DesktopContextMenuProperties
    {
        /// <summary>
        /// Attached property for the anchor point of a popup, in window coordinates, meaning the
        /// summed X and Y of the element chain. Defaults to Point.Zero.
        /// </summary>
        public static readonly BindableProperty DesktopContextMenuLocationProperty = BindableProperty.Create("DesktopContextMenuLocation", typeof(Point), typeof(DesktopContextMenuProperties), Point.Zero);

        public static Point GetDesktopContextMenuLocation(BindableObject bindable)
        {
            return (Point) bindable.GetValue(DesktopContextMenuLocationProperty);
        }

        public static void SetDesktopContextMenuLocation(BindableObject bindable, Point value)
        {
            bindable.SetValue(DesktopContextMenuLocationProperty, value);
        }

        /// <summary>
        /// Attached property for which corner or edge of the popup sits on the anchor point. The
        /// default TOP_LEFT puts the popup's top-left corner on it.
        /// </summary>
        public static readonly BindableProperty DesktopContextMenuGravityProperty =
            BindableProperty.Create(
                "DesktopContextMenuGravity",
                typeof(DesktopContextMenuGravity),
                typeof(DesktopContextMenuProperties),
                DesktopContextMenuGravity.TOP_LEFT);

        public static DesktopContextMenuGravity GetDesktopContextMenuGravity(BindableObject bindable)
        {
            return (DesktopContextMenuGravity) bindable.GetValue(DesktopContextMenuGravityProperty);
        }

        public static void SetDesktopContextMenuGravity(BindableObject bindable, DesktopContextMenuGravity value)
        {
            bindable.SetValue(DesktopContextMenuGravityProperty, value);
        }
    }

    public sealed class DesktopContextMenuContainer : Layout<View>
    {
        /// <summary>
        /// The view that always fills the container. Every other child is treated as a positioned
        /// overlay.
        /// </summary>
        readonly View           _content;

        public DesktopContextMenuContainer(View content)
        {
            _content = content;
            Children.Add(content);
        }

        /// <summary>
        /// Starts at the view's parent, not the view itself, and returns the nearest enclosing
        /// container, or null if no ancestor is one.
        /// </summary>
        static DesktopContextMenuContainer _findContainer(VisualElement view)
        {
            var parent = view.Parent;

            DesktopContextMenuContainer result = null;
            
            while (parent != null)
            {
                if (parent is DesktopContextMenuContainer container)
                {
                    result = container;
                    break;
                }

                parent = parent.Parent;
            }

            return result;
        }

        /// <summary>
        /// Adds up X and Y of this element and every VisualElement ancestor up to the root.
        /// Ancestors that are not VisualElements add nothing.
        /// </summary>
        Point _getPositionInWindow()
        {
            double x = 0.0, y = 0.0;
            Element element = this;

            while (element != null)
            {
                if (element is VisualElement v)
                {
                    x += v.X;
                    y += v.Y;
                }

                element = element.Parent;
            }

            return new Point(x, y);
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _content.Layout(new Rectangle(x, y, width, height));

            var pos = _getPositionInWindow();
            
            foreach (var child in Children)
            {
                if (child == _content)
                    continue;
                
                // Each overlay gets its own requested size, measured against the container's size,
                // not a stretched size.
                var request = child.Measure(width, height);

                var w = request.Request.Width;
                var h = request.Request.Height;
                
                var p = DesktopContextMenuProperties.GetDesktopContextMenuLocation(child);
                var gravity = DesktopContextMenuProperties.GetDesktopContextMenuGravity(child);

                // Moves the anchor from window to local coordinates. For example, location (300,
                // 200) with the container at (100, 50) gives (200, 150).
                var x2 = p.X - pos.X;
                var y2 = p.Y - pos.Y;

                // Shifts the origin so the chosen corner lands on the anchor. With BOTTOM_CENTER
                // and a 80×20 popup at (200, 150), the origin becomes (160, 130): the popup is
                // centred on the point with its bottom edge on it. Any gravity not matched here
                // keeps the anchor as the top-left corner.
                switch (gravity)
                {
                    case DesktopContextMenuGravity.TOP_RIGHT:
                        x2 -= w;
                        break;
                    case DesktopContextMenuGravity.BOTTOM_LEFT:
                        y2 -= h;
                        break;
                    case DesktopContextMenuGravity.BOTTOM_RIGHT:
                        x2 -= w;
                        y2 -= h;
                        break;
                    case DesktopContextMenuGravity.TOP_LEFT:
                        break;
                    case DesktopContextMenuGravity.BOTTOM_CENTER:
                        x2 -= (w / 2.0);
                        y2 -= h;
                        break;
                }

                child.Layout(new Rectangle(x2, y2, w, h));

                Log.Debug($"layout {child} to {(x2, y2, w, h)}");
            }
        }

        /// <summary>
        /// Returns false and a null result when no container encloses the element. Otherwise it
        /// returns an empty menu box that is not yet in the tree; the caller fills it and calls
        /// Open, which places it top-left at p.
        /// </summary>
        public static bool CreateContextMenu(VisualElement element, DrawPoint p, out DesktopMenuBoxLayout result)
        {
            var container = _findContainer(element);
            
            if (container == null)
            {
                Log.Warning($"could not find a context menu container.");
                result = null;
                return false;
            }

            var menu_box = new DesktopMenuBoxLayout();
            // The box implements the controller interface explicitly, so the commands can only be
            // reached through this cast.
            var menu_box_controller = menu_box as IDesktopContextMenuController;

            menu_box_controller.CustomViewOpenCommand = new Command(() =>
            {
                DesktopContextMenuProperties.SetDesktopContextMenuGravity(menu_box, DesktopContextMenuGravity.TOP_LEFT);
                DesktopContextMenuProperties.SetDesktopContextMenuLocation(menu_box, p.ToFormsPoint());
                container.Children.Add(menu_box);
                // Clearing the command turns later Open calls into no-ops, because Open invokes it
                // null-conditionally. The menu can therefore be added only once.
                menu_box_controller.CustomViewOpenCommand = null;
                // Asks the focus delegate, if one was supplied, to focus the menu.
                menu_box.SendFocusedFromRenderer();
            });
            
            menu_box_controller.CustomViewCloseCommand = new Command(() =>
            {
                container.Children.Remove(menu_box);
                // After Close the command is gone, so a second Close does nothing.
                menu_box_controller.CustomViewCloseCommand = null;
            });

            result = menu_box;

            return true;
        }

        /// <summary>
        /// The tooltip appears centred horizontally over p, with its bottom edge at p.
        /// </summary>
        public static bool CreateTooltip(VisualElement element, DrawPoint p, TooltipControl tooltip_view)
        {
            return CreateHoveringControl(
                element: element,
                p: p,
                hovering_control: tooltip_view,
                gravity: DesktopContextMenuGravity.BOTTOM_CENTER);
        }

        /// <summary>
        /// Unlike a context menu, the commands stay installed. The is_open flag, captured by both
        /// closures, makes repeated opens or closes do nothing, so the control can be shown and
        /// hidden any number of times. The location and gravity are set again on each open.
        /// </summary>
        public static bool CreateHoveringControl(VisualElement element, DrawPoint p,
            HoveringBaseControl hovering_control, DesktopContextMenuGravity gravity)
        {
            var container = _findContainer(element);
            
            if (container == null)
            {
                Log.Warning($"could not find a context menu container.");
                return false;
            }

            var hovering_control_controller = hovering_control as IDesktopContextMenuController;
            var is_open = false;
            
            hovering_control_controller.CustomViewOpenCommand = new Command(() =>
            {
                if (is_open)
                    return;
                
                is_open = true;

                DesktopContextMenuProperties.SetDesktopContextMenuGravity(hovering_control, gravity);
                DesktopContextMenuProperties.SetDesktopContextMenuLocation(hovering_control, p.ToFormsPoint());
                container.Children.Add(hovering_control);
            });
            
            hovering_control_controller.CustomViewCloseCommand = new Command(() =>
            {
                if (!is_open)
                    return;
                
                is_open = false;
                container.Children.Remove(hovering_control);
            });

            return true;
        }
    }
}
