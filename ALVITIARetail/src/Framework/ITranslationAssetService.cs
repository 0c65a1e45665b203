using System.Collections.Immutable;
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Standard.Exceptions;

namespace ALVITIA.Framework {
	/// <summary>
	/// The check methods return bool. DownloadPoFiles reports to the given logger and diagnostics.
	/// </summary>
	public interface ITranslationAssetService: IService {
		/// <summary>
		/// Check if translation assets exist
		/// </summary>
		bool CheckTranslationAssetsExist();

		/// <summary>
		/// Check if newer translation assets are available
		/// </summary>
		bool CheckNewerTranslationAssetsAvailable();

		/// <summary>
		/// Extract translation assets
		/// </summary>
		void ExtractTranslationAssets();

		/// <summary>
		/// Download translation assets
		/// </summary>
		void DownloadPoFiles(IWindowContext window_context, SyncLogger logger, BaseSyncDiagnostics diag);
	}
}
