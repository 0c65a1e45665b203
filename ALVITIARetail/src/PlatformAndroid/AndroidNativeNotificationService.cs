/*
 * Shows and hides Android system notifications for notification templates, keyed by the template's
 * native id so a later hide cancels the same notification. The static Context must be set before
 * either call; both return false instead of throwing when it is missing or any step fails. Show
 * adapts the builder to the running API level: expanded text, icon colour and a notification
 * channel are added only where the platform supports them.
 */
using Android.App;
using Android.OS;
using ALVITIA.Forms;
using System;

namespace ALVITIA.PlatformAndroid
{
	public class AndroidNativeNotificationService : BaseService, INativeNotificationService
	{
		public static Android.Content.Context Context;

		bool INativeNotificationService.EnsureHideNotification(INotificationTemplate template)
		{
			if (Context == null)
			{
				"Hiding notification: Context is null!".Fatal();

				return false;
			}

			try
			{
				var notificationManager = (NotificationManager)Context.GetSystemService(Android.Content.Context.NotificationService);
				notificationManager.Cancel(template.GetNotificationNativeId());

				$"Hide notification: {template}".Information();

				return true;
			}
			catch (Exception threadEx)
			{
				$"Error while hiding notification: {template} {threadEx}".Fatal();

				return false;
			}
		}

		bool INativeNotificationService.EnsureShowNotification(INotificationTemplate template)
		{
			if (Context == null)
			{
				"Displaying notification: Context is null!".Fatal();

				return false;
			}

			try
			{
				$"Displaying notification: {template}".Information();

				var resultIntent = new Android.Content.Intent(Context, FrameworkMainApplication.MainActivity);
				// The native id doubles as the pending intent request code, so each notification
				// gets its own intent; OneShot lets it be used once.
				PendingIntent resultPendingIntent = PendingIntent.GetActivity(Context, template.GetNotificationNativeId(), resultIntent, PendingIntentFlags.OneShot);

				var builder = new Notification.Builder(Context)
					.SetContentTitle(template.GetNotificationNativeTitle() ?? string.Empty)
					.SetContentText(template.GetNotificationNativeText() ?? string.Empty);

				if (template.IsNotificationHighPriority())
				{
					// Priority 2 is Android's maximum notification priority.
					builder = builder
						.SetPriority(2)
						.SetVibrate(new long[] { });
				}

				if ((int)Build.VERSION.SdkInt >= 16)
				{
					// Lets the full text show when the notification is expanded.
					builder = builder.SetStyle(new Notification.BigTextStyle().BigText(template.GetNotificationNativeText() ?? string.Empty));
				}

				if ((int)Build.VERSION.SdkInt >= 21)
				{
					builder = builder
						.SetSmallIcon(FrameworkMainApplication.IconResource)
						.SetColor(global::Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(ALVITIA.Framework.AppStyle.AndroidNotificationIconColor));
				}
				else
				{
					builder = builder.SetSmallIcon(FrameworkMainApplication.IconResource);
				}

				var n = (NotificationManager)Context.GetSystemService(Android.Content.Context.NotificationService);
				if ((int)Build.VERSION.SdkInt >= 26)
				{
					// From API 26 a channel is required; creating an existing channel again does
					// not change it, so this runs on every show.
					var channel = new NotificationChannel("DK_CHANNEL", Platform.ApplicationDetails.AppTitleLong, NotificationImportance.High);
					n.CreateNotificationChannel(channel);
					builder = builder.SetChannelId("DK_CHANNEL");
				}

				Notification notification;

				if ((int)Build.VERSION.SdkInt < 16)
				{
					notification = builder.Notification;
				}
				else
				{
					notification = builder.Build();
				}

				// Posting with an id already in use replaces that notification.
				n.Notify(template.GetNotificationNativeId(), notification);

				$"Displayed notification: {template}".Information();

				return true;
			}
			catch (Exception threadEx)
			{
				$"Error while displaying notification: {template} {threadEx}".Fatal();

				return false;
			}
		}
	}
}
