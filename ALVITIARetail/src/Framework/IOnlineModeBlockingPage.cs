/*
 * Lets a page answer, through one boolean query, whether it currently blocks online mode.
 */
using System;
using System.Web;
using Xamarin.Forms;
using ALVITIA.Framework;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using XView = Xamarin.Forms.View;
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	public interface IOnlineModeBlockingPage {
		bool IsBlockingOnlineMode();
	}
}
