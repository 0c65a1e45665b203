/*
 * Supplies Rijndael parameters through a shared static instance: each read of Key or Vector
 * allocates a new 32-byte or 16-byte array, and Encryptor and Decryptor are settable slots.
 */
namespace ALVITIA.Framework
{
    using Crypto;
    using Standard;

    public class DK_RijndaelParameters : IRijndaelParameters
    {
        public static DK_RijndaelParameters Instance = new DK_RijndaelParameters();

        public DK_RijndaelParameters() { }

        public byte[] Key => new byte[32];

        public byte[] Vector => new byte[16];

        public object Encryptor { get; set; }
        public object Decryptor { get; set; }
    }
}
