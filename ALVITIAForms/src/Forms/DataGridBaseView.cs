/*
 * Supplies a fixed, mostly inert implementation of the element-model and tooltip contracts, so
 * that grid parts which are not Xamarin views, such as caption rows and cells, can be handled by
 * the Skia renderer. Its own state is the window context given at construction, the renderer and
 * platform references assigned from outside, and the bounds recorded by Layout. Interface events
 * and setters accept and discard their input, so subscribers are never notified. Subclasses
 * override the color, border and tooltip hooks, and GetTooltipElement builds its control from
 * whatever GetTooltipText returns.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using ALVITIA.Skia;
    using ALVITIA.Forms.Properties;

    public abstract class DataGridBaseView : IElementModel, ITooltipElement
    {
        /// <summary>
        /// Set once by the constructor; GetWindowContext returns it and every tooltip control
        /// created here receives it.
        /// </summary>
        private readonly IWindowContext _window_context;

        public DataGridBaseView(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        public SkiaBaseRenderer SkiaRenderer { get; set; }

        object IElementModel.Element => this;

        public IFormsPlatform Platform { get; set; }

        public string StyleId { get; set; }

        /// <summary>
        /// Discards the value: the view keeps no enabled or native-state flag, so writes through
        /// the element model have no effect.
        /// </summary>
        bool IElementModel.IsPlatformEnabled
        {
            set { }
        }

        bool IElementModel.IsNativeStateConsistent
        {
            set { }
        }

        public Xamarin.Forms.Rectangle Bounds { get; private set; }

        public double TranslationX { get; private set; }

        public double TranslationY { get; private set; }

        public bool IsVisible => true;
        public bool InputTransparent => false;

        /// <summary>
        /// Empty accessors drop the handler, since this view reports no children and raises no
        /// change notifications.
        /// </summary>
        event EventHandler<ElementModelEventArgs> IElementModel.ChildRemoved
        {
            add
            {
            }
            remove
            {
            }
        }

        event EventHandler<ElementModelEventArgs> IElementModel.ChildAdded
        {
            add
            {
            }
            remove
            {
            }
        }

        event EventHandler IElementModel.ChildrenReordered
        {
            add
            {
            }
            remove
            {
            }
        }

        event System.ComponentModel.PropertyChangedEventHandler IElementModel.PropertyChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public bool CanAbsorbClicks()
        {
            return true;
        }

        public virtual Xamarin.Forms.Color GetBackgroundColor(ControlInteractionState state)
        {
            return Xamarin.Forms.Color.Transparent;
        }

        public virtual Xamarin.Forms.Color GetBorderColor(ControlInteractionState state)
        {
            return Xamarin.Forms.Color.Transparent;
        }

        public virtual Xamarin.Forms.Color GetTextColor(ControlInteractionState state)
        {
            return Xamarin.Forms.Color.Black;
        }

        public virtual float GetBorderLength()
        {
            return 0f;
        }

        /// <summary>
        /// Not virtual and fixed at 12, so subclasses cannot change the size reported here.
        /// </summary>
        public double GetFontSize()
        {
            return 12;
        }

        public IEnumerable<IElementModel> GetLogicalChildren()
        {
            return Enumerable.Empty<IElementModel>();
        }

        public bool HasTapGesture()
        {
            return false;
        }

        public bool InvokeTapGesture()
        {
            return false;
        }

        /// <summary>
        /// Only the rectangle is stored; TranslationX and TranslationY stay at zero because no
        /// member of this class assigns them.
        /// </summary>
        public void Layout(Xamarin.Forms.Rectangle bounds)
        {
            Bounds = bounds;
        }

        public virtual bool CanHaveTooltip()
        {
            return false;
        }

        public virtual string GetTooltipText()
        {
            return string.Empty;
        }

        /// <summary>
        /// A new tooltip control is built on every call, with text from the overridable
        /// GetTooltipText, which is an empty string by default.
        /// </summary>
        public virtual Xamarin.Forms.View GetTooltipElement()
        {
            return new TooltipTextControl(_window_context, GetTooltipText());
        }

        public IWindowContext GetWindowContext()
        {           
            return _window_context;
        }
    }
}
