// Stand-in for CryptSharp's CrypterOptions and CrypterOption: the options a crypter reads.
using System.Collections.Generic;

namespace CryptSharp
{
    public class CrypterOptions : Dictionary<CrypterOption, object>
    {
    }

    public sealed class CrypterOption
    {
        public static readonly CrypterOption Rounds = new CrypterOption("Rounds");
        public static readonly CrypterOption Variant = new CrypterOption("Variant");

        private readonly string _key;

        private CrypterOption(string key) => _key = key;

        public override string ToString() => _key;
    }
}
