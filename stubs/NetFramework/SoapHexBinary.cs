// Stand-in for .NET Framework's SoapHexBinary (xsd:hexBinary), which .NET 10 does not have.
using System;

namespace System.Runtime.Remoting.Metadata.W3cXsd2001
{
    public sealed class SoapHexBinary
    {
        public byte[] Value { get; set; }

        public SoapHexBinary(byte[] value) => Value = value;

        public static SoapHexBinary Parse(string value) => new SoapHexBinary(Convert.FromHexString(value));

        public override string ToString() => Convert.ToHexString(Value);
    }
}
