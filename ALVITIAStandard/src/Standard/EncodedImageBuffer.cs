namespace ALVITIA.Standard
{
    /// <summary>
    /// An encoded image file (PNG, JPEG, ...) in memory with the size of the picture it holds.
    /// </summary>
    public sealed class EncodedImageBuffer
    {
        public EncodedImageData Data { get; }
        public int Width { get; }
        public int Height { get; }

        public EncodedImageBuffer(EncodedImageData data, int width, int height)
        {
            Data = data;
            Width = width;
            Height = height;
        }
    }

    public struct EncodedImageData
    {
        public byte[] ByteArray;
    }
}
