/*
 * Target that receives a SyncLoggerCollection each time an update is sent.
 */
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	public interface ISyncLoggerTarget {
		void SendUpdate(SyncLoggerCollection logger);
	}
}
