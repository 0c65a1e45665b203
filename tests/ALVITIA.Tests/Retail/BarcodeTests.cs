using ALVITIA.Framework;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    public class BarcodeTests
    {
        [Fact]
        public void AnEan13IsToldApartFromASerialByItsCheckDigit()
        {
            Assert.True(EAN_13.IsValid("4006381333931"));
            Assert.False(EAN_13.IsValid("4006381333932"));
            Assert.False(EAN_13.IsValid("SN-4006381333"));
        }
    }
}
