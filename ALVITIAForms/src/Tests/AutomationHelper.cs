/*
 * Gives Xamarin.Forms elements test identifiers and keeps per-option metadata in each option's
 * Params map under reserved double-underscore keys. FixAutomationId fills a missing AutomationId,
 * and the other methods are get/set pairs that each work over one key.
 */
using System;
using Xamarin.Forms;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using ALVITIA.Forms;

namespace ALVITIA.Tests
{
	public static class AutomationHelper
	{
		/// <summary>
		/// Holds the next number to hand out for each type name; it is static, so numbering
		/// continues across every tree built in the process.
		/// </summary>
		private static readonly ConcurrentDictionary<string, long> _mapTypeCount = new ConcurrentDictionary<string, long>();

		public static void FixAutomationId(this Element e)
		{
			if (string.IsNullOrEmpty(e.AutomationId))
			{
				if (string.IsNullOrEmpty(e.StyleId))
				{
					var tn = e.GetType().Name;
					// Example: if Get returns 3 for the type name Label, the element gets Label_3
					// and the map then holds 4.
					var count = _mapTypeCount.Get(tn, 1);
					_mapTypeCount[tn] = count + 1;

					e.AutomationId = tn + "_" + count;
				}
				else
				{
					e.AutomationId = e.StyleId;
				}
			}
		}

		public static string GetAutomationId(this Option o)
		{
			return o.Params["__automation_id"] as string;
		}

		public static void SetAutomationId(this Option o, string value)
		{
			o.Params["__automation_id"] = value;
		}

		public static Guid GetGuid(this Option o)
		{
			return (Guid)o.Params["__guid"];
		}

		public static void SetGuid(this Option o, Guid value)
		{
			o.Params["__guid"] = value;
		}

		public static IOptionListControl GetListControl(this Option o)
		{
			// Returns null when the stored entry is not a WeakReference or when its control has
			// been collected.
			return (o.Params["__IOptionListControl"] as WeakReference)?.Target as IOptionListControl;
		}

		public static void SetListControl(this Option o, IOptionListControl value)
		{
			// The control is held weakly, so the option does not keep it alive.
			o.Params["__IOptionListControl"] = new WeakReference(value);
		}

		public static bool GetIsOpen(this SelectBox selectbox)
		{
			return (string)selectbox.Params.Value["__IsOpen"] == "1";
		}

		public static void SetIsOpen(this SelectBox selectbox, bool value)
		{
			selectbox.Params.Value["__IsOpen"] = (value ? "1" : "0");
		}
	}
}
