using System.Security.Cryptography;
using ALVITIA.Crypto;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Text encryption with a password through the crypto part's AES
    /// (StandardCryptographyService). The key is derived from the password (PBKDF2 with the given
    /// hash type, SHA1 when none) and a random vector; the result is the vector as 32 hex
    /// characters followed by the cipher text in Base64. No password means the empty password.
    /// </summary>
    public static class EncryptionExtensions
    {
        private const int Iterations = 10000;
        private const int VectorLength = 16;

        public static string Encrypt(this string text, string password = null, string hashtype = null, Action<string> log = null)
        {
            var crypto = new StandardCryptographyService();
            var vector = RandomNumberGenerator.GetBytes(VectorLength);
            var parameters = _parameters(password, hashtype, vector, log);
            return crypto.GetBytesToHexString(vector) + crypto.EncryptAES(parameters, text ?? string.Empty);
        }

        /// <summary>
        /// Throws when the text is not of this form or the password is wrong.
        /// </summary>
        public static string Decrypt(this string text, string password = null, string hashtype = null, Action<string> log = null)
        {
            if (text == null || text.Length <= VectorLength * 2)
            {
                throw new ArgumentException("Encrypted text too short", nameof(text));
            }
            var crypto = new StandardCryptographyService();
            var vector = crypto.GetHexStringToBytes(text.Substring(0, VectorLength * 2));
            var parameters = _parameters(password, hashtype, vector, log);
            return crypto.DecryptAES(parameters, text.Substring(VectorLength * 2));
        }

        private static IRijndaelParameters _parameters(string password, string hashtype, byte[] vector, Action<string> log)
        {
            var hash = new HashAlgorithmName((hashtype ?? "SHA1").ToUpperInvariant());
            log?.Invoke($"AES key from password with {hash.Name}, {Iterations} iterations");
            var key = Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, vector, Iterations, hash, 32);
            return new _RijndaelParameters(key, vector);
        }

        private sealed class _RijndaelParameters : IRijndaelParameters
        {
            public _RijndaelParameters(byte[] key, byte[] vector)
            {
                Key = key;
                Vector = vector;
            }

            public byte[] Key { get; }
            public byte[] Vector { get; }
            public object Encryptor { get; set; }
            public object Decryptor { get; set; }
        }
    }
}
