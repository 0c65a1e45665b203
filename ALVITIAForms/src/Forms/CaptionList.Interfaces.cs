/*
 * Implements the caption list's container, styling, tooltip and serialization contracts on top of
 * its properties. ContentView is another name for ContentContainer, so every contract sees the
 * same child.
 */
using ALVITIA.Forms.Properties;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ALVITIA.Forms
{
    [RenderWith(typeof(CaptionListRenderer))]
    public partial class CaptionList : BaseCaptionView, IEnumerableLogicalContainer, IContainerWithSingleContent, IStyledControl, ITooltipElement, ISerializableControl
    {
        #region Interface IContainerWithSingleContent

        public View ContentView
        {
            get { return this.ContentContainer; }
            set { this.ContentContainer = value; }
        }

        #endregion

        #region Interface IEnumerableLogicalContainer

        /// <summary>
        /// Yields header, content and footer in that order and skips any that are null. Because it
        /// is an iterator, it reads the properties only when the caller enumerates.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> GetLogicalChildren()
        {
            if (this.HeaderContent != null)
            {
                yield return this.HeaderContent;
            }

            if (this.ContentView != null)
            {
                yield return this.ContentView;
            }

            if (this.FooterContent != null)
            {
                yield return this.FooterContent;
            }
        }

        #endregion

        #region Interface IStyledControl

        /// <summary>
        /// The interaction state is ignored: all three colors stay the same whether the list is
        /// being edited, hovered or pressed.
        /// </summary>
        public Color GetBackgroundColor(ControlInteractionState state)
        {
            return BackgroundColor;
        }

        public Color GetBorderColor(ControlInteractionState state)
        {
            return RowBorderColor;
        }

        public Color GetTextColor(ControlInteractionState state)
        {
            return TextColor;
        }

        #endregion

        #region Interface ITooltipElement

        public bool CanHaveTooltip()
        {
            return true;
        }

        public string GetTooltipText()
        {
            return Tooltip;
        }

        public View GetTooltipElement()
        {
            return this;
        }

        #endregion

        #region Interface ISerializableControl

        public string GetSerializableName()
        {
            return this.StyleId;
        }

        /// <summary>
        /// Returns only those direct children of the content layout that implement
        /// ISerializableControl; header and footer are not included. If the content is not a
        /// BaseLayout, including when it is null, the result is empty.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> GetSerializableChildren()
        {
            if (this.ContentView is BaseLayout layout)
            {
                return layout.Children
                             .OfType<ISerializableControl>();
            }
            else
            {
                return new ISerializableControl[0];
            }
        }

        #endregion
    }
}
