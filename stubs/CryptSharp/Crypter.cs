// Stand-in for CryptSharp's Crypter (the library is not served here): the Blowfish crypter that
// ALVITIACrypto calls, handing the bcrypt work on to BCrypt.Net-Next.
namespace CryptSharp
{
    public static class Crypter
    {
        public static readonly BlowfishCrypter Blowfish = new BlowfishCrypter();
    }
}
