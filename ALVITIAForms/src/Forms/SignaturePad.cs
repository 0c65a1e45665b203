/*
 * Holds one pending callback in a static field and delivers a single SignaturePadResult to it when
 * a signature is saved or cancelled. PickSignatureThreaded stores the callback on the main thread
 * and starts the Android signature activity. One of the two SetSignature overloads or
 * CancelNoSignature then invokes the callback and clears it. Signature and SignaturePoint describe
 * a point-based signature that can be serialized to JSON and stored through the same file-naming
 * scheme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALVITIA.Expressions;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    ///   The result of a SignaturePad, specifying the stored file location
    ///   if the signature has been filled in, otherwise null.
    /// </summary>
    public sealed class SignaturePadResult
    {
        /// <summary>
        ///   The full path of the finalized file on the storage device.
        /// </summary>
        public string FullPath { get; set; }
    }

    public static class SignaturePad
    {
        /// <summary>
        /// Only one request can be pending: a new pick replaces the stored callback, and any later
        /// report after the first finds it null and does nothing.
        /// </summary>
        private static Action<SignaturePadResult> _callback;

        /// <summary>
        ///   Shows the signature pad and allows the user to enter a digital signature on the running device.
        /// </summary>
        public static void PickSignatureThreaded(IWindowContext window_context, Action<SignaturePadResult> callback)
        {
            // The callback is assigned inside the main-thread block, so it is not set until that
            // block runs.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _callback = callback;
                    global::Platform.Android.CurrentActivity.StartActivity(typeof(SignatureActivity));
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);
                }
            });
        }

        public static void SetSignature(string full_path)
        {
            // Clearing after the call makes each request answer at most once.
            _callback?.Invoke(new SignaturePadResult { FullPath = full_path });
            _callback = null;
        }

        public static void SetSignature(Signature signature)
        {
            string full_path = null;
            try
            {
                string directory = GetDirectorySignatures(signature.Wrapper);
                DateTime dateTime = DateTime.UtcNow;
                // The order_id counter goes into the name alongside the time, keeping names
                // distinct within one process.
                string path = System.IO.Path.Combine(directory, FormatFilename(dateTime, "json", order_id++));
                signature.Wrapper.Get<IStorageFileService>().WriteAllText(path, signature.ToJson(false));
                full_path = path;
            }
            catch (Exception ex)
            {
                // A failed write is logged and the callback still fires, with a null FullPath,
                // which looks the same as a cancel.
                Log.Error(ex);
            }
            _callback?.Invoke(new SignaturePadResult { FullPath = full_path });
            _callback = null;
        }

        /// <summary>
        ///   Sets the callback to null and returns a null result.
        /// </summary>
        public static void CancelNoSignature()
        {
            _callback?.Invoke(new SignaturePadResult { FullPath = null });
            _callback = null;
        }

        /// <summary>
        /// The name combines the Unix milliseconds in UTC, the counter and the formatted date with
        /// colons turned into dashes and spaces into underscores; with counter 3 and extension
        /// "jpg" it reads signature_&lt;ms&gt;_3_&lt;date&gt;.jpg.
        /// </summary>
        public static string FormatFilename(DateTime dateTime, string extension, long order_id) => "signature_" + dateTime.ToUniversalTime().ToUnixTimeMilliseconds() + "_" + order_id + "_" + dateTime.FormatInternational(false).Replace(":", "-").Replace(" ", "_") + "." + extension;

        /// <summary>
        /// Signatures are kept in a "signatures" subfolder of the external app directory.
        /// </summary>
        public static string GetDirectorySignatures(Wrapper wrapper) => Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "signatures");

        /// <summary>
        /// This counter is separate from the activity's counter for JPEG files.
        /// </summary>
        private static long order_id;
    }

    public class Signature
    {
        private readonly Wrapper _wrapper;
        public Wrapper Wrapper => _wrapper;
        public Signature(Wrapper wrapper)
        {
            _wrapper = wrapper;
            // Copies the signed-in user once, at construction.
            User = _wrapper.AuthenticationDetails.CurrentUser;
        }
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; } = DateTime.UtcNow.ToUnixTimeSeconds();
        [JsonProperty("points")]
        public List<SignaturePoint> Points { get; set; } = new List<SignaturePoint>();
        [JsonIgnore]
        public IUser User { get; set; }
        [JsonProperty("user")]
        public IUser _JsonUser => User;
    }
    public class SignaturePoint
    {
        [JsonProperty("x")]
        public double X { get; set; }
        [JsonProperty("y")]
        public double Y { get; set; }
    }
}
