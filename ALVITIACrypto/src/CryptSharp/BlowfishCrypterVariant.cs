namespace CryptSharp
{
    /// <summary>
    /// Contains possible variants of the BCrypt EksBlowfish crypsis algorithm.
    /// </summary>
    public enum BlowfishCrypterVariant
    {
        /// <summary>
        /// Variant has not been specified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Provides variable length, sign-extended compatibility.
        /// </summary>
        Compatible = 1,
        /// <summary>
        /// Provides variable length compatibility without sign extension.
        /// </summary>
        Corrected = 2,
    }
}
