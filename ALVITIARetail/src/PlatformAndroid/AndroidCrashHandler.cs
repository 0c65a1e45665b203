/*
 * Captures fatal exceptions from the app domain, unobserved tasks and the Android runtime into one
 * Fatal.log in the personal folder, then shows that log on a later start. Initialize must run
 * early to attach the three handlers, which all funnel into LogUnhandledException; it overwrites
 * the file, so only the latest crash survives. DisplayCrashReport reads it back, skips some known
 * traces, shows a dialog, and deletes the file only when the user closes the report.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Environment = System.Environment;

namespace ALVITIA.PlatformAndroid
{
	public static class AndroidCrashHandler
	{
		static readonly string errorFileName = "Fatal.log";

		public static void Initialize()
		{
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
			AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
		}

		static void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
			LogUnhandledException("Unhandled Exception Raiser", e.Exception);
			// Marking the throwable handled keeps the Android runtime from treating it as
			// unhandled.
			e.Handled = true;
		}

		static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			LogUnhandledException("Unobserved Task", e.Exception);
		}

		static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception fixed_exception = null;

			if (e.ExceptionObject is Exception)
			{
				fixed_exception = e.ExceptionObject as Exception;
			}
			else
			{
				// A thrown object that is not an Exception is wrapped, so the log always gets an
				// Exception carrying its text.
				fixed_exception = new Exception("Missing Exception: exception object is: " + (e.ExceptionObject?.ToString() ?? "null"));
			}

			LogUnhandledException("Unhandled Exception", fixed_exception);
		}

		internal static void LogUnhandledException(Exception exception)
		{
			LogUnhandledException("No title", exception);
		}

		internal static void LogUnhandledException(string title, Exception exception)
		{
			string stackTrace = string.Empty;

			try
			{
				var fullErrorFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), errorFileName);
				// The same text goes to the file and, below, to the Fatal log; if building it
				// throws, stackTrace stays empty and the raw exception text is logged instead.
				stackTrace = $"Time (UTC): {DateTime.UtcNow}\r\n\r\nError: {title}\r\n\r\n{exception.ToString()}";

				// avoid lockouts
				try
				{
					// Write error log
					File.WriteAllText(fullErrorFilePath, stackTrace);
				}
				catch
				{
					// Up to three attempts are made; each one replaces the whole file.
					try
					{
						// Write error log
						File.WriteAllText(fullErrorFilePath, stackTrace);
					}
					catch
					{
						try
						{
							// Write error log
							File.WriteAllText(fullErrorFilePath, stackTrace);
						}
						catch
						{ }
					}
				}
			}
			catch (Exception)
			{
				// just suppress any error logging exceptions
			}

			try
			{
				"Fatal Error: {0}".Fatal(string.IsNullOrEmpty(stackTrace) ? exception.ToString() : stackTrace);
			}
			catch (Exception)
			{
				// just suppress any logging errors
			}
		}

		public static void DisplayCrashReport()
		{
			try
			{
				var appFilesDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var errorFilePath = Path.Combine(appFilesDir, errorFileName);

				if (!File.Exists(errorFilePath))
					return;

				var errorText = File.ReadAllText(errorFilePath) ?? "";

				if (errorText.ToLower().Contains("plugin.toasts"))
					return;

				if (errorText.Contains("System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Start[TStateMachine"))
					return;

				if (errorText.Contains("System.Net.HttpWebRequest+<MyGetResponseAsync"))
					return;

				// Reports from TaskSchedulerOnUnobservedTaskException are written but never shown;
				// as with the other skipped cases, the file is left in place.
				if (errorText.Contains("Unobserved Task"))
					return;

				("Crash Report: \n\n\n" + errorText).Fatal();

				// Closing deletes the log so it is not shown again; the negative button keeps it
				// for the next start.
				new AlertDialog.Builder(global::Platform.Android.CurrentActivity)
					.SetPositiveButton("Schließen", (sender, args) => File.Delete(errorFilePath))
					.SetNegativeButton("Später noch mal anzeigen", Events.Empty<object, DialogClickEventArgs>)
					.SetMessage(errorText)
					.SetTitle("Crash Report")
					.Show();

				ALVITIA.Framework.FormsApplication.LastCrashReport = errorText;
			}
			catch (Exception ex)
			{
				"DisplayCrashReport failed: {0}".Fatal(ex);
			}
		}
	}
}
