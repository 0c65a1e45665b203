/*
 * Declares the transparency setting, two delegate types and small interfaces through which
 * controls exchange property changes and validation with other code. The receiver interfaces pass
 * old and new values for text, font and colour changes, and the text receiver can also coerce text
 * and placeholder before storing. The remaining interfaces each give one narrow ability:
 * collapsing, a scroll event delay, tooltips, computing validity or taking a validation result.
 */
using System;
using System.Threading.Tasks;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Undefined is 0, the default when no transparency is set.
    /// </summary>
    public enum ControlTransparency
    {
        Undefined = 0,
        Opaque = 1,
        TransparentIfStateNormal = 2,
        TransparentAlways = 3,

        // Names other parts use for the same values.
        Normal = Opaque,
        /// <summary>
        /// Several names share one number, so turning a value back into a name may give any alias
        /// instead of Opaque.
        /// </summary>
        TRANSPARENCY_NONE = Opaque,
        Transparency0 = Opaque,
        TextBox = Opaque,
        Transparent = TransparentAlways,
        TransparentNormal = TransparentIfStateNormal,
    }

    /// <summary>
    /// The answer comes back as Task&lt;bool&gt;, so a page check can await work before deciding.
    /// </summary>
    public delegate Task<bool> CustomPageValidateFunction();

    /// <summary>
    /// Gets the bindable object and answers synchronously with a bool.
    /// </summary>
    public delegate bool EnabledFunctionDelegate(Xamarin.Forms.BindableObject bindable);

    public interface ICollapsibleControl
    {
        Task SetIsCollapsedAsync(bool value);
    }

    public interface IColorPropertiesEventReceiver
    {
        /// <summary>
        /// Normal and disabled colours are reported as separate old and new pairs for text,
        /// placeholder and background.
        /// </summary>
        void SendTextColorNormalChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
        void SendTextColorDisabledChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
        void SendPlaceholderColorNormalChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
        void SendPlaceholderColorDisabledChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
        void SendBackgroundColorNormalChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
        void SendBackgroundColorDisabledChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue);
    }

    public interface IDelayedScrollView
    {
        TimeSpan GetScrollEventDelay();
    }

    public interface ITextPropertiesEventReceiver
    {
        /// <summary>
        /// The coerce methods return the value that will actually be stored, which may differ from
        /// the one given.
        /// </summary>
        string CoerceText(string v);
        /// <summary>
        /// Text and placeholder each have their own coerce method and change notification.
        /// </summary>
        void SendTextChanged(string oldValue, string newValue);
        string CoercePlaceholder(string v);
        void SendPlaceholderChanged(string oldValue, string newValue);
        void SendFontFamilyChanged(string oldValue, string newValue);
        void SendFontSizeChanged(double oldValue, double newValue);
        void SendFontAttributesChanged(Xamarin.Forms.FontAttributes oldValue, Xamarin.Forms.FontAttributes newValue);
    }

    public interface ITooltipElement
    {
        bool CanHaveTooltip();
        string GetTooltipText();
        Xamarin.Forms.View GetTooltipElement();
    }

    public interface IValidatableView
    {
        /// <summary>
        /// Answers synchronously, while a validation result is handed back through an awaitable
        /// Task.
        /// </summary>
        bool ComputeIsValid();
    }

    public interface IValidationSubmitElement
    {
        Task SetValidationResultAsync(ViewValidationResult validation_result);
    }
}
