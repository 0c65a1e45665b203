/*
 * Groups password hashing, hex conversion, digest, AES and text-normalising helpers behind one
 * service. Passwords are either hashed with a legacy chain of SHA1 and MD5 hex digests or with
 * bcrypt, and verified by recomputing against the stored value. The AES methods first call
 * Initialize on the IRijndaelParameters, which creates the encryptor and decryptor once, then pass
 * the cached transform to TransformAES. The string AES overloads wrap the byte overloads with
 * UTF-8 and Base64 conversion.
 */
using CryptSharp;
using CryptSharp.Internal;
using CryptSharp.Utility;
using ALVITIA.Standard;
using System;
using System.Globalization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ALVITIA.Crypto
{
    public sealed class StandardCryptographyService : BaseService, ICryptographyService
    {
        #region Methods


        public bool PasswordVerify_Old(string password, string cryptedPassword, string salt)
        {
            // Verification recomputes the legacy hash with the same salt and compares the two
            // strings directly.
            return cryptedPassword == PasswordHash_Old(password, salt);
        }


        public string PasswordHash_Old(string password, string salt)
        {
            // Each inner SHA1 and MD5 returns lowercase hex, so the outer SHA1 also yields 40 hex
            // characters, of which Substring(3, 32) keeps characters 3 through 34.
            return SHA1(SHA1(password + salt) + SHA1(password + salt + MD5(password + salt)) + salt).Substring(3, 32);
        }


        public byte[] GetHexStringToBytes(string value)
        {
            // A null or empty string gives an empty array instead of reaching the parser.
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }
            return SoapHexBinary.Parse(value).Value;
        }


        public string GetBytesToHexString(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return string.Empty;
            }
            return new SoapHexBinary(value).ToString();
        }


        public bool PasswordVerify_Bcrypt(string password, string cryptedPassword)
        {
            byte[] passwordBytes = null;
            try
            {
                passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
                // Passing the stored hash as the salt makes Crypt reuse its variant, cost and
                // salt, so the output equals the stored hash only when the password matches.
                return SecureComparison.Equals(Crypter.Blowfish.Crypt(passwordBytes, cryptedPassword), cryptedPassword);
            }
            finally
            {
                // The finally block clears the UTF-8 password bytes even when Crypt throws.
                Security.Clear(passwordBytes);
            }
        }


        public string PasswordHash_Bcrypt(string password, int cost = 0, string salt = null)
        {
            // Costs outside 5 to 30 fall back to 10, so the default 0 becomes 10, 4 becomes 10 and
            // 12 is kept.
            if (cost <= 4 || cost >= 31)
            {
                cost = 10;
            }

            CrypterOptions options = new CrypterOptions(){
                { CrypterOption.Variant, BlowfishCrypterVariant.Corrected },
                { CrypterOption.Rounds, cost },
            };

            if (salt == null)
            {
                salt = Crypter.Blowfish.GenerateSalt(options);
            }
            else
            {
                // A supplied salt is forced to exactly 22 characters, for example "abc" gains 19
                // trailing "0" characters.
                if (salt.Length > 22)
                {
                    salt = salt.Substring(0, 22);
                }
                while (salt.Length < 22)
                {
                    salt += "0";
                }
                // The "00" format pads the cost to two digits, so a cost of 5 gives the prefix
                // "$2y$05$".
                salt = "$2y$" + cost.ToString("00") + "$" + salt;
            }
           
            return Crypter.Blowfish.Crypt(password, salt);
        }


        public byte[] SHA1(byte[] s)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                return sha1.ComputeHash(s);
            }
        }


        public string SHA1(string s)
        {
            // BitConverter yields dash-separated uppercase pairs, so dashes are removed and the
            // result lowercased to match the MD5 output.
            return System.BitConverter.ToString(SHA1(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
        }


        public string MD5(string s)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding replaces each non-ASCII character with '?', unlike the UTF-8 used by
            // SHA1 and SHA256.
            var inputBytes = System.Text.Encoding.ASCII.GetBytes(s);
            var hash = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString().ToLower();
        }


        public byte[] SHA256(byte[] s)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return sha256.ComputeHash(s);
            }
        }


        public string SHA256(string s)
        {
            return System.BitConverter.ToString(SHA256(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
        }
      

        public string EncryptAES(IRijndaelParameters p, string unencrypted)
        {
            p.Initialize();
            return Convert.ToBase64String(this.EncryptAES(p, System.Text.Encoding.UTF8.GetBytes(unencrypted)));
        }


        public string DecryptAES(IRijndaelParameters p, string encrypted)
        {
            p.Initialize();
            return System.Text.Encoding.UTF8.GetString(this.DecryptAES(p, Convert.FromBase64String(encrypted)));
        }


        public byte[] EncryptAES(IRijndaelParameters p, byte[] buffer)
        {
            p.Initialize();
            // The cast assumes Initialize has stored an ICryptoTransform in Encryptor.
            return this.TransformAES(buffer, (ICryptoTransform)p.Encryptor);
        }


        public byte[] DecryptAES(IRijndaelParameters p, byte[] buffer)
        {
            p.Initialize();
            return this.TransformAES(buffer, (ICryptoTransform)p.Decryptor);
        }
      

        /// <summary>
        /// Handles the encryption/decryption process
        /// </summary>
        /// <param name="buffer">The buffer containing the data to transorm</param>
        /// <param name="transform">The ICryptoTransform function (encryptor/decryptor)</param>
        /// <returns>The transformed byte array</returns>
        private byte[] TransformAES(byte[] buffer, ICryptoTransform transform)
        {
            // The static lock serialises every transform in the process, since the encryptor and
            // decryptor cached on a parameter object are reused by all callers.
            lock (_lockTransformAES)
            {
                MemoryStream result = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(result, transform, CryptoStreamMode.Write))
                {
                    cs.Write(buffer, 0, buffer.Length);
                    // FlushFinalBlock writes the padded last block, and without it a trailing
                    // partial block would be missing from the output.
                    cs.FlushFinalBlock();
                }
                // ToArray still returns the bytes after the CryptoStream has closed the
                // MemoryStream.
                return result.ToArray();
            }
        }


        private static object _lockTransformAES = new object();


        public string RemoveDiacritics(string text)
        {
            // FormD splits "é" into "e" plus a combining accent, the accent is a NonSpacingMark
            // and is dropped, and FormC recomposes the rest, so "café" becomes "cafe".
            string s = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < s.Length; i++ )
            {
                Char c = s[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }


        public StandardCryptographyService()
        {
        }


        #endregion
    }
}
