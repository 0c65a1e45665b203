/*
 * Turns on diagnostics for JNI global references, switched by marker files in a folder on external
 * storage. CheckIfShouldEnable reads the markers once and calls Enable only when the on marker
 * exists and the off marker does not. Enable sets IsEnabled and starts three endless background
 * loops. One copies a gref log file from the app's private override folder to external storage,
 * one asks the VM to dump its reference tables, and one shows reference and renderer counts in a
 * debug text control. The loops share no state, and each failure is only written to the console
 * before the loop continues after a delay.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Java.Interop;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Console = System.Console;

namespace ALVITIA.PlatformAndroid
{
    internal class GlobalReferenceTracking
    {
        /// <summary>
        /// Set only by Enable and never cleared in this class.
        /// </summary>
        public static bool IsEnabled;

        /// <summary>
        /// Marker files under "syvonex" on external storage decide the state. With neither
        /// present, an "off" marker is created so the switch is easy to find. With both present,
        /// "off" is removed and tracking is enabled. Any IO failure is only written to the console.
        /// </summary>
        internal static void CheckIfShouldEnable(Activity activity)
        {
            try
            {
                var offFile = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    "syvonex",
                    "grefs.off");
                var onFile = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    "syvonex",
                    "grefs.on");
                // Both markers are read once here, so every branch below acts on the state from
                // before this call writes or deletes anything.
                bool isOff = System.IO.File.Exists(offFile);
                bool isOn = System.IO.File.Exists(onFile);
                // With neither marker present, an empty off file is written. The folder must
                // already exist, otherwise the write throws and the exception is only printed.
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
            IsEnabled = true;
            // First loop: mirrors the gref log file into the same external folder that holds the
            // markers.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // The value read here is discarded; the source path below is built from
                        // the package name instead.
                        _ = activity.Application.ApplicationInfo.DataDir;
                        string source = System.IO.Path.Combine("/data/data",
                            activity.PackageName,
                            "files/.__override__",
                            "grefs.txt");
                        string targetPart = System.IO.Path.Combine("syvonex",
                            "grefs.txt");
                        string target = System.IO.Path.Combine(
                            Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                            targetPart);

                        // This inner loop never ends on its own, so the outer loop and its
                        // one-second wait are reached only if building the paths above throws.
                        while (true)
                        {
                            try
                            {
                                // When the source exists it is copied through the storage file
                                // service, and a false result is logged as fatal while the loop
                                // keeps going. When the source is missing, the external copy is
                                // deleted so that an old log does not stay behind.
                                if (System.IO.File.Exists(source))
                                {
                                    if (!Wrappers.LatestInstance.Get<IStorageFileService>().TryCopy(source, target))
                                    {
                                        Log.Fatal("File move failed: android gref tracking: " + source + " => " + target);
                                    }
                                }
                                else
                                {
                                    System.IO.File.Delete(target);
                                }
                            }
                            catch (Exception exception)
                            {
                                Console.WriteLine(exception);
                            }

                            await Task.Delay(5000);
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception);
                    }

                    await Task.Delay(1000);
                }
            });

            // Second loop: looks up VMDebug.dumpReferenceTables once through Java reflection, then
            // calls it with no arguments every five seconds. A null target is passed, which
            // reflection accepts only for a static method.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        var dumpGREFTableMethod = Java.Lang.Class.ForName("dalvik.system.VMDebug")
                            .GetDeclaredMethod("dumpReferenceTables", Array.Empty<Java.Lang.Class>());
                        var args = new Java.Lang.Object[0];

                        while (true)
                        {
                            dumpGREFTableMethod.Invoke(null, args);

                            await Task.Delay(5000);
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception);
                    }

                    await Task.Delay(1000);
                }
            });

            // Third loop: once a second, when a first root page and its debug text control both
            // exist, makes the control visible and writes the counts under fixed keys.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        var modal = RootPageControl.FirstInstance;
                        if (modal != null)
                        {
                            var debug = DebugTextControl.Get(modal);
                            if (debug != null)
                            {
                                debug.SetVisible();
                                debug.SetText(new SettingsKey("GREFS"),
                                    $"gref count: {JniRuntime.CurrentRuntime.GlobalReferenceCount}"
                                );
                                debug.SetText(new SettingsKey("WGREFS"),
                                    $"weak gref count: {JniRuntime.CurrentRuntime.WeakGlobalReferenceCount}"
                                );
                                // Three nested counts are taken over the renderer weak references,
                                // and collected targets are skipped. For example, 10 live
                                // renderers, 7 of which still have an Element, and 5 of those
                                // whose Element still maps to a renderer through
                                // Platform.GetRenderer, show as "all = 10, with elem = 7, with
                                // elem with rend = 5".
                                int totalRenderers = 0;
                                int rendererWithElementCount = 0;
                                int rendererWithElementIsRenderedCount = 0;
                                foreach (var wref in TextControlFastRenderer_Android.WeakRefs)
                                {
                                    if (wref.TryGetTarget(out var renderer))
                                    {
                                        totalRenderers++;
                                        var element = ((Xamarin.Forms.Platform.Android.IVisualElementRenderer)renderer).Element;
                                        if (element != null)
                                        {
                                            rendererWithElementCount++;
                                            if (Xamarin.Forms.Platform.Android.Platform.GetRenderer(element)!=null)
                                            {
                                                rendererWithElementIsRenderedCount++;
                                            }
                                        }
                                    }
                                }

                                debug.SetText(new SettingsKey("RENDERERS"), $"count: all = {totalRenderers}, with elem = {rendererWithElementCount}, with elem with rend = {rendererWithElementIsRenderedCount}");

                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception);
                    }

                    await Task.Delay(1000);
                }
            });
        }
    }
}
