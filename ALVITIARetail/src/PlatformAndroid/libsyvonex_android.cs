/*
 * Maps the libsyvonex_native operations for localization, log retrieval, and file copy, move and
 * existence checks onto P/Invoke calls into a native library. Each public override wraps one
 * private extern declaration. Wrappers that take a language name convert it with encode_language
 * before the native call, and wrappers that get a pointer back turn its UTF-16 text into a managed
 * string afterwards. Strings cross the boundary as null-terminated UTF-16 (LPWStr) under the Cdecl
 * convention, so the native exports must match both.
 */
using ALVITIA.Framework;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Passes each call through to the native syvonex-framework library. Void calls report a
    /// failure through HandleException and carry on. Int calls report it and rethrow. String calls
    /// report it and fall back to a default.
    /// </summary>
    public class libsyvonex_android : libsyvonex_native
    {

        /// <summary>
        /// Every DllImport below resolves this library on its first call. If the library or an
        /// entry point cannot be loaded, that call throws, and the wrappers catch it like any other
        /// failure.
        /// </summary>
        public const string DllName = "syvonex-framework";

        /// <summary>
        /// Language crosses the boundary as an unsigned integer, which is why each wrapper that
        /// takes a language string passes it through encode_language first.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_localization_set_language", CharSet = CharSet.Unicode)]
        private static extern void _dk_localization_set_language(uint language);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_localization_load_from_file", CharSet = CharSet.Unicode)]
        private static extern void _dk_localization_load_from_file([MarshalAs(UnmanagedType.LPWStr)] string full_path, [MarshalAs(UnmanagedType.LPWStr)] string format, uint language);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_localization_load_from_string", CharSet = CharSet.Unicode)]
        private static extern void _dk_localization_load_from_string([MarshalAs(UnmanagedType.LPWStr)] string content, [MarshalAs(UnmanagedType.LPWStr)] string format, uint language);

        /// <summary>
        /// Returns a pointer to UTF-16 text held by the native side. The wrapper copies that text
        /// into a managed string and does not free the pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_localization_get_text", CharSet = CharSet.Unicode)]
        private static extern IntPtr _dk_localization_get_text(uint language, [MarshalAs(UnmanagedType.LPWStr)] string text);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_log_get_buffer", CharSet = CharSet.Unicode)]
        private static extern IntPtr _dk_log_get_buffer();

        /// <summary>
        /// The int results of the three filesystem calls are handed back unchanged, and their
        /// meaning is set by the native library.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_filesystem_copy_file", CharSet = CharSet.Unicode)]
        private static extern int _dk_filesystem_copy_file([MarshalAs(UnmanagedType.LPWStr)] string full_path_1, [MarshalAs(UnmanagedType.LPWStr)] string full_path_2);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_filesystem_move_file", CharSet = CharSet.Unicode)]
        private static extern int _dk_filesystem_move_file([MarshalAs(UnmanagedType.LPWStr)] string full_path_1, [MarshalAs(UnmanagedType.LPWStr)] string full_path_2);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dk_filesystem_exists", CharSet = CharSet.Unicode)]
        private static extern int _dk_filesystem_exists([MarshalAs(UnmanagedType.LPWStr)] string full_path);

        /// <summary>
        /// The encode_language call sits inside the try as well, so an exception it raises is
        /// reported and swallowed just like a native failure. In either case the caller gets no
        /// sign that the language was not changed.
        /// </summary>
        public override void dk_localization_set_language(string language)
        {
            try
            {
                _dk_localization_set_language(encode_language(language));
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_localization_set_language), exc);
            }
        }

        /// <summary>
        /// Path, format and language are passed straight through, and a null string is marshalled
        /// as a null pointer.
        /// </summary>
        public override void dk_localization_load_from_file(string full_path, string format, string language)
        {
            try
            {
                _dk_localization_load_from_file(full_path, format, encode_language(language));
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_localization_load_from_file), exc);
            }
        }

        public override void dk_localization_load_from_string(string content, string format, string language)
        {
            try
            {
                _dk_localization_load_from_string(content, format, encode_language(language));
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_localization_load_from_string), exc);
            }
        }

        /// <summary>
        /// After HandleException, the bare throw rethrows the original exception with its stack
        /// trace intact, so the caller sees the failure as well as the report.
        /// </summary>
        public override int dk_filesystem_copy_file(string full_path_1, string full_path_2)
        {
            try
            {
                return _dk_filesystem_copy_file(full_path_1, full_path_2);
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_filesystem_copy_file), exc);
                throw;
            }
        }

        public override int dk_filesystem_move_file(string full_path_1, string full_path_2)
        {
            try
            {
                return _dk_filesystem_move_file(full_path_1, full_path_2);
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_filesystem_move_file), exc);
                throw;
            }
        }

        public override int dk_filesystem_exists(string full_path)
        {
            try
            {
                return _dk_filesystem_exists(full_path);
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_filesystem_exists), exc);
                throw;
            }
        }

        public override string dk_localization_get_text(string language, string text)
        {
            try
            {
                // A zero pointer or any exception makes the method return the lookup text itself.
                // For example, if the native call returns a zero pointer for "Save", the result is
                // "Save". A null text becomes an empty string.
                IntPtr p = _dk_localization_get_text(encode_language(language), text);

                if (p != IntPtr.Zero)
                {
                    // PtrToStringUni reads UTF-16 characters up to the first null character and
                    // builds a new managed string from them.
                    return Marshal.PtrToStringUni(p) ?? text ?? string.Empty;
                }
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_localization_get_text), exc);
            }

            return text ?? string.Empty;
        }

        public override string dk_log_get_buffer()
        {
            try
            {
                // A zero pointer or any failure gives an empty string, so this method never
                // returns null.
                IntPtr p = _dk_log_get_buffer();

                if (p != IntPtr.Zero)
                {
                    return Marshal.PtrToStringUni(p) ?? string.Empty;
                }
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_log_get_buffer), exc);
            }

            return string.Empty;
        }
    }
}
