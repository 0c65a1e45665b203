// Stand-in for Mono.Android's Java interop types (Java.Lang.Object, Java.Util.UUID, JNIEnv): plain
// .NET objects; there is no Java VM here, so a JNI call answers that the method does not exist.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public IntPtr Handle { get; protected set; }

        public Class Class => new Class(GetType());

        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class
            => null;

        public virtual void Dispose()
        {
        }
    }

    public sealed class Class
    {
        public Class(Type type) => Type = type;

        public Type Type { get; }

        public IntPtr Handle => IntPtr.Zero;
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        public UUID(Guid value) => _value = value;

        public static UUID FromString(string value) => new UUID(Guid.Parse(value));

        public override string ToString() => _value.ToString();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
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
}
