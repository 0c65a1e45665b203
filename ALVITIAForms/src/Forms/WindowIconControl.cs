/*
 * Image button that carries a bindable icon Kind, defaulting to CLOSE, and a FontSize stored
 * through the TextProperties attached value.
 */
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class WindowIconControl : ImageButton
    {
        public WindowIconControl(IWindowContext window_context) : base(window_context)
        {
        }

        /// <summary>
        /// No change callback is registered, so setting Kind only stores the value on this control.
        /// </summary>
        public static readonly BindableProperty KindProperty = BindableProperty.Create(nameof(WindowIconControl.Kind), typeof(WindowIconControlKind), typeof(WindowIconControl), WindowIconControlKind.CLOSE, BindingMode.TwoWay);
        public WindowIconControlKind Kind { get { return (WindowIconControlKind)GetValue(KindProperty); } set { SetValue(KindProperty, value); } }

        public double FontSize { get { return TextProperties.GetFontSize(this); } set { TextProperties.SetFontSize(this, value); } }
    }
}
