using System.Runtime.InteropServices;

namespace ALVITIA.Skia
{
	/// <summary>
	/// The pixels of an ImageBuffer (4 bytes a pixel, BGRA). ColorArray is the same array seen as
	/// DrawColor values (one per pixel): both fields share one reference, so writing either one
	/// changes the other. Only the first Width*Height entries of ColorArray may be used.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct ImageData
	{
		[FieldOffset(0)]
		public byte[] ByteArray;

		[FieldOffset(0)]
		public DrawColor[] ColorArray;
	}
}
