/*
 * Shared framework types. Device activity entries and health snapshots are structs, and the enums
 * cover list order, edit modes, form control kinds, online mode, sync outcomes, scanner modes,
 * time states and user name formats. Several enums carry EnumMember values, so serializers that
 * honour that attribute write fixed strings instead of member names. Members without explicit
 * values are numbered from 0 in declaration order, so inserting or reordering members changes
 * their numbers.
 */
using System;
using System.Runtime.Serialization;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework {
	/// <summary>
	/// Device activity state entry
	/// </summary>
	public struct DeviceActivityStateEntry {
		/// <summary>
		/// TimeoutTimestamp is nullable, so an entry can have no timeout. KeepRunningAtLeastUntil
		/// always holds a value, which is the UnixTimestamp default when it is not set.
		/// </summary>
		public DeviceActivityStateToken Token;
		public DeviceActivityState State;
		public string Caller;
		public string Message;
		public UnixTimestamp? TimeoutTimestamp;
		public UnixTimestamp KeepRunningAtLeastUntil;
	}

	/// <summary>
	/// Device Health object (used for gathering device health information)
	/// </summary>
	public struct DeviceHealth {
		/// <summary>
		/// Battery level
		/// </summary>
		public double BatteryLevel;

		/// <summary>
		/// Disk space of current file/database volume
		/// </summary>
		public (long FreeBytes, long TotalBytes) DiskSpace;

		/// <summary>
		/// Last foreground usage timestamp
		/// </summary>
		public UnixTimestamp LastForegroundUsage;
	}

	/// <summary>
	/// ALVITIA framework enum definitions
	/// </summary>
	public enum CommonListOrder: int {
		/// <summary>
		/// No explicit values are given, so ID, KEY and VALUE are 0, 1 and 2, and ID is the
		/// default.
		/// </summary>
		ID,
		KEY,
		VALUE
	}
	/// <summary>
	/// This enum is backed by long, not int. VIEW = 0 makes a default-initialized DataHandleMode
	/// mean VIEW.
	/// </summary>
	public enum DataHandleMode: long {
		VIEW = 0,
		EDIT = 1
	}
	public enum DayTimeOrientation: int {
		VerticalHours,
		HorizontalHours
	}
	/// <summary>
	/// YES is 0 here, so a default-initialized value means YES, not NO.
	/// </summary>
	public enum EditInsideTabMode: long {
		YES = 0,
		NO = 1
	}
	/// <summary>
	/// DefaultNull is 0 and so is the default value of a FileLookupMode field.
	/// </summary>
	public enum FileLookupMode: int {
		DefaultNull,
		DefaultEmptyImage
	}
	public enum FmsControlInputType: int {
		/// <summary>
		/// Serializers that honour EnumMember map each member to the quoted string instead of its
		/// name.
		/// </summary>
		[EnumMember(Value = "")] None,
		[EnumMember(Value = "numberDecimal")] NumberDecimal,
		[EnumMember(Value = "date")] Date,
		[EnumMember(Value = "time")] Time,
		[EnumMember(Value = "dateTime")] DateTime
	}
	public enum FmsControlType: int {
		/// <summary>
		/// Serialized strings do not always follow member names. ValueContainer is written as
		/// "dummy", and the last two use upper case, one with a hyphen. Looking members up by name
		/// and by EnumMember value can therefore give different results.
		/// </summary>
		[EnumMember(Value = "")] None,
		[EnumMember(Value = "linearLayout")] LinearLayout,
		[EnumMember(Value = "editText")] EditText,
		[EnumMember(Value = "editTextMulti")] EditTextMulti,
		[EnumMember(Value = "spinner")] Spinner,
		[EnumMember(Value = "spinnerOther")] SpinnerOther,
		[EnumMember(Value = "spinnerShopPostool")] SpinnerShopPostool,
		[EnumMember(Value = "spinnerShopProduct")] SpinnerShopProduct,
		[EnumMember(Value = "spinnerShopMaterial")] SpinnerShopMaterial,
		[EnumMember(Value = "spinnerShopDepartment")] SpinnerShopDepartment,
		[EnumMember(Value = "spinnerShopDepartmentEdit")] SpinnerShopDepartmentEdit,
		[EnumMember(Value = "spinnerCompetitor")] SpinnerCompetitor,
		[EnumMember(Value = "spinnerCompetitorEdit")] SpinnerCompetitorEdit,
		[EnumMember(Value = "photoButton")] PhotoButton,
		[EnumMember(Value = "checkbox")] CheckBox,
		[EnumMember(Value = "barcodeScan")] BarcodeScan,
		[EnumMember(Value = "dummy")] ValueContainer,
		[EnumMember(Value = "text")] Text,
		[EnumMember(Value = "breaklineSmall")] BreaklineSmall,
		[EnumMember(Value = "signature")] Signature,
		[EnumMember(Value = "deliveryPostool")] DeliveryPostool,
		[EnumMember(Value = "deliveryProduct")] DeliveryProduct,
		[EnumMember(Value = "deliveryMaterial")] DeliveryMaterial,
		[EnumMember(Value = "typeMaterialList")] TypeMaterialList,
		[EnumMember(Value = "WEIGHTING")] Weighting,
		[EnumMember(Value = "VALIDATION-MESSAGE")] ValidationMessage,
	}
	public enum FmsFormTerm: int {
		[EnumMember(Value = "")] None,
		/// <summary>
		/// NONE is an alias for None, so both names share one value. Formatting that value may
		/// print either name.
		/// </summary>
		NONE = None,
		[EnumMember(Value = "SHOWBLOCK")] ShowBlock,
		[EnumMember(Value = "HIDEBLOCK")] HideBlock,
	}
	public enum HookState: int {
		/// <summary>
		/// The values are explicit, so UNKNOWN = 0 is the default.
		/// </summary>
		UNKNOWN=0
		,DONE_OK=1
		,DONE_FAILURE=2
	}
    public enum OnlineModeState {
        /// <summary>
        /// NONE through DISABLED take 0 to 9 in the order declared. NONE is the default.
        /// </summary>
        NONE, IDLE, QUEUED, WAIT_INTERNET, WAIT_API_CONNECTIVITY, WAIT_SYNC_PAGE, SOON_RUNNING, RUNNING, DONE, DISABLED
    }
	public enum PreventSavingHookResult: int {
		/// <summary>
		/// OK = 0, so a default-initialized result reads as OK.
		/// </summary>
		OK = 0,
		PREVENTED = 1
	}
    /// <summary>
    /// Process mode
    /// </summary>
    public enum ProcessMode: int {
		/// <summary>
		/// Unknown
		/// </summary>
		UNKNOWN,

		/// <summary>
		/// Foreground
		/// </summary>
		FOREGROUND,

		/// <summary>
		/// Background
		/// </summary>
		BACKGROUND,

		/// <summary>
		/// Both
		/// </summary>
		BOTH
	}
	public enum ResponsiveFormMode: int {
		/// <summary>
		/// ResponsiveFormMode and ResponsiveIdiom both use 1, 2 and 3 for S, M and L, so a cast
		/// between them keeps the size. Value 0 is Default in one and None in the other.
		/// </summary>
		Default = 0,
		S = 1,
		M = 2,
		L = 3,
	}
	public enum ResponsiveIdiom: int {
		None = 0,
		S = 1,
		M = 2,
		L = 3,
	}
	public enum SalutationType: int {
		NONE,
		MALE,
		FEMALE
	}
	/// <summary>
	/// Delegate that sets a NullableBool value on a BindableObject.
	/// </summary>
	public delegate void SetScopedPropertyFunc_NullableBool(BindableObject bindable, ALVITIA.Forms.Properties.NullableBool value);
	#region SyncDetailedStatus

	public enum SyncDetailedStatus: int {
		/// <summary>
		/// Values run from None = 0 to NoServerClusterSelected = 15. The eight Connectivity members
		/// sit together at 4 through 11.
		/// </summary>
		None,
		Success,
		Skipped,
		UnknownError,
		ConnectivityLost,
		ConnectivityBad,
		ConnectivityUnknownError,
		ConnectivityCaptivePortal,
		ConnectivityDnsFailure,
		ConnectivityRefused,
		ConnectivityNoRoute,
		ConnectivityTimeout,
		BugServerSoftware,
		DatabaseBusy,
		DatabaseError,
		NoServerClusterSelected
	}

	#endregion SyncDetailedStatus

	#region SyncProcessResultStatus

	public enum SyncProcessResultStatus: int {
		/// <summary>
		/// SyncProcessResultStatus and SyncStepResultStatus share the same four members with the
		/// same values. Converting between them by number keeps the meaning.
		/// </summary>
		None,
		Success,
		Skipped,
		Failure
	}

	#endregion SyncProcessResultStatus

	#region SyncStepAttemptResultStatus

	public enum SyncStepAttemptResultStatus: int {
		/// <summary>
		/// None is 0 here as well, so an unset attempt result is None, not Success. Failure is
		/// split into FatalError (3) and ErrorButRetryPossible (4).
		/// </summary>
		None,
		/// <summary>
		/// Success
		/// </summary>
		Success,

		/// <summary>
		/// Skipped
		/// </summary>
		Skipped,

		/// <summary>
		/// Fatal error, cannot continue
		/// </summary>
		FatalError,

		/// <summary>
		/// Error but retrying possible
		/// </summary>
		ErrorButRetryPossible
	}

	#endregion SyncStepAttemptResultStatus

	#region SyncStepResultStatus

	public enum SyncStepResultStatus: int {
		None,
		Success,
		Skipped,
		Failure
	}

	#endregion SyncStepResultStatus

	public enum SyncUploadQueueFileTable {
		/// <summary>
		/// File is 0 and so is the default table.
		/// </summary>
		File,
		ShopAsset
	}
	#region TeraT5100ModeControl

	public enum Tera_T5100_Mode {
		/// <summary>
		/// The values are separate bits (1, 2, 4), but there is no Flags attribute. A combined
		/// value such as HID | SPP = 3 formats as "3", not as member names.
		/// </summary>
		None = 0,
		HID = 1,
		SPP = 2,
		BLE = 4,
	}

	#endregion TeraT5100ModeControl

	/// <summary>
	/// Time state
	/// </summary>
	public enum TimeState: int {
		/// <summary>
		/// Unknown
		/// </summary>
		UNKNOWN,

		/// <summary>
		/// Idle
		/// </summary>
		IDLE,

		/// <summary>
		/// Work
		/// </summary>
		WORK,

		/// <summary>
		/// Break
		/// </summary>
		BREAK
	}
	public enum UserFormatType: int {
		/// <summary>
		/// LONG is 0, so an unset format type means LONG.
		/// </summary>
		LONG,
		SHORT,
		ALWAYS_FULL_NAME
	}
}
