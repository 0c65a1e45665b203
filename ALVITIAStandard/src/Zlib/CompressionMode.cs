namespace ALVITIA.Zlib
{
    /// <summary>
    /// Whether a compression stream compresses what is written to it or decompresses what is read.
    /// </summary>
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1,
    }
}
