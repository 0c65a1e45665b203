/*
 * Renders a MasterDetail2Page as a div holding the detail and then the master. Each size change,
 * and construction itself, lays out the detail over the full bounds and the master at the left
 * with at most 300 width. The master's visibility follows IsPresented, and a "size" message from
 * the browser lays the whole page out to the reported size.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Web.Html;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ALVITIA.Web
{
    public class WebMasterDetail2PageRenderer : WebVisualElementRenderer<MasterDetail2Page, HtmlDiv>
    {
        public WebMasterDetail2PageRenderer(Wrapper wrapper, MasterDetail2Page element) : base(wrapper, element)
        {
            // The layout runs on every size change and once now, after the base constructor has
            // registered both children.
            element.SizeChanged += (s, e) =>
            {
                _onSizeChanged();
            };
            _onSizeChanged();
        }

        protected override HtmlDiv _createHtml()
        {
            return new HtmlDiv(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);

            if (_element.Master is Page ma)
            {
                // Scoped under the "IsPresented" key, so this visibility rule is kept apart from
                // others set on the master.
                ViewProperties.SetIsVisibleScoped(ma, "IsPresented", _element.IsPresented ? NullableBool.True : NullableBool.False);
            }
        }

        protected override void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            base._receiveValueFromRenderer(key, value, out handled);
            // A "size" value is JSON with "width" and "height"; a missing entry counts as 0, and
            // the page is laid out at the origin.
            if (key == "size")
            {
                var dic = value.FromJson<System.Collections.Generic.Dictionary<string, string>>();
                var width = dic.TryGetValue("width", out var x_width) ? x_width.ToDouble() : 0;
                var height = dic.TryGetValue("height", out var x_height) ? x_height.ToDouble() : 0;
                _element.Layout(new Rectangle(Point.Zero, new Size(width, height)));
                handled = true;
            }
        }

        /// <summary>
        /// Only Detail and Master are registered, in that order, each appended.
        /// </summary>
        protected override void _initRegisterChildren()
        {
            if (_element.Detail != null)
            {
                _addChild(_element.Detail, -1);
            }
            if (_element.Master != null)
            {
                _addChild(_element.Master, -1);
            }
        }

        /// <summary>
        /// Does nothing, so adding children makes no z-order change.
        /// </summary>
        protected override void EnsureZIndex()
        {
        }

        /// <summary>
        /// For example, bounds of 1024 by 768 give the detail 1024 by 768 and the master 300 by
        /// 768; at 250 width both are 250 wide. Without a detail, neither is laid out.
        /// </summary>
        private void _onSizeChanged()
        {
            if (Element.Detail != null)
            {
                var bounds = Element.Bounds;
                Element.Detail.Layout(bounds);
                if (Element.Master != null)
                {
                    var dest_bounds = new Rectangle(bounds.X, bounds.Y, Math.Min(bounds.Width, 300), bounds.Height);
                    Element.Master.Layout(dest_bounds);
                }
            }
        }
    }
}
