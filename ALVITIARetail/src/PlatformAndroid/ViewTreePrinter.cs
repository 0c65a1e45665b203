/*
 * Logs the activity's Android view hierarchy as an indented text tree every ten seconds, switched
 * by marker files on external storage. Enable starts an endless background loop that posts a walk
 * of the window's root view to the main thread. There PrintTree recurses depth first and
 * PrintViewObject formats one line per view. The whole tree goes to the benchmark log as a single
 * message.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using ALVITIA.Forms;
using ALVITIA.Logging;
using View = Android.Views.View;
using Console = System.Console;

namespace ALVITIA.PlatformAndroid
{
    internal class ViewTreePrinter
    {
        internal static void CheckIfShouldEnable(Activity activity)
        {
            try
            {
                var offFile = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    "syvonex",
                    "viewtree.off");
                var onFile = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    "syvonex",
                    "viewtree.on");
                // The markers are read once. Only an on marker without an off marker enables
                // printing, and when both are absent an off marker is created.
                bool isOff = System.IO.File.Exists(offFile);
                bool isOn = System.IO.File.Exists(onFile);
                if (!isOn &&
                    !isOff)
                {
                    System.IO.File.WriteAllText(offFile, string.Empty);
                }

                if (isOn &&
                    isOff)
                {
                    System.IO.File.Delete(offFile);
                }

                if (isOn &&
                    !isOff)
                {
                    Enable(activity);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }
        internal static void Enable(Activity activity)
        {

            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // Views must be read on the UI thread, so the walk is posted there. This
                        // try only covers the posting, so an exception thrown inside the posted
                        // walk is not caught here.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
                        {
                            var sb = new StringBuilder();
                            PrintTree(activity.Window.DecorView.RootView, sb, 0);
                            Log.Benchmark(sb.ToString());
                        });
                    }
                    catch (Exception exception)
                    {
                        Log.Warning(exception);
                    }

                    // The wait starts right after posting, so walks are queued about ten seconds
                    // apart without waiting for the previous walk to finish.
                    await Task.Delay(10000);
                }
            });
        }

        internal static void PrintTree(View v, StringBuilder sb, int margin)
        {
            sb.Append(PrintViewObject(v, margin));
            // If this is a view group: look for children.
            if (v is ViewGroup group)
            {
                // Each level of children is indented one step further. For example, the root has
                // no leading spaces, its children two, and its grandchildren four.
                margin++;
                for (int i = 0; i < group.ChildCount; i++)
                {
                    PrintTree(group.GetChildAt(i), sb, margin);
                }
            }
        }

        internal static string PrintViewObject(View v, int marginOffset)
        {
            // Print matching number of whitespaces.
            string sbMargin = new string(' ', 2 * marginOffset);
            // Print view object.
            try
            {
                // A view with Id above 0 is looked up by resource name, while 0 or a negative id,
                // such as -1 for no id, prints no_id. A failed lookup, for example an id with no
                // resource name, reaches the catch and prints name_not_found.
                string resourceName = v.Resources != null
                    ? v.Id > 0
                        ? v.Resources.GetResourceName(v.Id)
                        : "no_id"
                    : "no_resources";
                return sbMargin + "[" + v.Class.SimpleName + "] " + resourceName + "\n";
            }
            catch (Exception)
            {
                return sbMargin + "[" + v?.Class?.SimpleName + "] name_not_found\n";
            }
        }
    }
}
