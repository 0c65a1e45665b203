namespace CryptSharp.Utility
{
    /// <summary>
    /// Represents a method taking a single character as input that can filter or
    /// ignore that character and returns a character to use specific to the base-64
    /// encoding process.
    /// </summary>
    public delegate char BaseEncodingDecodeFilterCallback(char originalCharacter);
}
