namespace ALVITIA.Barcode
{
    /// <summary>
    /// One scanned barcode: its text and its symbology.
    /// </summary>
    public sealed class Result
    {
        public string Text { get; }
        public BarcodeFormat BarcodeFormat { get; }

        public Result(string text, BarcodeFormat barcode_format)
        {
            Text = text;
            BarcodeFormat = barcode_format;
        }

        public override string ToString() => $"{BarcodeFormat}: {Text}";
    }
}
