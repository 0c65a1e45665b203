using System;
using System.Dynamic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The body of a collapsible group: it represents the components that will
	/// be collapsed when the header is clicked.
	/// </summary>
	public class CollapseBody : ResponsiveTable, ICollapsibleControl
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public CollapseBody(IWindowContext window_context) : base(window_context)
		{
			Spacing = 10;
			Padding = new Thickness(0, 0, 0, 30);
		}

		/// <summary>
		/// Forwards to the nearest enclosing CollapseGroup. With none above this body, nothing
		/// happens.
		/// </summary>
		public async Task SetIsCollapsedAsync(bool value)
		{
			var cg = _findParentCollapseGroup();
			if (cg != null) await cg.SetIsCollapsedAsync(value);
		}

		private CollapseGroup _findParentCollapseGroup()
		{
			// The walk starts at this element itself and follows Parent up to the root.
			for (Element e = this; e != null; e = e.Parent)
			{
				if (e is CollapseGroup cg) return cg;
			}
			return null;
		}


		#endregion
	}
}
