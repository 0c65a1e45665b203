/*
 * Exposes AES key and vector bytes alongside settable, untyped encryptor and decryptor objects.
 */
using System;

namespace ALVITIA.Crypto
{
    public interface IRijndaelParameters
    {

        Byte[] Key { get; }
        Byte[] Vector { get; }
        Object Encryptor { get; set; }
        Object Decryptor { get; set; }

    }
}
