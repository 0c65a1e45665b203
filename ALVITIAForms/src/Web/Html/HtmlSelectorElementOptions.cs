/*
 * Describes the nodes related to an element through a jQuery traversal, plus the pending changes
 * for them, kept in the same six bags an element has. The renderer turns Kind and Selector into a
 * method call through GetJqueryMethodCall and flushes the bags against the nodes that call
 * selects.
 */
using System.Linq;
using System.Collections.Immutable;
using System.Security.Cryptography;
using ALVITIA.Expressions;
using ALVITIA.Web.Services;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace ALVITIA.Web.Html
{
	public sealed class HtmlSelectorElementOptions
	{
		public readonly HtmlRelatedElementKind Kind;
		public readonly string Selector;

		public readonly HtmlBag<bool> Classes = new HtmlBag<bool>();
		public readonly HtmlBag<string> Data = new HtmlBag<string>();
		public readonly HtmlBag<string> Css = new HtmlBag<string>();
		public readonly HtmlBag<string> Attr = new HtmlBag<string>();
		public readonly HtmlBag<string> Prop = new HtmlBag<string>();
		public readonly HtmlBag<string> Custom = new HtmlBag<string>();

		public HtmlSelectorElementOptions(HtmlRelatedElementKind kind, string selector)
		{
			Kind = kind;
			Selector = selector;
		}

		/// <summary>
		/// True when any of the six bags has a dirty key.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return Data.DirtyKeys.Any() || Css.DirtyKeys.Any() ||
					Attr.DirtyKeys.Any() || Prop.DirtyKeys.Any() || Custom.DirtyKeys.Any() ||
					Classes.DirtyKeys.Any();
			}
		}

		public string GetJqueryMethodCall()
		{
			var name = Kind switch
			{
				HtmlRelatedElementKind.Descendants => "find",
				HtmlRelatedElementKind.Children => "children",
				HtmlRelatedElementKind.Parents => "parent",
				HtmlRelatedElementKind.Ancestors => "parents",
				_ => null,
			};

			if (name == null)
				return null;

			// parent() takes no selector, so Selector is ignored for this kind.
			if (Kind == HtmlRelatedElementKind.Parents)
				return $"{name}()";

			// Example: Kind Children with Selector .item yields children( ) wrapped around the
			// ToJson form of .item; a null selector is sent as an empty string.
			return $"{name}( {_escapeString(Selector)} )";
		}

		private static string _escapeString(string s)
		{
			return (s ?? string.Empty).ToJson();
		}
	}
}
