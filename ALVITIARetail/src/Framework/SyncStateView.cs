/*
 * SyncState pairs display text with SyncStateFlags. Each flag is its own bit, so flags combine;
 * for example, Running | Error = 0x04 | 0x10 = 0x14.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework {
	public struct SyncState {
		public string Text;
		public SyncStateFlags Flags;
	}

	[Flags]
	public enum SyncStateFlags {
		SyncPageDisabled = 0x0001,
		Starting = 0x0002,
		Running = 0x0004,
		RecentlyDone = 0x0008,
		Error = 0x0010
	}
}
