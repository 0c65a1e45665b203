using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using ALVITIA.Standard;
using ALVITIA.AppFramework;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Logging;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Locations;
using Android.Views;
using Android.Content.PM;
using Xamarin.Forms;
using Android.Runtime;

namespace ALVITIA.PlatformAndroid
{
	public abstract class FormsActivity : FormsAppCompatActivity2, IRootPageNativeContext
	{
		/// <summary>
		/// Request codes identify which result OnActivityResult is handling, and they must differ
		/// from each other.
		/// </summary>
		public static readonly int ACTIVITY_REQUEST_CHECK_SETTINGS = 23923;
        public static readonly int ACTIVITY_REQUEST_ENABLE_GPS = 23924;
		/// <summary>
		/// Set once per process in the static constructor, so activity recreation does not reset
		/// the seven-hour count in OnPause.
		/// </summary>
		private static readonly DateTime StartTime;

        static FormsActivity()
        {
            StartTime = DateTime.UtcNow;

            // Set in the static constructor so it is in effect before any activity inflates
            // resources.
            global::AndroidX.AppCompat.App.AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }

		private readonly FormsActivityHandlerSplash _handler_splash;
		private readonly FormsActivityHandlerMain _handler_main;

		// hold on to the bundle because the ios class does not have back refs to the app delegate's properties.
		private Bundle _bundle;
		
		private static bool _has_hardware_keyboard_attached = false;
		internal static bool InternalHasHardwareKeyboardAttached ()
		{
			return _has_hardware_keyboard_attached;
		}//InternalHasHardwareKeyboardAttached

		private Logging.SleepWakeStatusThread _sleep_wake_status_thread = null;

		public FormsActivity()
		{
			_handler_splash = new FormsActivityHandlerSplash (this);
			_handler_main = new FormsActivityHandlerMain (this);

			GlobalReferenceTracking.CheckIfShouldEnable (this);
		}//ctor

        #region Methods: OnCreate - eg: Invoked after done loading app resources - eg: layout files

		protected override void OnCreate (Bundle bundle)
		{
			// store the bundle for use later.
			_bundle = bundle;

			base.OnCreate (bundle);

			Configuration config = Resources.Configuration;

			Log.Information(string.Format("Keyboard: {0}", config.Keyboard));
			Log.Information(string.Format("KeyboardHidden: {0}", config.KeyboardHidden));
			Log.Information(string.Format("HardKeyboardHidden: {0}", config.HardKeyboardHidden));

			this._updateHasHardwareKeyboard (config);
		}//OnCreate

		private void _updateHasHardwareKeyboard(Configuration config)
		{
			// Counts as attached if the device reports any keys, or if a hardware keyboard is
			// currently exposed.
			_has_hardware_keyboard_attached = config.Keyboard != KeyboardType.Nokeys || config.HardKeyboardHidden == HardKeyboardHidden.No;
		}//_updateHasHardwareKeyboard

        #endregion

		protected override void OnResume ()
		{
			base.OnResume ();

			global::Platform.IsForeground = true;

			// perform preparation for program start
			// when starting straight into a map view activity.
			EntryPoint.Start ();

			// Stops the previous thread first so only one status thread runs after repeated
			// resumes.
			if (_sleep_wake_status_thread != null)
				_sleep_wake_status_thread.Stop ();

			_sleep_wake_status_thread = Logging.SleepWakeStatusThread.Start ("FOREGROUND");

			AndroidCrashHandler.DisplayCrashReport();

			Configuration config = Resources.Configuration;
			
			Log.Information(string.Format("Keyboard: {0}", config.Keyboard));
			Log.Information(string.Format("KeyboardHidden: {0}", config.KeyboardHidden));
			Log.Information(string.Format("HardKeyboardHidden: {0}", config.HardKeyboardHidden));
			
			this._updateHasHardwareKeyboard (config);

			StartupPerformance.Add(GetType().Name + ": OnResume: before setup alarm");

			AlarmReceiver.SetupAlarm(this, 60);

			// setup native notification context.  this is required for appcompat v7 support (used to be native notifications only supported by api 11+).
			AndroidNativeNotificationService.Context = this;

			try
			{
				// initialize splash handler.  during the initialization it will run startup checks before allowing the handler to
				// to finish initialization.  once initialization is completed, the _handler_main handler will be initialized.
				if (_handler_splash.IsInitialized != InitializationState.Initialized)
				{	
					StartupPerformance.Add(GetType().Name + ": OnResume: _handler_splash before");

					_handler_splash.Initialize(_bundle);

					StartupPerformance.Add(GetType().Name + ": OnResume: _handler_splash after");
				}//if

				// if the main handler is initalized, then this is a "resume" call.
				// otherwise the main handler is initialized once the startup permissions are checked.
				if (_handler_main.IsInitialized == InitializationState.Initialized)
				{	
					_handler_main.HandleResume();
				}//if
				else
				{
					StartupPerformance.Add(GetType().Name + ": OnResume: _handler_main check permissions");

					_handler_splash.CheckStartupPermissions(
						delegate()
						{
							StartupPerformance.Add(GetType().Name + ": OnResume: _handler_main before");

							// be sure to use _bundle instead of bundle
							_handler_main.Initialize(_bundle);

							StartupPerformance.Add(GetType().Name + ": OnResume: _handler_main after");

							if (_handler_main.IsInitialized == InitializationState.Initialized)
							{	
								_handler_main.HandleResume();
							}//if
						}
						, delegate()
						{
						});
				}//else
			}//try
			catch (System.Exception exc) 
			{
				try
				{
					// report fatal error
					Log.Fatal (string.Format ("Could not start activity: {0}", exc));	
					
					// this attempts to restart the activity
					PendingIntent intent = PendingIntent.GetActivity (this, 123456, new Intent (this, this.Class), PendingIntentFlags.CancelCurrent);
					
					AlarmManager manager = (AlarmManager)this.GetSystemService (Context.AlarmService);

					// Fires 500 ms from now, after this process has gone, and relaunches this same
					// activity class.
					manager.Set (AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis () + 500, intent); 
					
					try
					{
						// get rid of this
						this.FinishAffinity(); 
					}//try
					catch (System.Exception)
					{
					}//catch
					
					Java.Lang.JavaSystem.Exit(0);
					
					// this really kills the application
					System.Environment.Exit(0);
				}//try
				catch (System.Exception exc2)
				{
					// report fatal error
					Log.Fatal (string.Format ("Could not restart app after activity: {0}", exc2));	
				}//catch
			}//catch
		}//OnResume

		protected override void OnPause ()
		{
			global::Platform.IsForeground = false;

			if (_sleep_wake_status_thread != null)
				_sleep_wake_status_thread.Stop ();

			// check to see if the app has been running more than 7 hours.  if so, close it
			// so phone will allow new initial datasync.
			// this is only an issue for stores that keep the application open for days.
			TimeSpan span = DateTime.UtcNow - StartTime;

			// Strict comparison against whole hours, so 7h01m gives 7.02 and closes, while exactly
			// 7h does not. The check runs only on pause, so the app never closes while in use. On
			// close, base.OnPause is never reached because the process exits first.
			if (span.TotalHours > 7)
			{
				try
				{
					// get rid of this
					this.FinishAffinity(); 
				}//try
				catch (System.Exception)
				{
				}//catch
				
				Java.Lang.JavaSystem.Exit(0);
				
				// this really kills the application
				System.Environment.Exit(0);
			}//if

			// Pause is forwarded only once the main handler has finished initializing.
			if (_handler_main.IsInitialized == InitializationState.Initialized)
				_handler_main.HandlePause ();

			base.OnPause ();
		}//OnPause
		
		#region Methods - permission related
		public override void OnRequestPermissionsResult (int request_code, string[] permissions, Permission[] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(request_code, permissions, grantResults);
		}//OnRequestPermissionsResult
		#endregion
		
		#region Methods - OnActivityResult - eg: receives scanner broadcasts + other
		protected override void OnActivityResult (int request_code, Result result_code, Intent data)
		{
			base.OnActivityResult (request_code, result_code, data);
			
			if (request_code == ACTIVITY_REQUEST_CHECK_SETTINGS)
			{
				switch (result_code)
				{
					case Result.Ok:
					{
						break;
					}//Result.Ok
						
					// Only a cancelled settings check opens location settings. Ok needs no action,
					// and other result codes are ignored.
					case Result.Canceled:
					{
						// Show Change Location Settings screen here //For now show the gps setting 
						Intent local_intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
						
						StartActivityForResult(local_intent, ACTIVITY_REQUEST_ENABLE_GPS);
						
						break;
					}//Result.Canceled
				}//switch				
			}
			else if (request_code == ACTIVITY_REQUEST_ENABLE_GPS)
			{
				LocationManager locationManager = (LocationManager) GetSystemService (Context.LocationService);
				
				// The result code is ignored here. The GPS provider is queried directly, and
				// settings reopen on every return until GPS is on.
				if (!locationManager.IsProviderEnabled (LocationManager.GpsProvider)) {
					//still gps is not enabled show the turn on gps window again. User Has to enable it else he cant use it
					
					Intent local_intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
					
					StartActivityForResult(local_intent, ACTIVITY_REQUEST_ENABLE_GPS);
					
				}//if				
			}//else
		}//OnActivityResult
		#endregion
		
		#region Methods - OnNewIntent - eg: useful for receiving a broadcast intent when setting a pending intent broadcast
		protected override void OnNewIntent (Intent intent)
		{
			base.OnNewIntent (intent);

			if (_handler_main.IsInitialized == InitializationState.Initialized)
				_handler_main.HandleNewIntent (intent);
		}//OnNewIntent
		#endregion

		public override bool DispatchKeyEvent(KeyEvent e)
		{
			if (_handler_main.IsInitialized == InitializationState.Initialized)
			{
				// The main handler gets the first chance at every key event, and returning true
				// consumes it.
				if (_handler_main.TryHandleKeyEvent (e))
				{
					return true;
				}//if
			}//if

			// An exception from the base dispatch is logged and the key is reported as handled, so
			// it does not propagate out of the event.
			try
			{
				return base.DispatchKeyEvent(e);
			}//try
			catch(Exception exc)
			{
				Log.Fatal (exc);
				return true;
			}//catch
		}//DispatchKeyEvent

		#region Methods - AttachBaseContext + OnConfigurationChanged
        protected override void AttachBaseContext(Context base_context)
		{
			// A copy is used so the base context's configuration stays unchanged. Forcing
			// FontScale to 1.0 makes the system font-size setting have no effect on this activity.
			Configuration override_configuration = new Configuration(base_context.Resources.Configuration);
			
			override_configuration.FontScale = 1.0f;
			
			Context new_context = base_context.CreateConfigurationContext(override_configuration);
			
			base.AttachBaseContext(new_context);
		}//AttachBaseContext
		
		public override void OnConfigurationChanged (Configuration config)
		{
			base.OnConfigurationChanged(config);

			Log.Information(string.Format("Keyboard: {0}", config.Keyboard));
			Log.Information(string.Format("KeyboardHidden: {0}", config.KeyboardHidden));
			Log.Information(string.Format("HardKeyboardHidden: {0}", config.HardKeyboardHidden));

			this._updateHasHardwareKeyboard (config);

			try
			{
				System.Action action = new System.Action (
					delegate
					{
						if (config.Orientation == global::Android.Content.Res.Orientation.Portrait)
							RootPageControl.FirstInstance?.SetDeviceOrientation (DeviceOrientation.Portrait, TimeSpan.FromMilliseconds(800));
						else if (config.Orientation == global::Android.Content.Res.Orientation.Landscape)
							RootPageControl.FirstInstance?.SetDeviceOrientation (DeviceOrientation.Landscape, TimeSpan.FromMilliseconds(800));
					});

				// Posted to the UI thread because the root page is a Forms control. Orientations
				// other than portrait or landscape leave it unchanged.
				Device.BeginInvokeOnMainThread(action);
			}//try
			catch(Exception exc)
			{
				Log.Warning (exc);
			}//catch
		}//OnConfigurationChanged
		#endregion

		void IRootPageNativeContext.LockScreenOrientation (DeviceOrientation value)
		{
			// Any other value keeps the orientation already requested.
			ScreenOrientation requested_orientation = this.RequestedOrientation;

			Display display = (Android.Runtime.Extensions.JavaCast<IWindowManager>(GetSystemService(Context.WindowService))).DefaultDisplay;

			SurfaceOrientation rotation = display.Rotation;
  
			switch (value)
			{
				case DeviceOrientation.Portrait:
				{
					requested_orientation = ScreenOrientation.Portrait;
					break;
				}//DeviceOrientation.Portrait

				case DeviceOrientation.Landscape:
				{
					// Rotation270 maps to reverse landscape so the lock keeps the screen on its
					// current side. Every other rotation, including portrait ones, maps to normal
					// landscape.
					if (rotation == SurfaceOrientation.Rotation270)
					{
						requested_orientation = ScreenOrientation.ReverseLandscape;
					}//if
					else
					{
						requested_orientation = ScreenOrientation.Landscape;
					}//else

					break;
				}//Landscape
			}//switch

			this.RequestedOrientation = requested_orientation;
		}//LockScreenOrientation

		void IRootPageNativeContext.UnlockScreenOrientation()
		{
			// Unspecified hands orientation back to the system.
			this.RequestedOrientation = ScreenOrientation.Unspecified;
		}//UnlockScreenOrientation

        public void IncludeServicePointManager () {
            ServicePointManager.EnableDnsRoundRobin = true;
            var handler = new Xamarin.Android.Net.AndroidClientHandler();
            var connections = ServicePointManager.DefaultConnectionLimit;
            var initialText = connections.ToString () ?? "";
            System.Console.WriteLine(initialText);
        }//IncludeServicePointManager

        public static bool Validator(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

		Wrapper IRootPageNativeContext.GetWrapper()
		{
			return EntryPoint.Wrapper;
		}//GetWrapper

		Rectangle IRootPageNativeContext.GetWindowBounds ()
		{
			global::Android.Util.DisplayMetrics metrics = global::Android.Content.Res.Resources.System.DisplayMetrics;

			// Pixels divided by density give density-independent units, truncated. For example,
			// 1080 px at density 2.75 gives 392.
			return new Rectangle (0, 0, (int)(metrics.WidthPixels / metrics.Density), (int)(metrics.HeightPixels / metrics.Density));
		}//GetWindowBounds

		internal void LoadApplication ()
		{
			LoadApplication (new FormsApp(this));
			EntryPoint.Wrapper.SendAfterAppStart ();
		}//LoadApplication
	}//FormsActivity
}//ALVITIA.PlatformAndroid
