/*
 * Shows the shop's POS tool list for picking one, and reports a tapped record to subscribers of
 * PostoolSelected instead of opening a page for it. Both the view and custom actions send the
 * item's model to SendSelected, then return false with null page outputs. The New button is
 * hidden, and every loaded item has custom icons turned off.
 */
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.DeviceScanners;
using ALVITIA.Error;
using ALVITIA.Framework;
using ALVITIA.Localization;
using ALVITIA.Services;
using ALVITIA.Forms;
using ALVITIA.Forms.ItemEngine;
using ALVITIA.Forms.ItemEngine.Context;
using ALVITIA.Services.Interface;
using ALVITIA.Services.SpecialAction;
using ALVITIA.Services.TaskQueue;
using ALVITIA.Time;
using ALVITIA.Utility;
using ALVITIA.Models;
using ALVITIA.Network.WebExtensions;
using ALVITIA.Network;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Retail
{

	public class PostoolSelectPage : PostoolListPage
	{
		/// <summary>
		/// Raised with the chosen model; if nothing subscribes, a selection has no effect.
		/// </summary>
		public EventHandler<PostoolModel> PostoolSelected;

		public PostoolSelectPage( IWindowContext window_context, ShopModel shop ) :
			base( window_context, shop )
		{
		}

		protected override bool _shouldShowButtonNew()
		{
			return false;
		}

		protected override bool _viewValue( Item item, out Type page_type, out Func<BasePageControl> page_func )
		{
			var pi = item as TableItem<PostoolModel>;
			// Items that are not TableItem<PostoolModel>, or whose payload is null, raise nothing.
			if ( pi?.Payload != null )
			{
				SendSelected( pi.Payload );
			}

			page_type = null;
			page_func = null;

			return false;
		}

		/// <summary>
		/// The action type is ignored, so every custom action acts as a selection.
		/// </summary>
		protected override bool _customValue( string type, Item item, out Type page_type, out Func<BasePageControl> page_func )
		{
			var pi = item as TableItem<PostoolModel>;
			if ( pi?.Payload != null )
			{
				SendSelected( pi.Payload );
			}

			page_type = null;
			page_func = null;

			return false;
		}

		private void SendSelected( PostoolModel postool )
		{
			PostoolSelected?.Invoke( this, postool );
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync( )
		{
			var list = await base._updateListInternalAsync();

			// This runs after the base has built the list, so the flag is set on each item it
			// returned.
			foreach ( var i in list )
			{
				i.SetParam( ItemLayout.DisableCustomIconsFlag, true );
			}

			return list;
		}
	}

}
