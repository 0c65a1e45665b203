/*
 * Runs the startup work of an Android Forms activity before the core app takes over, and checks
 * runtime permissions. Initialize tracks progress in an initialization state and hands off to
 * _internalInitialize. That method sets the status bar colour, requests a launcher shortcut once
 * per app version, and copies intent extras, calling-activity details, the link URL and a stored
 * referrer into FormsApplication.Parameters and LinkUrl. It then refreshes translation assets,
 * adds an Android trace listener and may finish a duplicate launcher start. Most steps sit in
 * their own try blocks, so one failure does not stop the rest; CheckStartupPermissions runs
 * separately and requests permissions one after another through nested callbacks.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Concurrent;

using Android.OS;
using Android.App;
using Android.Net;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidX.AppCompat.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Framework;
using ALVITIA.Forms;

using RequestCode = System.Int32;

//using static StandardFunctions;
using static ALVITIA.StandardCollectionExtensions;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Holds the activity it serves and a wrapper captured at construction; every service lookup in
    /// this class goes through that wrapper.
    /// </summary>
    internal class FormsActivityHandlerSplash
    {
        private readonly FormsActivity _activity;
        /// <summary>
        /// Taken from Wrappers.LatestInstance once, when the handler is built, so a later change of
        /// that instance is not seen here.
        /// </summary>
        private readonly Wrapper _wrapper;
        /// <summary>
        /// Preference key in the "prefs" file holding the app version name for which a shortcut was
        /// last requested.
        /// </summary>
        private static readonly string SHORTCUT = "SHORTCUT";

        /// <summary>
        /// Holds the enum's default value until Initialize runs; IsInitialized exposes it
        /// read-only.
        /// </summary>
        private ALVITIA.Standard.InitializationState _is_initialized;

        public FormsActivityHandlerSplash(FormsActivity activity)
        {
            _wrapper = Wrappers.LatestInstance;
            _activity = activity;
        }

        internal ALVITIA.Standard.InitializationState IsInitialized => _is_initialized;

        /// <summary>
        /// Moves the state to Initializing, then to Initialized on success; an exception escaping
        /// _internalInitialize is logged, sets Failed and is rethrown, so callers see both the
        /// exception and the state.
        /// </summary>
        internal void Initialize(Bundle bundle)
        {
            try
            {
                _is_initialized = ALVITIA.Standard.InitializationState.Initializing;

                _internalInitialize(bundle);

                _is_initialized = ALVITIA.Standard.InitializationState.Initialized;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                _is_initialized = ALVITIA.Standard.InitializationState.Failed;

                throw;
            }
        }

        /// <summary>
        /// The steps run in a fixed order because later ones read Parameters written earlier:
        /// extras and calling-activity data feed the composite user name and the token link URL,
        /// and the autosetup check must follow the link URL so it can clear it.
        /// </summary>
        private void _internalInitialize(Bundle bundle)
        {
            Platform.IsForeground = true;

            System.Console.WriteLine("DK_LoadActivity.OnCreate");

            // real work:
            Watcher.Start(typeof(FormsActivityHandlerSplash), "WindowFlags");
            try
            {
                // DrawsSystemBarBackgrounds must be set for SetStatusBarColor to take effect, and
                // both need API 21; any failure leaves the default bar colour.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    _activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                    _activity.Window.SetStatusBarColor(AppStyle.AndroidStatusBarColor.ToAndroid());
                }
            }
            catch
            {
                // ignore
            }
            Watcher.Stop();

            Watcher.Start(typeof(FormsActivityHandlerSplash), "Shortcut");
            try
            {
                // Shortcut requests are limited to API 19 and newer and are skipped when the short
                // app name contains "partner".
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    if (!Platform.ApplicationDetails.AppNameShort.Contains("partner"))
                    {
                        _addShortcut(_activity.GetType());
                    }
                }
            }
            catch
            {
                // ignore
            }
            Watcher.Stop();

            // handle additional parameters and url (we need this information earlier than the core app)
            try
            {
                var parameters = FormsApplication.Parameters;
                var extras = _activity.Intent.Extras;
                if (extras != null)
                {
                    foreach (var key in extras.KeySet())
                    {
                        try
                        {
                            // GetString returns null for a value that is not a string, so the
                            // boxed value's ToString is used instead; a null value is stored as
                            // null.
                            parameters[key] = extras.GetString(key) ?? extras.Get(key)?.ToString();
                        }
                        catch
                        {
                            try
                            {
                                // This second attempt skips GetString; if it also throws, the key
                                // is left out of Parameters.
                                parameters[key] = extras.Get(key)?.ToString();
                            }
                            catch
                            {
                                //ignore
                            }
                        }
                    }
                }

                // some specific additional parameters that we need to get from caller activity
                if (_activity.CallingActivity != null)
                {
                    // Each calling-activity value is read in its own try, and a failure stores the
                    // exception message as the value, so the key is present either way.
                    try
                    {
                        parameters["calling_activity_class"] = _activity.CallingActivity.ClassName;
                    }
                    catch (Exception ex)
                    {
                        parameters["calling_activity_class"] = ex.Message;
                    }

                    try
                    {
                        parameters["calling_activity_package"] = _activity.CallingActivity.PackageName;
                    }
                    catch (Exception ex)
                    {
                        parameters["calling_activity_package"] = ex.Message;
                    }

                    try
                    {
                        var packageInfo = _activity.PackageManager.GetPackageInfo(_activity.CallingActivity.PackageName, PackageInfoFlags.Signatures);
                        if (packageInfo != null)
                        {
                            var signatures = packageInfo.Signatures;
                            // Signatures are converted to strings, sorted and comma-joined, so the
                            // result does not depend on the order the package manager returns
                            // them: "b1" and "a2" give "a2,b1".
                            parameters["calling_activity_signature"] = signatures.Select(s => s.ToCharsString()).OrderBy(s => s).Join(",");
                            parameters["calling_activity_version_name"] = packageInfo.VersionName;
                            parameters["calling_activity_version_code"] = packageInfo.VersionCode.ToString();
                        }
                        else
                        {
                            // Only the signature entry is written here; the version entries keep
                            // any value they already had, such as one copied from the extras.
                            parameters["calling_activity_signature"] = "Package info for " + _activity.CallingActivity.PackageName + " is null";
                        }
                    }
                    catch (Exception ex)
                    {
                        parameters["calling_activity_signature"] = ex.Message;
                        parameters["calling_activity_version_name"] = "";
                        parameters["calling_activity_version_code"] = "";
                    }

                    // Written even when some reads above failed, because a caller was present.
                    parameters["calling_activity_exists"] = "1";
                }
                else
                {
                    // Without a caller every calling-activity key is still written, empty, so
                    // later code can read them without checking whether they exist.
                    parameters["calling_activity_class"] = "";
                    parameters["calling_activity_package"] = "";
                    parameters["calling_activity_signature"] = "";
                    parameters["calling_activity_version_name"] = "";
                    parameters["calling_activity_version_code"] = "";
                    parameters["calling_activity_exists"] = "0";
                }

                // hotfix, backward compatibility: composite username
                if (parameters.ContainsKey("user"))
                {
                    // Missing keys default to empty strings: user "A", user_role "B", user_company
                    // "C" give user_name "a@b@c", and with no user_role the result is "a@@c". An
                    // empty user leaves user_name untouched.
                    var user_role = parameters.Get("user_role", "") ?? "";
                    var user_company = parameters.Get("user_company", "") ?? "";
                    var user = parameters.Get("user", "") ?? "";

                    if (!string.IsNullOrEmpty(user))
                    {
                        parameters["user_name"] = $"{user}@{user_role}@{user_company}".ToLower();
                    }
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                var parameters = FormsApplication.Parameters;
                // The intent's data URI as a string, or null when the intent or its data is
                // absent.
                FormsApplication.LinkUrl = _activity.Intent?.Data?.ToString();

                if (parameters.ContainsKey("token"))
                {
                    // A token replaces the URI with a query string built from every parameter,
                    // including the calling_activity_* entries added above: token "x" and user "A"
                    // give "?token=x&user=A" plus the other pairs, in the dictionary's enumeration
                    // order.
                    FormsApplication.LinkUrl = "?" + parameters.Select(kvp => $"{kvp.Key}={kvp.Value}").Join("&");
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                // disable 'connect-url' if auto-setup is present
                if (FormsApplication.Parameters.ContainsKey("autosetup"))
                {
                    // Runs after the link URL is set, so autosetup overrides both the intent URI
                    // and the token query string.
                    FormsApplication.LinkUrl = "";
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                var p = FormsApplication.Parameters;

                // A referrer passed in the intent takes precedence; otherwise it is read from
                // referrer.txt in the app's files directory, and a missing file throws and is
                // ignored, leaving no entry.
                if (!p.ContainsKey("referrer"))
                {
                    var path = System.IO.Path.Combine(_activity.FilesDir.AbsolutePath, "referrer.txt");
                    p["referrer"] = System.IO.File.ReadAllText(path);
                }
            }
            catch
            {
                // ignore
            }

            // handle translation files
            try
            {
                Watcher.Start(typeof(FormsActivityHandlerSplash), "ExtractTranslationAssets1");
                // Assets are extracted when none exist yet or when newer ones are available;
                // otherwise the existing files are kept.
                if (!_wrapper.Get<ITranslationAssetService>().CheckTranslationAssetsExist())
                {
                    _wrapper.Get<ITranslationAssetService>().ExtractTranslationAssets();
                }
                else if (_wrapper.Get<ITranslationAssetService>().CheckNewerTranslationAssetsAvailable())
                {
                    _wrapper.Get<ITranslationAssetService>().ExtractTranslationAssets();
                }
                Watcher.Stop();


                // The .po files are loaded natively only when the registered translation service
                // is a NativeTranslationService; with any other service type the call is skipped.
                Watcher.Start(typeof(FormsActivityHandlerSplash), "LoadPoFilesNative1");
                (_wrapper.Get<ALVITIA.Standard.Services.ITranslationService>() as NativeTranslationService)?.LoadPoFilesNative();
                Watcher.Stop();
            }
            catch
            {
                // ignore
            }

            // add listener (catching/redirecting exceptions that are normally sent to Trace)
            Watcher.Start(typeof(FormsActivityHandlerSplash), "DK_Android_TraceListener");
            // Unlike the other steps this one has no try block, so an exception here reaches
            // Initialize and marks initialization as Failed.
            Trace.Listeners.Add(new TraceListenerAndroid());
            Watcher.Stop();

            try
            {
                // An ACTION_MAIN start into a task that already has a root activity closes this
                // activity at once, leaving the existing task as it is.
                if (!_activity.IsTaskRoot
                    && _activity.Intent.Action is var v && System.Object.Equals(v, Intent.ActionMain))
                {
                    _activity.Finish();
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Posts the dialog to the main thread and shows it on Platform.Android.CurrentActivity,
        /// which need not be _activity; the OK button only dismisses it.
        /// </summary>
        internal void _showPermissionErrorDialog(string text)
        {
            MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
            {
                new AndroidX.AppCompat.App.AlertDialog.Builder(Platform.Android.CurrentActivity)
                    .SetPositiveButton("OK", (sender, args) =>
                    {
                    })
                    .SetMessage(text)
                    .SetTitle("Error")
                    .Show();

            });
        }

        /// <summary>
        /// Requests storage write, camera, phone and Bluetooth in turn, each only after the
        /// previous callback reports Granted. A denial of any of the first three logs, shows an
        /// error dialog and calls callback_failure, ending the chain; a Bluetooth denial is only
        /// logged and callback_success still runs. Each path through the chain ends in exactly one
        /// of the two callbacks.
        /// </summary>
        public void CheckStartupPermissions(Action callback_success, Action callback_failure)
        {
            global::ALVITIA.Forms.Permissions.RequestThreaded<global::ALVITIA.Forms.Permissions.StorageWrite>(_wrapper, (PermissionStatus status) =>
            {
                if (status != PermissionStatus.Granted)
                {
                    Log.Fatal("CheckStartupPermissions: Could not get permission StorageWrite");

                    _showPermissionErrorDialog("The app cannot be started without write access to the external storage. ");

                    callback_failure();
                }
                else
                {
                    global::ALVITIA.Forms.Permissions.RequestThreaded<global::ALVITIA.Forms.Permissions.Camera>(_wrapper, (PermissionStatus c) =>
                    {
                        if (c != PermissionStatus.Granted)
                        {
                            Log.Fatal("CheckStartupPermissions: Could not get permission Camera");

                            _showPermissionErrorDialog("The app cannot be started without camera access.");

                            callback_failure();
                        }
                        else
                        {
                            global::ALVITIA.Forms.Permissions.RequestThreaded<global::ALVITIA.Forms.Permissions.Phone>(_wrapper, (PermissionStatus p) =>
                            {
                                if (p != PermissionStatus.Granted)
                                {
                                    Log.Fatal("CheckStartupPermissions: Could not get permission Phone");

                                    _showPermissionErrorDialog("For security reasons, the app cannot be started without access to the IMEI of this device.");

                                    callback_failure();
                                }
                                else
                                {
                                    global::ALVITIA.Forms.Permissions.RequestThreaded<global::ALVITIA.Forms.Permissions.Bluetooth>(_wrapper, (PermissionStatus b) =>
                                    {
                                        if (b != PermissionStatus.Granted)
                                        {
                                            Log.Fatal("CheckStartupPermissions: Could not get permission Bluetooth");

                                            // failed, but we still keep going                                            
                                        }

                                        callback_success();
                                    });
                                }
                            });
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Requests the shortcut at most once per app version by comparing the version name stored
        /// under SHORTCUT with the current one: on first run the stored "" differs from any version
        /// name, so the broadcast is sent and the name stored, and a later start with the same name
        /// sends nothing.
        /// </summary>
        private void _addShortcut(Type typeMainActivity)
        {
            ISharedPreferences prefs = _activity.GetSharedPreferences("prefs", FileCreationMode.Private);
            string prevVersionName = prefs.GetString(SHORTCUT, "");

            if (prevVersionName != Platform.MSBuild.AppVersionName)
            {
                var shortcutIntent = new Intent(_activity, typeMainActivity);
                // The shortcut opens the given activity type with ACTION_MAIN.
                shortcutIntent.SetAction("android.intent.action.MAIN");
                var iconResource = Intent.ShortcutIconResource.FromContext(_activity, FrameworkMainApplication.IconResource);
                var intent = new Intent();
                intent.PutExtra(Intent.ExtraShortcutIntent, shortcutIntent);
                intent.PutExtra(Intent.ExtraShortcutName, BuildConfig.Instance.AppTitleLong);
                intent.PutExtra(Intent.ExtraShortcutIconResource, iconResource);
                // The "duplicate" extra set to false asks the launcher not to add a second
                // shortcut with the same name.
                intent.PutExtra("duplicate", false);
                intent.SetAction("com.android.launcher.action.INSTALL_SHORTCUT");
                _activity.SendBroadcast(intent);

                var edit = prefs.Edit();
                edit.PutString(SHORTCUT, Platform.MSBuild.AppVersionName);
                // Apply writes the preference asynchronously; the version is stored once the
                // broadcast is sent, whether or not the launcher acted on it.
                edit.Apply();
            }
        }
    }
}
