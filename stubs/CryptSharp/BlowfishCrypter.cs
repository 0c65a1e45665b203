// Stand-in for CryptSharp's BlowfishCrypter: bcrypt through BCrypt.Net-Next.
using System;
using System.Text;

namespace CryptSharp
{
    public sealed class BlowfishCrypter
    {
        /// <summary>Variant 2 (Corrected) writes "$2y$", the others "$2a$"; rounds default to 6.</summary>
        public string GenerateSalt(CrypterOptions options)
        {
            var rounds = options.TryGetValue(CrypterOption.Rounds, out var r) ? Convert.ToInt32(r) : 6;
            var variant = options.TryGetValue(CrypterOption.Variant, out var v) ? Convert.ToInt32(v) : 0;
            return BCrypt.Net.BCrypt.GenerateSalt(rounds, variant == 2 ? 'y' : 'a');
        }

        /// <summary>Hashes the key with the salt (or with the salt part of a whole crypted string).</summary>
        public string Crypt(string key, string salt) => BCrypt.Net.BCrypt.HashPassword(key, salt);

        public string Crypt(byte[] key, string salt) => Crypt(Encoding.UTF8.GetString(key), salt);
    }
}
