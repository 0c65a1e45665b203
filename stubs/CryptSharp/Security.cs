// Stand-in for CryptSharp.Utility's Security and SecureComparison helpers.
using System;

namespace CryptSharp.Utility
{
    public static class Security
    {
        public static void Clear(Array array)
        {
            if (array != null)
            {
                Array.Clear(array, 0, array.Length);
            }
        }
    }

    public static class SecureComparison
    {
        /// <summary>Compares in time that depends on the length alone, not on where they differ.</summary>
        public static bool Equals(string potentialPassword, string referencePassword)
        {
            if (potentialPassword == null || referencePassword == null)
            {
                return false;
            }
            int diff = potentialPassword.Length ^ referencePassword.Length;
            for (int i = 0; i < potentialPassword.Length; i++)
            {
                diff |= potentialPassword[i] ^ referencePassword[i % Math.Max(1, referencePassword.Length)];
            }
            return diff == 0;
        }
    }
}
