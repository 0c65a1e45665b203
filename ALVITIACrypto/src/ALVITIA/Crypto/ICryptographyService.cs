/*
 * Declares a service contract for bcrypt and older salted password hashing and checking, SHA-1,
 * MD5 and SHA-256 digests, hex conversion, AES encryption with a parameter object, and diacritic
 * removal.
 */
using System.Security.Cryptography;

namespace ALVITIA.Crypto
{
    public interface ICryptographyService : IService
    {
        bool PasswordVerify_Bcrypt(string password, string cryptedPassword);
        string PasswordHash_Bcrypt(string password, int cost = 0, string salt = null);

        /// <summary>
        /// The older scheme takes its salt as a separate argument, so callers must keep it beside
        /// the stored hash.
        /// </summary>
        bool PasswordVerify_Old(string password, string cryptedPassword, string salt);
        string PasswordHash_Old(string password, string salt);

        byte[] SHA1(byte[] s);
        string SHA1(string s);
        string MD5(string s);
        byte[] SHA256(byte[] s);
        string SHA256(string s);

        byte[] GetHexStringToBytes(string value);
        string GetBytesToHexString(byte[] value);

        string EncryptAES(IRijndaelParameters p, string unencrypted);
        string DecryptAES(IRijndaelParameters p, string encrypted);
        byte[] EncryptAES(IRijndaelParameters p, byte[] buffer);
        byte[] DecryptAES(IRijndaelParameters p, byte[] buffer);
        string RemoveDiacritics(string text);
    }
}
