using System;
using System.Web;
using Xamarin.Forms;
using ALVITIA.Framework;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using ALog = Android.Util.Log;
using AUri = Android.Net.Uri;
using AScrollView = Android.Widget.ScrollView;
using AButton = Android.Widget.Button;
using Android.Content;
using Android.Views;
using XView = Xamarin.Forms.View;
using AView = Android.Views.View;
using AImageView = Android.Widget.ImageView;
using ALinearLayout = Android.Widget.LinearLayout;
using AndroidX.Core.View;
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Standard;
using static ALVITIA.Android.App;
using static ALVITIA.Framework.Log;

namespace ALVITIA.Framework {
	/// <summary>
	/// Pages that return true from IsBlockingOnlineMode block online mode.
	/// </summary>
	public interface IOnlineModeBlockingPage {
		bool IsBlockingOnlineMode();
	}
}
