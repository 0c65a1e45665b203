/*
 * Resolves an element's background, border and text colors for an interaction state. A control
 * that implements IStyledControl decides for itself. Otherwise the value comes from attached color
 * properties or built-in element properties.
 */
namespace ALVITIA.Forms
{
    using Xamarin.Forms;

    public static class StyledControlExtensions
    {
        #region Backgrounds
        public static Color GetBackgroundColor(this VisualElement element, ControlInteractionState interaction_state)
        {
            var styled_view = element as IStyledControl;
            if (styled_view != null)
                return styled_view.GetBackgroundColor(interaction_state);

            // An unset attached normal color compares equal to default and falls back to the
            // element's own BackgroundColor.
            var color = Properties.ColorProperties.GetBackgroundColorNormal(element);
            return (color == default) ? element.BackgroundColor : color;
        }

        #endregion

        #region Border

        public static Color GetBorderColor(this VisualElement element, ControlInteractionState interaction_state)
        {
            // Elements that are neither styled controls nor Frames get Color.Default.
            Color color = Color.Default;

            if (element is IStyledControl styled_view)
            {
                color = styled_view.GetBorderColor(interaction_state);
            }
            else if (element is Frame frame)
            {
                color = frame.BorderColor;
            }

            return color;
        }

        public static double GetBorderLength(this VisualElement element, ControlInteractionState interaction_state)
        {
            // Comes from the attached ColorProperties alone; the interaction state is not used.
            return Properties.ColorProperties.GetBorderLength(element);
        }
        #endregion

        #region Text
        public static Color GetTextColor(this VisualElement element, ControlInteractionState interaction_state)
        {
            var styled_view = element as IStyledControl;
            if (styled_view != null)
                return styled_view.GetTextColor(interaction_state);

            var color = Properties.ColorProperties.GetTextColorNormal(element);
            // With no attached text color, returns Color.Default.
            return (color == default) ? Color.Default : color;
        }
        #endregion
    }

    /// <summary>
    /// Pairs a control with an active flag.
    /// </summary>
    internal sealed class ControlWithNavigationEventsEntry
    {
        public IControlWithNavigationEvents Control;
        public bool IsActive;
    }
}
