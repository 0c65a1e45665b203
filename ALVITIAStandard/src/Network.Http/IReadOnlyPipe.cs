namespace ALVITIA.Network.Http
{
    /// <summary>
    /// Bytes arriving from the network, read as they come: each read waits until data is there.
    /// </summary>
    public interface IReadOnlyPipe
    {
        /// <summary>
        /// The next byte, or -1 at the end.
        /// </summary>
        int ReadByteBlocking();

        /// <summary>
        /// Reads up to <paramref name="length"/> bytes into the buffer; fewer only at the end.
        /// </summary>
        void ReadBytesBlocking(byte[] buffer, int length, out int count_read, out bool is_end);
    }
}
