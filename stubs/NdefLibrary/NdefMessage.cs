// Stand-in for NdefLibrary's NdefMessage (the library is not served here): an NDEF message is
// the list of records read from or written to an NFC tag.
using System.Collections.Generic;

namespace NdefLibrary.Ndef
{
    public class NdefMessage : List<NdefRecord>
    {
    }

    /// <summary>
    /// One record of an NDEF message: its type name and its payload bytes.
    /// </summary>
    public class NdefRecord
    {
        public byte[] Type { get; set; }
        public byte[] Payload { get; set; }
    }
}
