/*
 * Model-level enums for notification state, activity type, assignment source, confirmation,
 * division clusters, divisions, dunning items and dunning status, plus a listener called
 * asynchronously when the app notification state changes.
 */
using ALVITIA.Forms;

namespace ALVITIA.Models {
	#region AppNotificationState

	public enum AppNotificationState: int {
		NONE,
		ALL_SEEN,
		SOME_NEW
	}

	#endregion AppNotificationState

	#region AppUserActivityType

	public enum AppUserActivityType: int {
		OTHER,
		SHOP
	}

	#endregion AppUserActivityType

	#region AssignmentSource

	public enum AssignmentSource: int {
		NONE = 0,
		ALGO = 1,
		HARDCODED = 2
	}

	#endregion AssignmentSource

	#region ConfirmationStatus

	public enum ConfirmationStatus: int {
		NONE,
		ACCEPTED,
		DECLINED,
		ACCEPTED_FINAL,
		DECLINED_FINAL
	}

	#endregion ConfirmationStatus

	#region DivisionClusters

	public enum DivisionClusters: int {
		/// <summary>
		/// DivisionClusters.CM and Divisions.CM both equal 0 but belong to different types.
		/// Comparing them needs a cast.
		/// </summary>
		CM = 0,
		IM = 1,
		CE = 2
	}

	#endregion DivisionClusters

	#region Divisions

	public enum Divisions: int {
		CM = 0,
		HHP = 1,
		DSC = 2,
		DAV = 3,
		CTV = 4,
		SHA = 5,
		ITC = 6
	}

	#endregion Divisions
	#region DunningItemStatus

	public enum DunningItemStatus: int {
		/// <summary>
		/// Numbering starts at 1, so default(DunningItemStatus), which is 0, matches no named
		/// member.
		/// </summary>
		_PICKED_UP = 1,
		_MISSING1 = 2,
		_MISSING2 = 3,
		_SHOP_OWN = 4,
		_STOLEN = 5,
		_SWITCHED_SHOP = 6
	}

	#endregion DunningItemStatus

	#region DunningStatus

	public enum DunningStatus: int {
		/// <summary>
		/// _CLOSED is 10, which leaves 5 to 9 unnamed. A check such as status &lt; _CLOSED holds
		/// for every other member.
		/// </summary>
		_OPEN = 0,
		_PROGRESS = 1,
		_EMAIL_SENT = 2,
		_PACKAGE_SENT = 3,
		_REJECTED = 4,
		_CLOSED = 10,
	}

	#endregion DunningStatus

	#region IAppNotificationStateListener

	public interface IAppNotificationStateListener {
		/// <summary>
		/// Returns a Task, so a caller can await the listener's handling of the new state.
		/// </summary>
		System.Threading.Tasks.Task AppNotificationStateChangedAsync(AppNotificationState state);
	}

	#endregion IAppNotificationStateListener
}
