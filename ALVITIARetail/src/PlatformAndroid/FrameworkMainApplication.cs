using System;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ALVITIA;
using Android.App;

namespace ALVITIA.PlatformAndroid
{
	public abstract class FrameworkMainApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
	{
		#region Instance Variables
		public static int IconResource { get; protected set; }
		public static Type MainActivity { get; protected set; }
		#endregion

		#region Constructors
		protected FrameworkMainApplication()
		{
			// Run the Entry Point...this must be the first thing that happens, since the App Framework needs to be
			// part of the ALVITIA Framework before anything else can takeover.
			EntryPoint.Start();
		}

		/// <summary>
		/// The Android runtime uses this constructor when wrapping an existing Java instance.
		/// </summary>
		protected FrameworkMainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
		{
			// Run the Entry Point...this must be the first thing that happens, since the App Framework needs to be
			// part of the ALVITIA Framework before anything else can takeover.
			EntryPoint.Start();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// EntryPoint.Start runs here and in the constructor, so it is called twice per instance.
		/// </summary>
		public override void OnCreate()
		{
			base.OnCreate();

			// OnCreate runs before any activity exists, so every activity's Created event reaches
			// the handlers below.
			RegisterActivityLifecycleCallbacks(this);

			// Run the Entry Point...doing it again in case somehow it got forgotten
			EntryPoint.Start();

			// The application context outlives every activity, so the service can hold it.
			AndroidNativeNotificationService.Context = this;

			AndroidCrashHandler.Initialize();

			// Lets AppCompat load vector drawables from resources on older Android versions.
			AndroidX.AppCompat.App.AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
		}

		public override void OnTerminate()
		{
			base.OnTerminate();

			UnregisterActivityLifecycleCallbacks(this);
		}
		#endregion

		#region IActivityLifecycleCallbacks Methods
		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			// CurrentActivity changes only on Created, Started, Resumed and Paused; Stopped,
			// SaveInstanceState and Destroyed leave it on the last such activity.
			global::Platform.Android.CurrentActivity = activity;
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Created);
		}

		public void OnActivityDestroyed(Activity activity)
		{
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Destroyed);
		}

		public void OnActivityPaused(Activity activity)
		{
			global::Platform.Android.CurrentActivity = activity;
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Paused);
		}

		public void OnActivityResumed(Activity activity)
		{
			global::Platform.Android.CurrentActivity = activity;
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Resumed);
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.SaveInstanceState);
		}

		public void OnActivityStarted(Activity activity)
		{
			global::Platform.Android.CurrentActivity = activity;
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Started);
		}

		public void OnActivityStopped(Activity activity)
		{
			global::Platform.Android.SendActivityStateChanged(activity, ActivityState.Stopped);
		}
		#endregion
	}
}
