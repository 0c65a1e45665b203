namespace ALVITIA.Framework
{
    /// <summary>
    /// Options of a camera barcode scanning session (IScannerView.StartScanning); the defaults
    /// scan every supported format.
    /// </summary>
    public sealed class MobileBarcodeScanningOptions
    {
    }
}
