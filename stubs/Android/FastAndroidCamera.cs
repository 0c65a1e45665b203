// Stand-in for ApxLabs.FastAndroidCamera (an Android-only binding, not served here): FastJavaByteArray,
// a byte buffer the camera fills with preview frames that .NET reads in place. Here it is a block of
// native memory of the given length (zeroed); no camera fills it.
using System;
using System.Runtime.InteropServices;

namespace ApxLabs.FastAndroidCamera
{
    public sealed class FastJavaByteArray : Java.Lang.Object
    {
        public FastJavaByteArray(int length)
        {
            Count = length;
            Raw = Marshal.AllocHGlobal(Math.Max(1, length));
            Marshal.Copy(new byte[length], 0, Raw, length);
        }

        public int Count { get; }

        /// <summary>The first byte of the buffer.</summary>
        public IntPtr Raw { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (Raw != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Raw);
                Raw = IntPtr.Zero;
            }
        }
    }
}
