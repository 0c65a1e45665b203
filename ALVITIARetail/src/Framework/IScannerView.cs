using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Barcode;
using Xamarin.Forms;

namespace ALVITIA.Framework {
	/// <summary>
	/// Camera barcode scanner view. Results are delivered through command_result, and options may
	/// be omitted as null. AutoFocus has an overload that focuses on the point x, y.
	/// </summary>
	public interface IScannerView {
		/// <summary>
		/// Start scanning
		/// </summary>
		void StartScanning(Command<Result> command_result, MobileBarcodeScanningOptions options = null);

		/// <summary>
		/// Stop scanning
		/// </summary>
		void StopScanning();

		/// <summary>
		/// Pause analysis
		/// </summary>
		void PauseAnalysis();

		/// <summary>
		/// Resume analysis
		/// </summary>
		void ResumeAnalysis();

		/// <summary>
		/// Toggle torch
		/// </summary>
		void Torch(bool on);

		/// <summary>
		/// Auto focus
		/// </summary>
		void AutoFocus();

		/// <summary>
		/// Auto focus
		/// </summary>
		void AutoFocus(int x, int y);

		/// <summary>
		/// Toggle torch
		/// </summary>
		void ToggleTorch();

		/// <summary>
		/// Whether torch is currently turned on
		/// </summary>
		bool IsTorchOn { get; }

		/// <summary>
		/// True if analyzing
		/// </summary>
		bool IsAnalyzing { get; }

		/// <summary>
		/// True if this device has a torch
		/// </summary>
		bool HasTorch { get; }
	}
}
