using ALVITIA.Crypto;
using ALVITIA.Framework;
using Xunit;

namespace ALVITIA.Tests.Crypto
{
    public class StandardCryptographyServiceTests
    {
        private readonly ICryptographyService _crypto = new StandardCryptographyService();

        [Fact]
        public void BcryptHashVerifiesItsPasswordAndRefusesAnother()
        {
            var hash = _crypto.PasswordHash_Bcrypt("s3cret", cost: 5);

            Assert.StartsWith("$2y$05$", hash);
            Assert.True(_crypto.PasswordVerify_Bcrypt("s3cret", hash));
            Assert.False(_crypto.PasswordVerify_Bcrypt("s3cret!", hash));
        }

        [Fact]
        public void BcryptWithGivenSaltPadsItAndRepeats()
        {
            var a = _crypto.PasswordHash_Bcrypt("pw", cost: 5, salt: "abc");
            var b = _crypto.PasswordHash_Bcrypt("pw", cost: 5, salt: "abc");

            Assert.Equal(a, b);
            Assert.StartsWith("$2y$05$abc000000000000000000", a);
        }

        [Fact]
        public void AesEncryptThenDecryptGivesTheInputBack()
        {
            var p = new DK_RijndaelParameters();
            var encrypted = _crypto.EncryptAES(p, "Grüße, world");

            Assert.NotEqual("Grüße, world", encrypted);
            Assert.Equal("Grüße, world", _crypto.DecryptAES(p, encrypted));
        }

        [Fact]
        public void HashesOfAKnownInputGiveTheirKnownDigests()
        {
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", _crypto.SHA1("abc"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", _crypto.MD5("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", _crypto.SHA256("abc"));
        }

        [Fact]
        public void HexStringsRoundTripAndEmptyGivesEmpty()
        {
            Assert.Equal(new byte[] { 0x0a, 0xff }, _crypto.GetHexStringToBytes(_crypto.GetBytesToHexString(new byte[] { 0x0a, 0xff })));
            Assert.Empty(_crypto.GetHexStringToBytes(""));
            Assert.Equal("", _crypto.GetBytesToHexString(null));
        }
    }
}
