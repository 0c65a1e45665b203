using System;
using ALVITIA.Barcode;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Camera barcode scanner in a page. While IsScanning the platform's renderer reads codes with
    /// the camera; IsAnalyzing pauses and resumes the reading without closing the camera, IsTorchOn
    /// switches its light. Each code read is raised as OnScanResult.
    /// </summary>
    public class BarcodeScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(BarcodeScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(BarcodeScannerView), true);

        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(BarcodeScannerView), false);

        public event Action<Result> OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// Options of the next scanning session; null scans with the defaults.
        /// </summary>
        public MobileBarcodeScanningOptions Options { get; set; }

        public void SendBarcodeResult(Result result)
        {
            OnScanResult?.Invoke(result);
        }
    }
}
