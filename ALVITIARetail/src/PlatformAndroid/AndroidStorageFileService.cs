/*
 * Copies and moves files by trying a native library first and falling back to the base
 * StorageFileService whenever the native attempt returns false. Each native helper checks the
 * platform and a shared static switch, checks that the source exists, creates the destination
 * folder and calls the native function. It then judges success from the file system, not from the
 * native return code. Any exception in a helper's main block clears the static switch, so every
 * instance skips the native path for the rest of the process.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Standard.Services;

namespace ALVITIA.PlatformAndroid
{

  public sealed class AndroidStorageFileService : StorageFileService
  {
    #region methods


    /// <summary>
    /// Shared by all instances; it starts true and is only set to false, by the catch blocks of the
    /// two native helpers, and nothing here sets it back.
    /// </summary>
    private static bool _libsyvonex_has_filesystem_function = true;

    /// <summary>
    /// The native result is returned only when true; otherwise the base copy runs, including when
    /// native operations are disabled or the source is missing, so the base implementation decides
    /// every failure case.
    /// </summary>
    [SuppressMessage("<Pending>", "CA1065:Di-verse uitzonderingsconstructors")]
    public override bool TryCopy(string oldFullPath, string newFullPath)
    {
      // Try first with native library
      bool result = _tryCppFileCopy(oldFullPath, newFullPath);
      // If the c library would fail, use the implementation of the base class.
      if (!result)
        result = base.TryCopy(oldFullPath, newFullPath);
      return result;
    }

    ///<inheritdoc cref="IStorageFileService.TryMove(string, string)" />
    public override bool TryMove(string oldFullPath, string newFullPath)
    {
      // Try first with native library
      bool result = _tryCppFileMove(oldFullPath, newFullPath);
      // If the c library would fail, use the implementation of the base class.
      if (!result)
        result = base.TryMove(oldFullPath, newFullPath);
      // False only when the base move, reached after a failed native move, also returned false.
      return result;
    }

    /// <summary>
    /// Returns false without touching the file system when not on Android or when an earlier
    /// exception disabled native operations.
    /// </summary>
    [SuppressMessage("<Pending>", "CA1031:Dont catch general exception types")]
    private bool _tryCppFileCopy(string oldFullPath, string newFullPath)
    {
      if (!Platform.Is(OperatingSystem.Android))
      {
        Log.Fatal("Called android native file copy method on another platform.");
        return false;
      }

      if (!_libsyvonex_has_filesystem_function)
      {
        Log.Debug("Native filesystem operations are disabled.");
        return false;
      }

      // An exception anywhere in this block, including from directory creation or the content
      // comparison below, lands in the outer catch and disables the native path for all later
      // calls.
      try
      {
        // Check if file exist
        if (!File.Exists(oldFullPath))
        {
          Log.Fatal("Cannot copy file " + oldFullPath + " to " + newFullPath + ", because source file doesnt exist.");
          return false;
        }

        // Check if destinationfile exist
        if (File.Exists(newFullPath))
          Log.Debug("Destination file does already exist: " + newFullPath + " (we will need to overwrite file)");
        else
          Log.Debug("Destination file does not exist yet: " + newFullPath + " (ok!)");

        // Ensure destination folder
        string path = Path.GetDirectoryName(newFullPath);
        // GetDirectoryName gives an empty string for a bare file name, so no folder is created
        // then.
        if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        {
          Log.Debug("Create directory if not exists: " + path);
          Directory.CreateDirectory(path);
        }
        // Reads the native log buffer before the call; this inner catch keeps a logging failure
        // from reaching the outer catch and disabling native copying.
        try
        {
          string log_string = ALVITIA.Framework.libsyvonex.Instance.dk_log_get_buffer();
          if (!string.IsNullOrEmpty(log_string))
            Log.Debug("Native Log: {0}", log_string);
        }
        catch (Exception err)
        {
          Log.Error(err);
        }

        Log.Debug("Call dk_filesystem_copy_file ('" + oldFullPath + "', '" + newFullPath + "');");

        // Call native methid
        int result = ALVITIA.Framework.libsyvonex.Instance.dk_filesystem_copy_file(oldFullPath, newFullPath);

        // Log this result
        Log.Debug(string.Format("Called dk_filesystem_copy_file ('{0}', '{1}') => result {2}", oldFullPath, newFullPath, result));

        // Spit out possible log from the native library
        try
        {
          string log_string = ALVITIA.Framework.libsyvonex.Instance.dk_log_get_buffer();
          if (!string.IsNullOrEmpty(log_string))
            Log.Debug("Native Log: {0}", log_string);
        }
        catch (Exception err)
        {
          Log.Error(err);
        }

        // Check if file exist and matches the source
        bool copied_success = File.Exists(newFullPath) && File.Exists(oldFullPath) && _sameContent(oldFullPath, newFullPath);
        bool old_existed = File.Exists(oldFullPath);
        Log.Debug(string.Format("File exist in old path: {0}, file exists in new path: {1}", old_existed, copied_success));

        if (copied_success)
          Log.Debug("Successfully copied.");
        else
          Log.Debug("Problem during copy?");

        return copied_success;
      }
      catch (Exception err)
      {
        // If it did not work, we need to disable usage of native functionality.
        _libsyvonex_has_filesystem_function = false;
        Log.Fatal(err);
        return false;
      }
    }

    /// <summary>
    /// Returns false at once when the lengths differ, then compares in 81920-byte chunks. For a
    /// 100000-byte file, the outer loop reads 81920 and then 18080 bytes. For each chunk, the inner
    /// loop keeps reading the second stream until it has the same count and returns false if that
    /// stream ends early.
    /// </summary>
    private static bool _sameContent(string firstPath, string secondPath)
    {
      using (FileStream first = File.OpenRead(firstPath))
      using (FileStream second = File.OpenRead(secondPath))
      {
        if (first.Length != second.Length)
          return false;
        byte[] firstBuffer = new byte[81920];
        byte[] secondBuffer = new byte[81920];
        int read;
        while ((read = first.Read(firstBuffer, 0, firstBuffer.Length)) > 0)
        {
          int offset = 0;
          while (offset < read)
          {
            int n = second.Read(secondBuffer, offset, read - offset);
            if (n == 0)
              return false;
            offset += n;
          }
          for (int i = 0; i < read; i++)
            if (firstBuffer[i] != secondBuffer[i])
              return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Uses the same guards and folder creation as the copy helper but reads no native log buffer
    /// and compares no content.
    /// </summary>
    private bool _tryCppFileMove(string oldFullPath, string newFullPath)
    {
      if (!Platform.Is(OperatingSystem.Android))
      {
        Log.Fatal("Called android native file copy method on another platform.");
        return false;
      }

      if (!_libsyvonex_has_filesystem_function)
      {
        Log.Debug("Native filesystem operations are disabled.");
        return false;
      }

      try
      {
        // Check if file exist
        if (!File.Exists(oldFullPath))
        {
          Log.Fatal("Cannot copy file " + oldFullPath + " to " + newFullPath + ", because source file doesnt exist.");
          return false;
        }

        // Check if destinationfile exist
        if (File.Exists(newFullPath))
          Log.Debug("Destination file does already exist: " + newFullPath + " (we will need to overwrite file)");
        else
          Log.Debug("Destination file does not exist yet: " + newFullPath + " (ok!)");

        // Ensure destination folder
        string path = Path.GetDirectoryName(newFullPath);
        if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        {
          Log.Debug("Create directory if not exists: " + path);
          Directory.CreateDirectory(path);
        }

        Log.Debug("Call dk_filesystem_move_file ('" + oldFullPath + "', '" + newFullPath + "');");

        // Call native methid
        int result = ALVITIA.Framework.libsyvonex.Instance.dk_filesystem_move_file(oldFullPath, newFullPath);

        // Log this result
        Log.Debug(string.Format("Called dk_filesystem_move_file ('{0}', '{1}') => result {2}", oldFullPath, newFullPath, result));

        // Check if file exist
        bool copied_success = File.Exists(newFullPath);
        // Success needs the destination to exist and the source to be gone; if the native call
        // leaves the source in place, this returns false and TryMove falls back to the base move.
        bool old_existed = File.Exists(oldFullPath);
        Log.Debug(string.Format("File exist in old path: {0}, file exists in new path: {1}", old_existed, copied_success));

        if (copied_success && !old_existed)
          Log.Debug("Successfully moved.");
        else
          Log.Debug("Problem during move?");

        // Returns true only when the destination exists and the source is gone.
        return copied_success && !old_existed;
      }
      catch (Exception err)
      {
        // If it did not work, we need to disable usage of native functionality.
        _libsyvonex_has_filesystem_function = false;
        Log.Fatal(err);
        return false;
      }
    }

    #endregion

  }

}
