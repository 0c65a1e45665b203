/*
 * Renders a ScrollView as an HTML scroll view that follows the element's orientation. Programmatic
 * scroll requests are answered at once by reporting the scroll as finished.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
    public class WebScrollViewRenderer : WebVisualElementRenderer<ScrollView, HtmlScrollView>
    {
        public WebScrollViewRenderer(Wrapper wrapper, ScrollView e) : base(wrapper, e)
        {
            var scroll_view = Element;
            if (scroll_view != null)
            {
                scroll_view.ScrollToRequested += _handleScrollToRequested;
            }
        }

        /// <summary>
        /// Reports the scroll as finished as soon as it is requested, so a caller awaiting the
        /// scroll resumes at once; this handler changes no position.
        /// </summary>
        private void _handleScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            ((IScrollViewController)_element)?.SendScrollFinished();
        }

        protected override HtmlScrollView _createHtml()
        {
            return new HtmlScrollView(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            // Copied on every property pass so the HTML scroll direction follows the element.
            _html.Orientation = _element.Orientation;

        }
    }
}
