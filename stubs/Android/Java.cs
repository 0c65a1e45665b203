// Stand-in for Mono.Android's Java interop types (Java.Lang, Java.IO, Java.Util, Java.Interop,
// Android.Runtime, Mono.Runtime): plain .NET objects. There is no Java VM here, so a JNI call
// answers that the method does not exist and a Java class is just the .NET type.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : IDisposable, IJavaObject
    {
        private static long _last_handle;

        /// <summary>As a Java peer's: set while the object lives, zero once it is disposed.</summary>
        public IntPtr Handle { get; protected set; } = (IntPtr)System.Threading.Interlocked.Increment(ref _last_handle);

        public Class Class => new Class(GetType());

        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class
            => null;

        public Object() { }

        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) => Handle = handle;

        public virtual void Dispose()
        {
            Dispose(true);
            Handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual string ToString_() => ToString();

        // Java boxes a number as an object: the binding unboxes it with a cast.
        public static explicit operator double(Object value) => value switch { Float f => f.Value, Integer i => i.Value, Double d => d.Value, _ => throw new InvalidCastException() };
        public static explicit operator float(Object value) => (float)(double)value;
        public static explicit operator int(Object value) => value is Integer i ? i.Value : (int)(double)value;
    }

    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public sealed class Class : Object
    {
        public Class(Type type) => Type = type;

        public Type Type { get; }

        public new IntPtr Handle => IntPtr.Zero;

        /// <summary>The Java name the Android tooling gives a .NET class: lower-cased namespace, "." and the type name.</summary>
        public string Name => (Type.Namespace ?? "").ToLowerInvariant() + "." + Type.Name;
        public string SimpleName => Type.Name;
        public string CanonicalName => Name;

        public static Class FromType(Type type) => new Class(type);

        /// <summary>A Java method of the class: there is no Java VM, so none is found.</summary>
        public Java.Lang.Reflect.Method GetDeclaredMethod(string name, params Class[] parameter_types) => throw new NoSuchMethodException(name);
        public static Class ForName(string name) => throw new ClassNotFoundException(name);

        public override string ToString() => "class " + Name;
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) => _value = value ?? "";

        public int Length() => _value.Length;
        public char CharAt(int index) => _value[index];
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _value;
    }

    public class Integer : Object
    {
        public Integer(int value) => Value = value;
        public int Value { get; }
        public int IntValue() => Value;
        public static Integer ValueOf(int value) => new Integer(value);
        public static implicit operator int(Integer value) => value.Value;
        public override string ToString() => Value.ToString();
    }

    public class Float : Object
    {
        public Float(float value) => Value = value;
        public float Value { get; }
        public float FloatValue() => Value;
        public static explicit operator float(Float value) => value.Value;
    }

    public class Double : Object
    {
        public Double(double value) => Value = value;
        public double Value { get; }
    }

    public class Boolean : Object
    {
        public Boolean(bool value) => Value = value;
        public bool Value { get; }
        public bool BooleanValue() => Value;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
        public string LocalizedMessage => Message;
        public Throwable Cause => InnerException as Throwable;
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
    }

    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message) : base(message) { }
    }

    public class InterruptedException : Exception
    {
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }

    public class OutOfMemoryError : Throwable
    {
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action) => _action = action;
        public void Run() => _action();
    }

    public class Thread : Object
    {
        private static readonly Thread _current = new Thread();

        public Thread() { }
        public Thread(Action action) => _action = action;

        private readonly Action _action;

        public string Name { get; set; }
        public long Id => Environment.CurrentManagedThreadId;
        public bool IsAlive { get; private set; }
        public static Thread CurrentThread() => _current;
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);

        public virtual void Start()
        {
            IsAlive = true;
            var thread = new System.Threading.Thread(() => { try { _action?.Invoke(); } finally { IsAlive = false; } }) { IsBackground = true, Name = Name };
            thread.Start();
        }

        public void Interrupt() { }
        public void Join() { }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static long NanoTime() => System.Diagnostics.Stopwatch.GetTimestamp() * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency);
        public static void Exit(int status) => Environment.Exit(status);
        public static void Gc() => GC.Collect();
        public static string GetProperty(string key) => Environment.GetEnvironmentVariable(key);
        public static string LineSeparator() => "\n";
    }

    public class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();

        public static Runtime GetRuntime() => _runtime;

        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public long TotalMemory() => GC.GetTotalMemory(false);
        public long FreeMemory() => Math.Max(0, TotalMemory() - GC.GetTotalAllocatedBytes());
        public int AvailableProcessors() => Environment.ProcessorCount;
        public void Gc() => GC.Collect();
    }

    public class ClassLoader : Object
    {
        public static ClassLoader SystemClassLoader { get; } = new ClassLoader();
        public Class LoadClass(string name) => throw new ClassNotFoundException(name);
    }
}

namespace Java.Lang.Reflect
{
    public class Field : Java.Lang.Object
    {
        public bool Accessible { get; set; }
        public Java.Lang.Object Get(Java.Lang.Object obj) => null;
        public void Set(Java.Lang.Object obj, Java.Lang.Object value) { }
    }

    public class Method : Java.Lang.Object
    {
        public bool Accessible { get; set; }
        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args) => null;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;
        public File(File parent, string child) => Path = System.IO.Path.Combine(parent.Path, child);
        public File(string parent, string child) => Path = System.IO.Path.Combine(parent, child);

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public long FreeSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(AbsolutePath)).AvailableFreeSpace;
        public long TotalSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(AbsolutePath)).TotalSize;
        public long UsableSpace => FreeSpace;

        public bool Exists() => IsFile || IsDirectory;
        public long Length() => IsFile ? new System.IO.FileInfo(Path).Length : 0;
        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        public bool Delete() { if (IsFile) System.IO.File.Delete(Path); else if (IsDirectory) System.IO.Directory.Delete(Path); else return false; return true; }
        public File[] ListFiles() => IsDirectory ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(Path), p => new File(p)) : null;
        public string[] List() => IsDirectory ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(Path), System.IO.Path.GetFileName) : null;
        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        public URL(string spec) => Spec = spec;
        public string Spec { get; }
        public override string ToString() => Spec;
    }

    public static class URLEncoder
    {
        public static string Encode(string s, string enc) => Uri.EscapeDataString(s);
    }
}

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        private readonly byte[] _data;

        private ByteBuffer(byte[] data) => _data = data;

        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);
        public static ByteBuffer AllocateDirect(int capacity) => Allocate(capacity);
        public static ByteBuffer Wrap(byte[] data) => new ByteBuffer(data);

        public int Capacity() => _data.Length;
        public int Remaining() => _data.Length - Position;
        public int Position { get; set; }
        public ByteBuffer Get(byte[] dst) { Array.Copy(_data, Position, dst, 0, dst.Length); Position += dst.Length; return this; }
        public ByteBuffer Put(byte[] src) { Array.Copy(src, 0, _data, Position, src.Length); Position += src.Length; return this; }
        public ByteBuffer Rewind() { Position = 0; return this; }
        public byte[] ToArray() => (byte[])_data.Clone();
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        public UUID(Guid value) => _value = value;

        public static UUID FromString(string value) => new UUID(Guid.Parse(value));
        public static UUID RandomUUID() => new UUID(Guid.NewGuid());

        public override string ToString() => _value.ToString();
    }

    public sealed class Locale : Java.Lang.Object
    {
        private readonly System.Globalization.CultureInfo _culture;

        public Locale(string language) => _culture = new System.Globalization.CultureInfo(language);

        private Locale(System.Globalization.CultureInfo culture) => _culture = culture;

        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture);
        public static Locale English => new Locale("en");
        public static Locale Us => new Locale("en-US");
        public static Locale German => new Locale("de");

        public string Language => _culture.TwoLetterISOLanguageName;
        public string Country => _culture.Name.Contains('-') ? _culture.Name.Substring(_culture.Name.IndexOf('-') + 1) : "";
        public string DisplayName => _culture.DisplayName;
        public string ToLanguageTag() => _culture.Name;
        public override string ToString() => _culture.Name.Replace('-', '_');
    }
}

namespace Java.Util.Concurrent.Atomic
{
    public class AtomicBoolean : Java.Lang.Object
    {
        private int _value;

        public AtomicBoolean() { }
        public AtomicBoolean(bool initial) => _value = initial ? 1 : 0;

        public bool Get() => System.Threading.Volatile.Read(ref _value) == 1;
        public void Set(bool value) => System.Threading.Volatile.Write(ref _value, value ? 1 : 0);
        public bool GetAndSet(bool value) => System.Threading.Interlocked.Exchange(ref _value, value ? 1 : 0) == 1;
        public bool CompareAndSet(bool expect, bool update) => System.Threading.Interlocked.CompareExchange(ref _value, update ? 1 : 0, expect ? 1 : 0) == (expect ? 1 : 0);
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit { Nanoseconds, Microseconds, Milliseconds, Seconds, Minutes, Hours, Days }

    public class Semaphore : Java.Lang.Object
    {
        private readonly System.Threading.SemaphoreSlim _semaphore;

        public Semaphore(int permits) => _semaphore = new System.Threading.SemaphoreSlim(permits);

        public void Acquire() => _semaphore.Wait();
        public bool TryAcquire() => _semaphore.Wait(0);
        public bool TryAcquire(long timeout, TimeUnit unit) => _semaphore.Wait(TimeSpan.FromMilliseconds(unit == TimeUnit.Seconds ? timeout * 1000 : timeout));
        public void Release() => _semaphore.Release();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) => Name = name;
        public string Name { get; }
    }

    /// <summary>The host's Java runtime: the counts of JNI global and weak global references
    /// (this stand-in holds no Java objects, so both stay 0).</summary>
    public class JniRuntime
    {
        public static JniRuntime CurrentRuntime { get; } = new JniRuntime();
        public int GlobalReferenceCount => 0;
        public int WeakGlobalReferenceCount => 0;
    }

    public static class JavaObjectExtensions
    {
        public static T JavaCast<T>(this Java.Lang.IJavaObject instance) where T : class => instance as T;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public readonly struct JValue
    {
        public JValue(int value) => Value = value;

        public int Value { get; }
    }

    public static class JNIEnv
    {
        public static IntPtr GetMethodID(IntPtr klass, string name, string signature)
            => throw new MissingMethodException(name, signature);

        public static IntPtr CallObjectMethod(IntPtr instance, IntPtr method, JValue[] args)
            => throw new MissingMethodException();
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.IJavaObject instance) where T : class => instance as T;
    }

    /// <summary>The resource id table the Android build fills; ids are the compiled constants here.</summary>
    public static class ResourceIdManager
    {
        public static bool Updated { get; private set; }

        public static void UpdateIdValues() => Updated = true;
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>The host's side: offers an exception from a Java callback to the handlers.</summary>
        public static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>Mono.Android's HTTP handler on the Java network stack: the .NET handler here.</summary>
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}

namespace Android.Hardware.Usb
{
    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ExtraDevice = "device";

        /// <summary>No USB devices are attached here.</summary>
        public IDictionary<string, UsbDevice> DeviceList { get; } = new Dictionary<string, UsbDevice>();
    }

    public class UsbDevice : Java.Lang.Object
    {
        public string DeviceName { get; set; }
        public int VendorId { get; set; }
        public int ProductId { get; set; }
    }
}

namespace Mono
{
    public static class Runtime
    {
        public static string GetDisplayName() => "Mono " + System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
    }
}
