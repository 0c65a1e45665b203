/*
 * Global registries that map DOM ids to weak references of elements and renderers. Values coming
 * back from the web view can be routed to the right renderer, and a reconnect can dirty every live
 * element, without keeping any of them alive.
 */
using ALVITIA.Standard;
using System;


namespace ALVITIA.Web.Html {

    public static class HtmlElementReferences {

        private static readonly AtomicDictionary<string, WeakReference<HtmlElement>> _weak_htmls = new AtomicDictionary<string, WeakReference<HtmlElement>>();
        private static readonly AtomicDictionary<string, WeakReference<WebBaseRenderer>> _weak_renderers = new AtomicDictionary<string, WeakReference<WebBaseRenderer>>();

        public static void AddReference(HtmlElement element) {
            _weak_htmls.Add(element.HtmlId, new WeakReference<HtmlElement>(element));
        }

        public static void AddReference(WebBaseRenderer renderer) {
            // Keyed by the DOM id of the renderer's own element.
            _weak_renderers.Add(renderer.Html.HtmlId, new WeakReference<WebBaseRenderer>(renderer));
        }

        public static void ReceiveValueFromRenderer(string html_id, string key, string value) {
            // Ids without an entry, or whose renderer was collected, are dropped silently.
            if (_weak_renderers.TryGetValue(html_id, out var tref) &&
                tref.TryGetTarget(out var renderer)) {
                renderer.ReceiveValueFromRenderer(key, value);
            }
        }

        /// <summary>
        /// Make all html elements dirty so they will be updated to their current values.
        /// This should be called when reconnecting to an already initialized webview.
        /// </summary>
        public static void MakeAllDirty() {
            foreach (var tref in _weak_htmls.Values) {
                // Collected elements are skipped.
                if (!tref.TryGetTarget(out var html)) { continue; }
                html.MakeDirty();
            }
        }

    }

}
