/*
 * Takes a snapshot of an element's tag and state. The bags are cloned, so later writes to the
 * element leave the snapshot's values unchanged, and the copies start with no dirty keys. The
 * selector option objects are shared with the element, not copied.
 */
using System.Collections.Generic;
using ALVITIA.Standard;


namespace ALVITIA.Web.Html {

    public sealed class HtmlMeasureOptions {

        public readonly string Tag;
        public readonly HtmlBag<bool> Classes = new HtmlBag<bool>();
        public readonly HtmlBag<string> Data = new HtmlBag<string>();
        public readonly HtmlBag<string> Css = new HtmlBag<string>();
        public readonly HtmlBag<string> Attr = new HtmlBag<string>();
        public readonly HtmlBag<string> Prop = new HtmlBag<string>();
        public readonly HtmlBag<string> Custom = new HtmlBag<string>();
        private readonly AtomicDictionary<(HtmlRelatedElementKind, string), HtmlSelectorElementOptions> _selector_options = new AtomicDictionary<(HtmlRelatedElementKind, string), HtmlSelectorElementOptions>();

        public HtmlMeasureOptions(HtmlElement html) {
            Tag = html.Tag;
            Classes = html.Classes.Clone();
            Data = html.Data.Clone();
            Css = html.Css.Clone();
            Attr = html.Attr.Clone();
            Prop = html.Prop.Clone();
            Custom = html.Custom.Clone();
            foreach (var so in html.GetSelectorOptions()) {
                // Uses the same (kind, selector) key as on the element, so each pair appears once.
                _selector_options[(so.Kind, so.Selector)] = so;
            }
        }

        public IEnumerable<HtmlSelectorElementOptions> GetSelectorOptions() {
            return _selector_options.Values;
        }

    }

}
