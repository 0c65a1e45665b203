/*
 * Turns an HtmlElement tree into jQuery script and sends it to the page through the wrapper's
 * IJavascriptService. Rendering recurses from an element through its children. It emits a create
 * or remove call for each element, then sends only the property changes still marked dirty and
 * marks them clean, so each change is sent once. MeasureElement instead builds a throwaway element
 * from a full set of options and reads its size in the browser. It caches the JSON answer on disk,
 * keyed by a hash of the script.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using ALVITIA.Expressions;
using ALVITIA.Web.Services;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace ALVITIA.Web.Html
{
	public sealed class HtmlRenderer
	{
		/// <summary>
		/// Blocks until the render has run on the web main thread.
		/// </summary>
		public static void WaitRender(HtmlElement element)
		{
			if (WebMainThread.IsInvokeRequired)
				WebMainThread.WaitForInvokeOnMainThread(() => _render(element));
			else
				_render(element);
		}

		/// <summary>
		/// Works like WaitRender but does not wait when the render has to be handed to the main
		/// thread.
		/// </summary>
		public static void QueueRender(HtmlElement element)
		{
			if (WebMainThread.IsInvokeRequired)
				WebMainThread.BeginInvokeOnMainThread(() => _render(element));
			else
				_render(element);
		}

		/// <summary>
		/// Collects the script for the whole subtree into one string and queues it as a single
		/// evaluation.
		/// </summary>
		public static void _render(HtmlElement element)
		{
			var sb = new StringBuilder();
			_render(element, sb);
			element.Wrapper.Get<IJavascriptService>().QueueEvaluate(sb.ToString());
		}

		/// <summary>
		/// Handles three cases: a root fills its host container, an element with a parent is
		/// ensured in place, and an element with no parent is removed from the page.
		/// </summary>
		public static void _render(HtmlElement element, StringBuilder sb)
		{
			if (element == null)
				return;

			if (element is HtmlRoot root)
			{
				// Without a host id there is nowhere to attach, so nothing is emitted for the root
				// or its children.
				if (string.IsNullOrEmpty(root.RootParentHtmlId))
					return;

				// The .html call replaces the host's whole content with the root's starter markup.
				_addJavascript(sb,
					" $parent_o = $( '#" + root.RootParentHtmlId + "' );",
					" $parent_o.html (' " + element.GetStarterHtml() + " '); ",
					" xamarin.log('[" + element.Tag + "#" + element.HtmlId + "] set root element'); ",
					" ");

				_renderElementFields(element, sb);
				_renderElementChildren(element, sb);

				return;
			}

			var parent = element.Parent;
			if (parent != null)
			{
				// Skipped while the parent does not report being rendered with its ancestors; this
				// element's dirty items are not touched and stay dirty for a later pass.
				if (!parent.IsRenderedWithAncestors)
					return;

				// The position among siblings is sent so the page can place the element at the
				// same position.
				var index = parent.Children.IndexOf(element);
				_addJavascript(sb,
					" xamarin.ensure_element_exists({ ",
					"   html_id: '" + element.HtmlId + "', ",
					"   parent_html_id: '" + parent.HtmlId + "', ",
					$"   index_among_siblings: '{index}', ",
					"   starter_html: '" + element.GetStarterHtml() + "', ",
					"   tag: '" + element.Tag + "', ",
					" });",
					" ");

				// Fields are rendered first, so this element's IsRendered is already set when its
				// children check their parent.
				_renderElementFields(element, sb);
				_renderElementChildren(element, sb);
				return;
			}

			_addJavascript(sb,
				" xamarin.ensure_element_removed({ ",
				"   html_id: '" + element.HtmlId + "', ",
				"   tag: '" + element.Tag + "', ",
				" });",
				" ");
		}

		/// <summary>
		/// Each child goes back through _render and takes the same three-way path.
		/// </summary>
		private static void _renderElementChildren(HtmlElement element, StringBuilder sb)
		{
			foreach (var child in element.Children)
				_render(child, sb);
		}

		/// <summary>
		/// Each bag yields only its dirty items and marks them clean, so a second render with no
		/// changes emits only the $o lookup.
		/// </summary>
		private static void _renderElementFields(HtmlElement element, StringBuilder sb)
		{
			_addJavascript(sb,
				" var $o = $( '#" + element.HtmlId + "' ); "
			);

			foreach (var item in element.Custom.GetDirtyItemsAndMarkClean())
			{
				var name = item.name;
				var value = item.value;
				if (value == null)
					continue;

				// Only innerhtml has an effect in the Custom bag; other names are consumed with no
				// script emitted.
				switch (name)
				{
					case "innerhtml":
						_addJavascript(sb,
							" $o.html( " + _escapeString(value) + " ); "
						);
						break;
				}
			}

			foreach (var item in element.Css.GetDirtyItemsAndMarkClean())
			{
				var name = item.name;
				var value = item.value;

				// A null CSS value becomes the empty string literal.
				_addJavascript(sb,
					" $o.css('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var item in element.Attr.GetDirtyItemsAndMarkClean())
			{
				var name = item.name;
				var value = item.value;

				_addJavascript(sb,
					" $o.attr('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var item in element.Prop.GetDirtyItemsAndMarkClean())
			{
				var name = item.name;
				var value = item.value;

				_addJavascript(sb,
					" $o.prop('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var item in element.Data.GetDirtyItemsAndMarkClean())
			{
				var name = item.name;
				var value = item.value;

				// Data entries are written as data- attributes, so a name of id becomes data-id.
				_addJavascript(sb,
					" $o.attr('data-" + name + "', " + _escapeString(value) + " ); "
				);
			}

			// Class bags hold one flag per name: true adds the class and false removes it.
			foreach (var item in element.Classes.GetDirtyItemsAndMarkClean(true))
			{
				var name = item.name;
				var added = item.value;

				_addJavascript(sb,
					" $o." + (added ? "addClass" : "removeClass") + "('" + name + "'); "
				);
			}


			// Each selector option redefines $o as the element's related nodes, so the calls that
			// follow apply to every node the jQuery traversal matches.
			foreach (var se_options in element.GetSelectorOptions())
			{
				var jquery_method_call = se_options.GetJqueryMethodCall();
				// Kinds with no traversal are skipped, and their bags are left dirty.
				if (jquery_method_call == null)
					continue;

				_addJavascript(sb,
					" var $o = $( '#" + element.HtmlId + "' )." + jquery_method_call + "; "
				);

				foreach (var item in se_options.Custom.GetDirtyItemsAndMarkClean())
				{
					var name = item.name;
					var value = item.value;
					if (value == null)
						continue;

					switch (name)
					{
						case "innerhtml":
							_addJavascript(sb,
								" $o.html( " + _escapeString(value) + " ); "
							);
							break;
					}
				}

				foreach (var item in se_options.Css.GetDirtyItemsAndMarkClean())
				{
					var name = item.name;
					var value = item.value;
			
					_addJavascript(sb,
						" $o.css('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var item in se_options.Attr.GetDirtyItemsAndMarkClean())
				{
					var name = item.name;
					var value = item.value;
			
					_addJavascript(sb,
						" $o.attr('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var item in se_options.Prop.GetDirtyItemsAndMarkClean())
				{
					var name = item.name;
					var value = item.value;
			
					_addJavascript(sb,
						" $o.prop('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var item in se_options.Data.GetDirtyItemsAndMarkClean())
				{
					var name = item.name;
					var value = item.value;
			
					_addJavascript(sb,
						" $o.attr('data-" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var item in se_options.Classes.GetDirtyItemsAndMarkClean(true))
				{
					var name = item.name;
					var added = item.value;

					_addJavascript(sb,
						" $o." + (added ? "addClass" : "removeClass") + "('" + name + "'); "
					);
				}

			}

			// Set once all bags are flushed, so it means this element's script has been emitted,
			// not that the page has run it.
			element.IsRendered = true;
		}

		private static void _addJavascript(StringBuilder sb, params string[] lines)
		{
			foreach (var line in lines)
			{
				sb.Append(line);
			}
		}

		/// <summary>
		/// Null becomes the empty string first, and ToJson then produces the literal that is
		/// spliced into the script as an argument.
		/// </summary>
		private static string _escapeString(string s)
		{
			return (s ?? string.Empty).ToJson();
		}

		/// <summary>
		/// Shared source of the random suffix that gives each measuring element its own id.
		/// </summary>
		private static readonly Random _random = new Random();

		/// <summary>
		/// Unlike rendering, this reads every option bag in full and marks nothing clean, so the
		/// same options can be measured again.
		/// </summary>
		public static Size MeasureElement(Wrapper wrapper, HtmlMeasureOptions options, TimeSpan timeout, int width, int height, bool is_width_specified, bool is_height_specified)
		{
			var sb = new StringBuilder();

			// The id is stripped out again before hashing, so identical measurements share one
			// cache entry.
			var id = $"measure_{_random.NextLong()}";

			_addJavascript(sb,
				" $(\"body\").append(' <" + options.Tag + " id=\"" + id + "\" class=\"xamarin xamarin-measure\"></" + options.Tag + "> '); ",
				" var $measure_element = $(\"#" + id + "\"); "
				);

			foreach (var (name, value) in options.Custom.Values)
			{
				if (value == null)
					continue;

				switch (name)
				{
					case "innerhtml":
						_addJavascript(sb,
							" $measure_element.html( " + _escapeString(value) + " ); "
						);
						break;
				}
			}

			foreach (var (name, value) in options.Css.Values)
			{
				// These cannot be set since they would distort our measure.
				switch (name)
				{
					case "width":
					case "height":
						continue;
				}

				_addJavascript(sb,
					" $measure_element.css('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var (name, value) in options.Attr.Values)
			{
				_addJavascript(sb,
					" $measure_element.attr('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var (name, value) in options.Prop.Values)
			{
				_addJavascript(sb,
					" $measure_element.prop('" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var (name, value) in options.Data.Values)
			{
				_addJavascript(sb,
					" $measure_element.attr('data-" + name + "', " + _escapeString(value) + " ); "
				);
			}

			foreach (var (name, value) in options.Classes.Values)
			{
				_addJavascript(sb,
					"$measure_element." + (value ? "addClass" : "removeClass") + "('" + name + "'); "
				);
			}


			foreach (var se_options in options.GetSelectorOptions())
			{
				var jquery_method_call = se_options.GetJqueryMethodCall();
				if (jquery_method_call == null)
					continue;

				_addJavascript(sb,
					" var $o = $( '#" + id + "' )." + jquery_method_call + "; "
				);

				// Like the element's own bags, these selector bags are read in full
				// without marking them clean.
				foreach (var (name, value) in se_options.Custom.Values)
				{
					if (value == null)
						continue;

					switch (name)
					{
						case "innerhtml":
							_addJavascript(sb,
								" $o.html( " + _escapeString(value) + " ); "
							);
							break;
					}
				}

				foreach (var (name, value) in se_options.Css.Values)
				{
					_addJavascript(sb,
						" $o.css('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var (name, value) in se_options.Attr.Values)
				{
					_addJavascript(sb,
						" $o.attr('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var (name, value) in se_options.Prop.Values)
				{
					_addJavascript(sb,
						" $o.prop('" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var (name, value) in se_options.Data.Values)
				{
					_addJavascript(sb,
						" $o.attr('data-" + name + "', " + _escapeString(value) + " ); "
					);
				}

				foreach (var (name, added) in se_options.Classes.Values)
				{
					_addJavascript(sb,
						" $o." + (added ? "addClass" : "removeClass") + "('" + name + "'); "
					);
				}

			}

			// When a width is given, max-width is set to that width in px through CssHelper.ToCss;
			// otherwise the empty string clears max-width.
			_addJavascript(sb,
				" $measure_element.css('max-width', " + _escapeString(is_width_specified ? CssHelper.ToCss(width, "px") : string.Empty) + " ); "
			);

			// The element is removed first, and the trailing ret is the script's last expression,
			// which the evaluation returns as the measured size.
			_addJavascript(sb,
				" var w = $measure_element.width(); ",
				" var h = $measure_element.height(); ",
				" var ret = { width: w, height: h }; ",
				" $measure_element.remove(); ",
				" ret "
			);

			var js = sb.ToString();
			using (var sha = SHA256.Create())
			{
				// The cache key is the first 32 hex characters of the SHA-256 hash of the script,
				// lowercased.
				var js_hash = sha.ComputeHash(Encoding.UTF8.GetBytes(js.Replace(id, ""))).ToHexString().Substring(0, 32).ToLower();

				var cache_directory = Path.Combine(wrapper.Get<ALVITIA.Standard.IStoragePathService>().GetInternalAppDirectory(), "html-measure-cache");
				var hash_path = Path.Combine(cache_directory, js_hash);

				string result_json = null;
				
				try
				{
					// An empty file or a failed read counts as a miss and falls through to
					// evaluation.
					if (File.Exists(hash_path))
					{
						var content = File.ReadAllText(hash_path);
						if (!string.IsNullOrEmpty(content))
							result_json = content;
					}
				}
				catch (Exception ex)
				{
					Log.Warning(ex);
				}
				
				if (result_json == null)
				{
					// Runs the script in the page with the given timeout and stores the answer for
					// next time; a failed write is only logged.
					result_json = wrapper.Get<IJavascriptService>().WaitEvaluate(js, timeout);
				
					try
					{
						Directory.CreateDirectory(cache_directory);
						File.WriteAllText(hash_path, result_json);
					}
					catch (Exception ex)
					{
						Log.Warning(ex);
					}
				}

				var result = result_json.FromJson<MeasureResult>();
			
				// A null parse result gives a size of 0 by 0.
				return new Size(result?.Width ?? 0, result?.Height ?? 0);
			}
		}

		/// <summary>
		/// Only the lowercase width and height JSON members are read into the result.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		private sealed class MeasureResult
		{
			[JsonProperty("width")]
			public double Width { get; set; }

			[JsonProperty("height")]
			public double Height { get; set; }
		}
	}
}
