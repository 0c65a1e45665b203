using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public class PseudonymizationTests
    {
        [Fact]
        public void MachineNameHashIsStablePronounceableAndHidesTheName()
        {
            var hash = Pseudonymization.MakeVowelConsonantHash("358240051111110");

            Assert.Equal(hash, Pseudonymization.MakeVowelConsonantHash("358240051111110"));
            Assert.NotEqual(hash, Pseudonymization.MakeVowelConsonantHash("358240051111111"));
            Assert.Matches("^([bcdfghjklmnprstvz][aeiou]){6}$", hash);
        }
    }
}
