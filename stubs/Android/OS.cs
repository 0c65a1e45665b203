// Stand-in for Mono.Android's Android.OS (Build facts, Bundle, Handler/Looper, Process, Environment,
// power and battery), Android.Net (Uri, connectivity) and Android.Database (cursor). The build facts
// describe a plain device; handlers post to the .NET thread pool, as no Android looper runs here.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30,
    }

    public static class Build
    {
        public static string Manufacturer { get; set; } = "Generic";
        public static string Model { get; set; } = "Generic Device";
        public static string Brand { get; set; } = "generic";
        public static string Device { get; set; } = "generic";
        public static string Product { get; set; } = "generic";
        public static string Hardware { get; set; } = "generic";
        public static string Serial { get; set; } = "unknown";
        public static string CpuAbi { get; set; } = "x86_64";
        public static IList<string> SupportedAbis { get; set; } = new[] { "x86_64" };
        public static IList<string> Supported64BitAbis { get; set; } = new[] { "x86_64" };

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
            public static string Release { get; set; } = "10";
        }
    }

    public interface IParcelable
    {
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
        int DescribeContents();
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    public interface IParcelableClassLoaderCreator : IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source, Java.Lang.ClassLoader loader);
    }

    public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    public class Parcel : Java.Lang.Object
    {
        private readonly Queue<object> _values = new Queue<object>();

        public void WriteInt(int value) => _values.Enqueue(value);
        public void WriteByte(sbyte value) => _values.Enqueue(value);
        public sbyte ReadByte() => (sbyte)_values.Dequeue();
        public void WriteString(string value) => _values.Enqueue(value);
        public int ReadInt() => (int)_values.Dequeue();
        public string ReadString() => (string)_values.Dequeue();
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public void Put(string key, object value) => _values[key] = value;
        public void PutAll(Bundle other) { foreach (var kv in other._values) _values[kv.Key] = kv.Value; }
        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int default_value = 0) => Get(key) is int v ? v : default_value;
        public long GetLong(string key, long default_value = 0) => Get(key) is long v ? v : default_value;
        public bool GetBoolean(string key, bool default_value = false) => Get(key) is bool v ? v : default_value;
        public void Remove(string key) => _values.Remove(key);
    }

    /// <summary>
    /// A message loop on a thread of its own: the main looper is the app's main (UI) thread, where
    /// handlers made on it run what is posted, one after the other.
    /// </summary>
    public class Looper : Java.Lang.Object
    {
        private static readonly Lazy<Looper> _main = new Lazy<Looper>(() => new Looper("main"));

        private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
        private readonly System.Threading.Thread _thread;

        private Looper(string name)
        {
            _thread = new System.Threading.Thread(_loop) { IsBackground = true, Name = name };
            _thread.Start();
        }

        public static Looper MainLooper => _main.Value;
        public static Looper MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;
        public static void Prepare() { }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        /// <summary>Nothing waits in the queue.</summary>
        public bool IsIdle => _queue.Count == 0;
        public Java.Lang.Thread Thread { get; } = new Java.Lang.Thread();

        internal void Enqueue(Action action)
        {
            if (!_queue.IsAddingCompleted)
                _queue.Add(action);
        }

        private void _loop()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (!Android.Runtime.AndroidEnvironment.Raise(e))
                        Console.WriteLine("Uncaught exception on " + _thread.Name + ": " + e);
                }
            }
        }

        public void Quit() => _queue.CompleteAdding();
        public void QuitSafely() => _queue.CompleteAdding();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper) => Looper = looper ?? Looper.MainLooper;

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Enqueue(action);
            return true;
        }

        public bool PostDelayed(Action action, long delay_millis)
        {
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delay_millis)).ContinueWith(_ => Looper.Enqueue(action));
            return true;
        }

        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
    }

    public class HandlerThread : Java.Lang.Thread
    {
        public HandlerThread(string name) => Name = name;

        public Looper Looper => Looper.MainLooper;

        public bool QuitSafely() => true;
        public bool Quit() => true;
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        public static int MyTid() => System.Environment.CurrentManagedThreadId;
        public static int MyUid() => 10000;
        public static void KillProcess(int pid) => System.Environment.Exit(0);
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDocuments = "Documents";
        public const string MediaMounted = "mounted";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard"));
        public static Java.IO.File DataDirectory => new Java.IO.File(System.IO.Path.GetTempPath());
        public static string ExternalStorageState => MediaMounted;
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
    }

    public class StatFs : Java.Lang.Object
    {
        private readonly System.IO.DriveInfo _drive;

        public StatFs(string path) => _drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path)));

        public long BlockSizeLong => 4096;
        public int BlockSize => 4096;
        public int BlockCount => (int)Math.Min(int.MaxValue, BlockCountLong);
        public int AvailableBlocks => (int)Math.Min(int.MaxValue, AvailableBlocksLong);
        public long AvailableBlocksLong => _drive.AvailableFreeSpace / 4096;
        public long BlockCountLong => _drive.TotalSize / 4096;
        public long AvailableBytes => _drive.AvailableFreeSpace;
        public long TotalBytes => _drive.TotalSize;
        public long FreeBytes => _drive.TotalFreeSpace;
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 268435456, OnAfterRelease = 536870912 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags level_and_flags, string tag) => new WakeLock(tag);

        /// <summary>Keeps the device awake while held: here it only counts acquires and releases.</summary>
        public class WakeLock : Java.Lang.Object
        {
            private int _count;

            public WakeLock(string tag) => Tag = tag;

            public string Tag { get; }
            public bool IsHeld => _count > 0;
            public void Acquire() => _count++;
            public void Acquire(long timeout) => _count++;
            public void Release() { if (_count > 0) _count--; }
        }

        public bool IsPowerSaveMode => false;
        public bool IsInteractive => true;
        public bool IsIgnoringBatteryOptimizations(string package_name) => true;
    }

    public class BatteryManager : Java.Lang.Object
    {
        public const string ExtraLevel = "level";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
        public const string ExtraPlugged = "plugged";
        public const string ExtraTemperature = "temperature";

        public bool IsCharging => false;
        public int GetIntProperty(int id) => 100;
    }

    public enum BatteryProperty { Capacity = 4 }

    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => false;
        public void Vibrate(long milliseconds) { }
        public void Vibrate(VibrationEffect effect) { }
        public void Cancel() { }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect();
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor { File = file };

        public Java.IO.File File { get; private set; }
        public void Close() { }
    }

    [Flags]
    public enum ParcelFileMode { ReadOnly = 0x10000000, WriteOnly = 0x20000000, ReadWrite = 0x30000000, Create = 0x08000000, Truncate = 0x04000000 }

    public class CancellationSignal : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string text) => new Uri(text);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => _text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null;
        public string Path => Scheme == "file" ? _text.Substring("file://".Length) : (System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.AbsolutePath : _text);
        public string LastPathSegment => System.IO.Path.GetFileName(Path);

        public override string ToString() => _text;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; } = true;
        public ConnectivityType Type { get; set; } = ConnectivityType.Wifi;
        public string TypeName => Type.ToString().ToUpperInvariant();
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string name);
        string GetString(int column);
        long GetLong(int column);
        void Close();
    }
}
