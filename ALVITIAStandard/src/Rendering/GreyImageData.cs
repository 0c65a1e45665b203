namespace ALVITIA.Rendering
{
	public struct GreyImageData
	{
		public byte[] ByteArray;
	}
}
