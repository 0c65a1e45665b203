/*
 * Loads and saves settings objects of type TSettingsType as JSON text files. Load tries each path
 * in turn and stops at the first one that yields a non-null object. For each path, _load turns the
 * file-level outcome reported by LoadFromFile into a LoadObjectResult and deserializes the text
 * with FromJson. Reads and writes create the parent directory first and open the file with
 * FileShare.None, so no other handle can open it at the same time. The attempt number only appears
 * in log messages.
 */
namespace ALVITIA.Framework
{
    using System.IO;
    using Standard;

    internal class DK_SettingsFileHelper<TSettingsType> where TSettingsType : class, ISettingsType, new()
    {
        /// <summary>
        /// The attempt value is not consulted; because the constant is true, every message is
        /// logged as a warning.
        /// </summary>
        internal static void _warn(int attempt, string message)
        {
            const bool enable_warnings_for_lengthy_attempts = true;

            if (enable_warnings_for_lengthy_attempts)
                Log.Warning(message);
        }


        /// <summary>
        /// Any exception from the write or from the skip-backup call is caught, logged together
        /// with the full content, and reported as was_save_successful = false instead of being
        /// thrown.
        /// </summary>
        private static void SaveToFile(Wrapper wrapper, string path, string content, int attempt,
            out bool was_save_successful)
        {
            DK_SettingsFileHelper<TSettingsType>._warn(attempt, $"Settings file saving: attempt = {attempt}, path = {path}");

            try
            {
                DK_SettingsFileHelper<TSettingsType>._writeWithLock(wrapper, path, content);
                // Set only after _writeWithLock returns, which includes marking the file to skip
                // backup.
                was_save_successful = true;
            }
            catch (System.Exception ex)
            {
                Log.Mail($"Failed to save config to file: {path}.\n\nException:{ex}\n\nThe content is: '{content}'");
                was_save_successful = false;
            }

            DK_SettingsFileHelper<TSettingsType>._warn(attempt,
                $"Settings file save result: success = {was_save_successful}, attempt = {attempt}, path = {path}");
        }

        internal static void Load(Wrapper wrapper, string[] paths, int attempt, out TSettingsType output_obj,
            out LoadObjectResult load_obj_result)
        {
            DK_SettingsFileHelper<TSettingsType>._warn(attempt, $"Settings object loading: attempt = {attempt}");

            // If paths is empty, the loop never runs and the caller gets a null object with
            // UNKNOWN_ERROR.
            output_obj = default(TSettingsType);
            load_obj_result = LoadObjectResult.UNKNOWN_ERROR;

            // With paths {a, b}: if a is missing or corrupt, b is tried; if b also fails, b's
            // result and null object are what the caller sees.
            foreach (var path in paths)
            {
                DK_SettingsFileHelper<TSettingsType>._load(wrapper, path, out output_obj, attempt, out load_obj_result);
                if (load_obj_result == LoadObjectResult.OBJ_SUCCESS)
                    break;
            }

            DK_SettingsFileHelper<TSettingsType>._warn(attempt,
                $"Settings object load result: success = {load_obj_result}, object = {(output_obj != null ? "exists" : "null")}, attempt = {attempt}");
        }

        internal static void _load(Wrapper wrapper, string path, out TSettingsType output_obj, int attempt,
            out LoadObjectResult load_obj_result)
        {
            DK_SettingsFileHelper<TSettingsType>.LoadFromFile(wrapper, path, out var res_json, attempt, out var load_file_result);

            // Each file outcome except a successful read maps directly to the matching object
            // result with a null object.
            switch (load_file_result)
            {
                case LoadFileResult.FILE_DOES_NOT_EXIST:
                    output_obj = default(TSettingsType);
                    load_obj_result = LoadObjectResult.FILE_DOES_NOT_EXIST;
                    break;

                case LoadFileResult.FILE_IS_EMPTY:
                    output_obj = default(TSettingsType);
                    load_obj_result = LoadObjectResult.FILE_IS_EMPTY;
                    break;

                case LoadFileResult.FILE_READ_FAILURE:
                    output_obj = default(TSettingsType);
                    load_obj_result = LoadObjectResult.FILE_READ_FAILURE;
                    break;

                case LoadFileResult.FILE_READ_SUCCESS:
                    try
                    {
                        // A null deserialization result is reported as corruption, in the same way
                        // as a thrown exception.
                        output_obj = res_json == null
                            ? default(TSettingsType)
                            : StringExtensions.FromJson<TSettingsType>(res_json);

                        if (output_obj != null)
                        {
                            load_obj_result = LoadObjectResult.OBJ_SUCCESS;
                        }
                        else
                        {
                            output_obj = default(TSettingsType);
                            load_obj_result = LoadObjectResult.OBJ_DESERIALIZATION_FAILED_FILE_CORRUPTED;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The raw content is logged between markers, so whitespace or truncation
                        // in the corrupt file stays visible.
                        Log.Fatal($"Settings file deserialize failure: attempt = {attempt}, path = {path}, exception = {ex}, content: [BEGIN]{res_json}[END]");
                        output_obj = default(TSettingsType);
                        load_obj_result = LoadObjectResult.OBJ_DESERIALIZATION_FAILED_FILE_CORRUPTED;
                    }
                    break;

                // Any other LoadFileResult value yields UNKNOWN_ERROR.
                default:
                    output_obj = default(TSettingsType);
                    load_obj_result = LoadObjectResult.UNKNOWN_ERROR;
                    break;
            }
        }

        private static void LoadFromFile(Wrapper wrapper, string path, out string content, int attempt,
            out LoadFileResult load_file_result)
        {
            Log.Native("LoadFromFile: " + path);

            DK_SettingsFileHelper<TSettingsType>._warn(attempt, $"Settings file loading: attempt = {attempt}, path = {path}");

            try
            {
                // The existence check separates a missing file from a read failure; any exception,
                // such as the file being held by another exclusive handle, becomes
                // FILE_READ_FAILURE.
                if (File.Exists(path))
                {
                    content = DK_SettingsFileHelper<TSettingsType>._readWithLock(wrapper, path);
                    // Null or empty text is reported as FILE_IS_EMPTY, so _load never tries to
                    // deserialize empty content.
                    load_file_result = !string.IsNullOrEmpty(content) ? LoadFileResult.FILE_READ_SUCCESS : LoadFileResult.FILE_IS_EMPTY;
                }
                else
                {
                    Log.Warning($"Settings file does not exist: attempt = {attempt}, path = {path}");
                    content = null;
                    load_file_result = LoadFileResult.FILE_DOES_NOT_EXIST;
                }
            }
            catch (System.Exception ex)
            {
                Log.Mail($"Settings file load failed: attempt = {attempt}, path = {path}, exception = {ex}");
                content = null;
                load_file_result = LoadFileResult.FILE_READ_FAILURE;
            }

            DK_SettingsFileHelper<TSettingsType>._warn(attempt,
                $"Settings file load result: success = {load_file_result}, attempt = {attempt}, path = {path}");
        }


        private static string _readWithLock(Wrapper wrapper, string path)
        {
            // The directory is created even for a read; with FileMode.Open, a file missing at this
            // point throws and is counted as a read failure.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (var stream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite,
                       FileShare.None))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private static void _writeWithLock(Wrapper wrapper, string path, string content)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            // FileMode.Create replaces any earlier content completely rather than overwriting it
            // in place.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var writer = new StreamWriter(stream))
                writer.Write(content);

            // Runs after the stream is closed; if this call throws, the caller treats the save as
            // failed even though the content has already been written.
            wrapper.Get<IStorageFileService>().SetSkipBackupAttribute(path, true);
        }
    }
}
