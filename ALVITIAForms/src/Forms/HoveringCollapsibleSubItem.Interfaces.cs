/*
 * Implements the collapsible sub-item's logical-children, tooltip and serialization contracts.
 * What is exposed depends on whether the item is collapsed.
 */
using ALVITIA.Forms.Properties;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    [RenderWith(typeof(CollapsibleSubItemRenderer))]
    public partial class HoveringCollapsibleSubItem : HoveringBaseControl, IEnumerableLogicalContainer, ITooltipElement, ISerializableControl
    {
        #region Interface IEnumerableLogicalContainer

        public System.Collections.Generic.IEnumerable<object> GetLogicalChildren()
        {
            if (TitleContainer != null)
                yield return TitleContainer;

            // The content counts as a logical child only while a container exists and the item is
            // expanded.
            if (HasContainer && !IsCollapsed)
            {
                yield return ContentContainer;
            }
        }

        #endregion

        #region Interface ITooltipElement

        /// <inheritdoc />
        public bool CanHaveTooltip()
        {
            return true;
        }

        /// <inheritdoc />
        public string GetTooltipText()
        {
            return Tooltip;
        }

        /// <inheritdoc />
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
        /// Because this is an iterator, TitleContainer and IsCollapsed are read when the caller
        /// enumerates. The title is yielded as it is. From the content, only the layout's direct
        /// ISerializableControl children are yielded, and only when the item is expanded and the
        /// content is a BaseLayout.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> GetSerializableChildren()
        {
            if (this.TitleContainer != null)
            {
                yield return this.TitleContainer;
            }

            if (!this.IsCollapsed)
            {
                if (this.ContentContainer is BaseLayout layout)
                {
                    foreach (var ch in layout.Children
                                             .OfType<ISerializableControl>())
                    {
                        yield return ch;
                    }
                }
            }
        }

        #endregion
    }
}
