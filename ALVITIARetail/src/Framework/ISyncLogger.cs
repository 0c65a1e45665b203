using System;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	/// <summary>
	/// Progress is available as one value or as a pair. Factor comes with HasFactor, which reports
	/// whether one is set.
	/// </summary>
	public interface ISyncLogger {
		/// <summary>
		/// Get progress
		/// </summary>
		double GetProgress();

		/// <summary>
		/// Progress factor
		/// </summary>
		double Factor { get; }

		/// <summary>
		/// True if a factor is set
		/// </summary>
		bool HasFactor { get; }

		/// <summary>
		/// Get progress detailed
		/// </summary>
		(double, double) GetProgressDetailed();

		/// <summary>
		/// Get message
		/// </summary>
		string GetMessage();

		/// <summary>
		/// Get message parts
		/// </summary>
		SyncLogMessagePart GetMessageParts();

		/// <summary>
		/// Reset
		/// </summary>
		void Reset();

		/// <summary>
		/// Finish
		/// </summary>
		void Finish();

		/// <summary>
		/// Send update
		/// </summary>
		void SendUpdate();
	}
}
