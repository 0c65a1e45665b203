using System.Security.Cryptography;
using System.Text;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Stands a readable pseudonym in for an identifier (such as a device id) that must not be shown
    /// or sent as it is.
    /// </summary>
    public static class Pseudonymization
    {
        private const string Consonants = "bcdfghjklmnprstvz";
        private const string Vowels = "aeiou";

        /// <summary>
        /// A pronounceable hash: 12 letters, consonant and vowel by turns, taken from the SHA-256 of
        /// the text; the same text always gives the same pseudonym. Null counts as empty.
        /// </summary>
        public static string MakeVowelConsonantHash(string value)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            var result = new StringBuilder(12);
            for (int i = 0; i < 12; i++)
            {
                var letters = i % 2 == 0 ? Consonants : Vowels;
                result.Append(letters[hash[i] % letters.Length]);
            }
            return result.ToString();
        }
    }
}
