/*
 * Plain field bag describing an NFC tag: its NDEF message, technology list, capability flags,
 * identifier and maximum size.
 */
using System.Collections;
using NdefLibrary.Ndef;

namespace ALVITIA.Forms
{
	public class NfcFormsTag
	{
		public NdefMessage NdefMessage;
		public IList TechList;
		public bool IsNdefSupported;
		public bool IsWriteable;
		public bool IsConnected;
		public byte[] Id;
		public int MaxSize;
	}
}
