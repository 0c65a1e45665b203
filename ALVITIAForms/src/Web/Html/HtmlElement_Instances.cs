/*
 * Concrete element types built on HtmlElement. Most only choose a tag and preset classes, data
 * flags, attributes or CSS, and the text-bearing ones keep their text in Custom innerhtml or Attr
 * value. The check box, progress circle and progress bar own child divs and rewrite those
 * children's CSS or style markup from their properties. Each setter skips the update when the
 * value is unchanged.
 */
using System;
using ALVITIA.Forms;
using Xamarin.Forms;


namespace ALVITIA.Web.Html {

    public class HtmlDiv : HtmlElement {

        public HtmlDiv(Wrapper wrapper) : base(wrapper, "div") { }

    }

    public class HtmlSpan : HtmlElement {

        public HtmlSpan(Wrapper wrapper) : base(wrapper, "span") { }

    }

    public class HtmlImg : HtmlElement {

        public HtmlImg(Wrapper wrapper) : base(wrapper, "img") { }

    }

    public class HtmlButton : HtmlElement {

        public HtmlButton(Wrapper wrapper) : base(wrapper, "button") { }

    }

    public class HtmlText : HtmlElement {

        /// <summary>
        /// Text spans carry the html-text class; HtmlTextBox below keeps it and adds html-text-box.
        /// </summary>
        public HtmlText(Wrapper wrapper) : base(wrapper, "span") {
            Classes["html-text"] = true;
        }

        public string Text {
            set {
                // The text is HTML already (the renderers encode plain text), set as inner HTML as it
                // is; an empty or null text clears the content.
                Custom["innerhtml"] = !string.IsNullOrEmpty(value) ? "<span><span>" + value + "</span></span>" : string.Empty;
            }
        }

    }

    public class HtmlTextBox : HtmlText {

        public HtmlTextBox(Wrapper wrapper) : base(wrapper) {
            Classes["html-text-box"] = true;
        }

    }

    public class HtmlTextarea : HtmlElement {

        public HtmlTextarea(Wrapper wrapper) : base(wrapper, "textarea") {
            // These data flags mark the value as changeable and the element as focusable;
            // HtmlInput sets the same pair.
            Data["value-can-change"] = "1";
            Data["focusable"] = "1";
        }

        public string Text {
            // Stored as Custom innerhtml and read as "" when unset. Setting null removes the key,
            // so it reads "" again.
            get => Custom["innerhtml", string.Empty];
            set {
                Custom["innerhtml"] = value;
            }
        }

    }

    public class HtmlInput : HtmlElement {

        public HtmlInput(Wrapper wrapper) : base(wrapper, "input") {
            Data["value-can-change"] = "1";
            Data["focusable"] = "1";
        }

        public string Text {
            // Kept in the value attribute and read back as "" when absent.
            get => Attr["value", string.Empty];
            set {
                Attr["value"] = value;
            }
        }

        public AutoFillHint AutoFillHint {
            set {
                // Maps hints to autocomplete tokens. Any other hint yields null, which removes the
                // attribute from the bag.
                Attr["autocomplete"] = value switch
                {
                    AutoFillHint.User => "username",
                    AutoFillHint.Password => "current-password",
                    AutoFillHint.Email => "email",
                    AutoFillHint.Telephone => "tel",
                    _ => null
                };
            }
        }

    }

    public class HtmlScrollView : HtmlElement {

        /// <summary>
        /// Starts with both axes visible, so nothing scrolls until Orientation is set.
        /// </summary>
        public HtmlScrollView(Wrapper wrapper) : base(wrapper, "div") {
            Css["overflow-x"] = "visible";
            Css["overflow-y"] = "visible";
            Attr["data-scrollable"] = "1";
        }

        public ScrollOrientation Orientation {
            get {
                // Reads Horizontal or Vertical only when exactly one axis is auto or scroll and
                // the other is not. Everything else, including the initial visible/visible, reads
                // as Both.
                if (Css["overflow-x", string.Empty].IsAny("auto", "scroll") &&
                    Css["overflow-y", string.Empty].IsNone("auto", "scroll")) {
                    return ScrollOrientation.Horizontal;
                } else if (Css["overflow-x", string.Empty].IsNone("auto", "scroll") &&
                    Css["overflow-y", string.Empty].IsAny("auto", "scroll")) {
                    return ScrollOrientation.Vertical;
                }
                return ScrollOrientation.Both;
            }
            set {
                // Horizontal gives x auto and y hidden, Vertical gives x hidden and y auto, and
                // Both gives auto on both. Any other value sets both axes to visible.
                Css["overflow-x"] = value.IsAny(ScrollOrientation.Horizontal, ScrollOrientation.Both) ? "auto" : value.IsAny(ScrollOrientation.Vertical) ? "hidden" : "visible";
                Css["overflow-y"] = value.IsAny(ScrollOrientation.Vertical, ScrollOrientation.Both) ? "auto" : value.IsAny(ScrollOrientation.Horizontal) ? "hidden" : "visible";
            }
        }

    }

    public class HtmlRoot : HtmlElement {

        public string RootParentHtmlId { get; set; }

        /// <summary>
        /// Fills its container with a grey background and turns off text selection.
        /// </summary>
        public HtmlRoot(Wrapper wrapper) : base(wrapper, "div") {
            Css["background"] = "#dddddd";
            Css["width"] = "100%";
            Css["height"] = "100%";
            Css["user-select"] = "none";
        }

    }

    public class HtmlCheckBox : HtmlElement {

        private readonly HtmlDiv _internal_element;
        private bool _is_checked;
        private Color _color_checked;
        private Color _color_unchecked;

        /// <summary>
        /// The outer div is flagged clickable. An inner div that fills it shows the state through
        /// its border and background.
        /// </summary>
        public HtmlCheckBox(Wrapper wrapper) : base(wrapper, "div") {
            Data["clickable"] = "1";
            _internal_element = new HtmlDiv(wrapper);
            _internal_element.Css["width"] = "100%";
            _internal_element.Css["height"] = "100%";
            _updateInternalColors();
            Add(_internal_element);
        }

        public bool IsChecked {
            get => _is_checked;
            set {
                if (_is_checked != value) {
                    _is_checked = value;
                    _updateInternalColors();
                }
            }
        }

        public Color ColorChecked {
            get => _color_checked;
            set {
                if (_color_checked != value) {
                    _color_checked = value;
                    _updateInternalColors();
                }
            }
        }

        public Color ColorUnchecked {
            get => _color_unchecked;
            set {
                if (_color_unchecked != value) {
                    _color_unchecked = value;
                    _updateInternalColors();
                }
            }
        }

        /// <summary>
        /// The border always uses the active tint, and the fill is the tint when checked and white
        /// otherwise. Checked with opaque red, it gives border "4px solid #FF0000FF" and the same
        /// background.
        /// </summary>
        private void _updateInternalColors() {
            var tint = _is_checked ? _color_checked : _color_unchecked;
            _internal_element.Css["border"] = "4px solid " + tint.ToHexCss();
            _internal_element.Css["background-color"] = _is_checked ? tint.ToHexCss() : Color.White.ToHexCss();
        }

    }

    public class HtmlProgressCircle : HtmlElement {

        private readonly HtmlDiv _internal_circle;
        private readonly HtmlDiv _internal_css;
        private double _progress;
        private Color _tint;

        /// <summary>
        /// One div carries the circle class, and the second holds a style block that paints that
        /// circle's :after pseudo-element. Nothing is written there until Progress or Tint first
        /// changes from its initial value.
        /// </summary>
        public HtmlProgressCircle(Wrapper wrapper) : base(wrapper, "div") {
            _internal_circle = new HtmlDiv(wrapper);
            _internal_circle.Classes["xamarin-progress-circle"] = true;
            _internal_circle.Css["width"] = "100%";
            _internal_circle.Css["height"] = "100%";
            _internal_css = new HtmlDiv(wrapper);
            Add(_internal_circle);
            Add(_internal_css);
        }

        public double Progress {
            get => _progress;
            set {
                if (_progress != value) {
                    _progress = value;
                    _updateCircle();
                }
            }
        }

        public Color Tint {
            get => _tint;
            set {
                if (_tint != value) {
                    _tint = value;
                    _updateCircle();
                }
            }
        }

        private void _updateCircle() {
            var tint = _tint.ToHexCss();
            // Progress is clamped to 0..1 and scaled to a percent, so 1.7 counts as 100.
            var percent = (_progress.Clamp(0, 1)) * 100;
            double rot1;
            double rot2;
            string bg;
            // Up to half, the first gradient stays at 90deg in grey and the second turns 3.6deg
            // per percent, so 25 gives 180. Past half, the second is fixed at 270 and the first
            // turns from -90 in the tint, so 75 gives 0.
            if (percent <= 50) {
                rot1 = 90;
                rot2 = 90 + (((percent) * 180) / 50);
                bg = "#dddddd";
            } else {
                rot1 = -90 + (((percent - 50) * 180) / 50);
                rot2 = 270;
                bg = tint;
            }
            // Invariant formatting keeps the decimal points in the angles as dots. The selector
            // uses the circle's DOM id, so the style applies to this instance only.
            _internal_css.Custom["innerhtml"] = FormattableString.Invariant($"<style>#{_internal_circle.HtmlId}:after {{ background-image: linear-gradient({rot1}deg, {bg} 50%, transparent 50%, transparent), linear-gradient({rot2}deg, {tint} 50%, #ddd 50%, #ddd) }}</style>");
        }

    }

    public class HtmlProgressBar : HtmlElement {

        private readonly HtmlDiv _internal_bar_back;
        private readonly HtmlDiv _internal_bar_front;
        private double _bar_height = 6;
        private double _progress;
        private Color _tint_back;
        private Color _tint_front;

        /// <summary>
        /// Both bars are absolutely positioned at top 50% with a negative margin of half their
        /// height, which centres them vertically. Height 6 gives margin-top -3px and height 6px.
        /// The front bar is added second, so it sits above the back one.
        /// </summary>
        public HtmlProgressBar(Wrapper wrapper) : base(wrapper, "div") {
            _internal_bar_back = new HtmlDiv(wrapper);
            _internal_bar_back.Classes["xamarin-progress-bar-back"] = true;
            _internal_bar_back.Css["width"] = "100%";
            _internal_bar_back.Css["height"] = "100%";
            _internal_bar_back.Css["position"] = "absolute";
            _internal_bar_back.Css["left"] = 0d.ToCss("px");
            _internal_bar_back.Css["top"] = "50%";
            _internal_bar_back.Css["width"] = "100%";
            _internal_bar_back.Css["margin-top"] = (-_bar_height / 2).ToCss("px");
            _internal_bar_back.Css["height"] = _bar_height.ToCss("px");
            _internal_bar_front = new HtmlDiv(wrapper);
            _internal_bar_front.Classes["xamarin-progress-bar-front"] = true;
            _internal_bar_front.Css["width"] = "100%";
            _internal_bar_front.Css["height"] = "100%";
            _internal_bar_front.Css["position"] = "absolute";
            _internal_bar_front.Css["left"] = 0d.ToCss("px");
            _internal_bar_front.Css["top"] = "50%";
            _internal_bar_front.Css["width"] = "100%";
            _internal_bar_front.Css["margin-top"] = (-_bar_height / 2).ToCss("px");
            _internal_bar_front.Css["height"] = _bar_height.ToCss("px");
            Add(_internal_bar_back);
            Add(_internal_bar_front);
        }

        public double BarHeight {
            get => _bar_height;
            set {
                if (_bar_height != value) {
                    _bar_height = value;
                    _update();
                }
            }
        }

        public double Progress {
            get => _progress;
            set {
                if (_progress != value) {
                    _progress = value;
                    _update();
                }
            }
        }

        public Color TintBack {
            get => _tint_back;
            set {
                if (_tint_back != value) {
                    _tint_back = value;
                    _update();
                }
            }
        }

        public Color TintFront {
            get => _tint_front;
            set {
                if (_tint_front != value) {
                    _tint_front = value;
                    _update();
                }
            }
        }

        /// <summary>
        /// Rewrites colors and geometry on every change, because the bar height feeds both
        /// margin-top and height. Progress 0.5 sets the front width to 50%.
        /// </summary>
        private void _update() {
            _internal_bar_back.Css["background-color"] = _tint_back.ToHexCss();
            _internal_bar_front.Css["background-color"] = _tint_front.ToHexCss();
            _internal_bar_back.Css["margin-top"] = (-_bar_height / 2).ToCss("px");
            _internal_bar_back.Css["height"] = _bar_height.ToCss("px");
            _internal_bar_front.Css["margin-top"] = (-_bar_height / 2).ToCss("px");
            _internal_bar_front.Css["height"] = _bar_height.ToCss("px");
            var percent = (_progress.Clamp(0, 1)) * 100;
            _internal_bar_front.Css["width"] = percent.ToCss("%");
        }

    }

}
