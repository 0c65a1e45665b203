namespace ALVITIA.Barcode
{
    /// <summary>
    /// Symbology of a scanned barcode (names as in ZXing); a scan may be limited to some of them.
    /// </summary>
    public enum BarcodeFormat
    {
        EAN_8,
        EAN_13,
        CODE_128,
    }
}
