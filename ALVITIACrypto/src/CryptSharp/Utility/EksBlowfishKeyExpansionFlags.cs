using System;

namespace CryptSharp.Utility
{
    /// <summary>
    /// Contains configuration options for the EksBlowfish key expansion step.
    /// </summary>
    [Flags]
    public enum EksBlowfishKeyExpansionFlags
    {
        /// <summary>
        /// No additional special properties apply.
        /// </summary>
        None = 0,
        /// <summary>
        /// Sign extension is a buggy behavior of the EksBlowfish algorithm where signed 8 bit
        /// types were used instead of unsigned 8 bit types in a certain step of key expansion.
        /// </summary>
        EmulateCryptBlowfishSignExtensionBug = 1,
    }
}
