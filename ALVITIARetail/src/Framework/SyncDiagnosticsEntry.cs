/*
 * Builds trees of diagnostic entries for sync runs and turns them into JSON.
 * StructuredJsonEntry<T> holds a list of children, each pointing back to its parent, plus a
 * key/value property dictionary, and only "properties" and "children" are written to JSON.
 * BaseSyncDiagnostics keeps all of its own state in that dictionary and stores times as Unix
 * milliseconds. Before each Serialize it writes derived finish time and durations into the
 * dictionary, children first. The sealed subclasses layer typed properties over the same
 * dictionary, and SyncLogDiagnostics children are created by the Info, Warning and Error helpers.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.MoreLinq;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Framework {
	/// <summary>
	/// Opt-in means only members marked JsonProperty are written, so Parent and the public Children
	/// are left out and the back reference does not loop the output.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class StructuredJsonEntry<T> where T: StructuredJsonEntry<T> {
		private readonly AtomicArray<T> _children = new AtomicArray<T>();
		private readonly AtomicDictionary<SettingsKey, SettingsValue> _properties = new AtomicDictionary<SettingsKey, SettingsValue>();

		public T Parent { get; private set; }

		public ImmutableArray<T> Children => _children.ImmutableArray;

		public AtomicDictionary<SettingsKey, SettingsValue> Properties => _properties;

		/// <summary>
		/// Repeats for direct children what AddChild already does; deeper levels are not visited.
		/// </summary>
		public void FixInheritance() {
			foreach (var c in _children)
				c.Parent = (T)this;
		}

		/// <summary>
		/// A null value is ignored. Parent is overwritten, so a node added under a second parent
		/// points at the last one.
		/// </summary>
		public void AddChild(T value) {
			if (value == null)
				return;
			value.Parent = (T)this;
			_children.Add(value);
		}

		/// <summary>
		/// Builds the child with the factory, attaches it and returns it typed as T2, so the caller
		/// can keep configuring it.
		/// </summary>
		public T2 AddChild<T2>(Func<T2> func) where T2: T {
			var value = func();
			AddChild(value);
			return value;
		}

		/// <summary>
		/// Creates T2 through its parameterless constructor and hands it back through out; Info,
		/// Warning and Error use this form.
		/// </summary>
		public void AddChild<T2>(out T2 out_child) where T2: T, new() {
			var value = FastActivator.CreateInstance<T2>();
			AddChild(value);
			out_child = value;
		}

		/// <summary>
		/// Setting from JSON clears the current properties first, so constructor values such as
		/// Title and TimeCreated are replaced by the stored ones; a null value leaves the
		/// dictionary empty.
		/// </summary>
		[JsonProperty("properties")]
		private ImmutableDictionary<SettingsKey, SettingsValue> _json_properties {
			get => _properties.ImmutableDictionary;
			set {
				_properties.Clear();
				if (value != null)
					foreach (var (k, v) in value)
						_properties.Add(k, v);
			}
		}
		/// <summary>
		/// Unlike properties, this setter appends without clearing and goes through AddChild, so
		/// each deserialized child gets its Parent; a default array adds nothing.
		/// </summary>
		[JsonProperty("children")]
		private ImmutableArray<T> _json_children {
			get => _children.ImmutableArray;
			set {
				if (!value.IsDefault)
					foreach (var c in value)
						AddChild(c);
			}
		}

		/// <summary>
		/// A static field in a generic class, so there is one lock per closed type T, and all
		/// BaseSyncDiagnostics trees serialize one at a time.
		/// </summary>
		private static readonly object _lock_serialize = new object();

		/// <summary>
		/// Derived values are written into Properties just before output, because they depend on
		/// the tree as it is at that moment.
		/// </summary>
		public string Serialize(bool inline) {
			lock (_lock_serialize) {
				_prepareForSerialization();
				return this.ToJson(inline, true);
			}
		}

		/// <summary>
		/// Recurses depth first; overrides call base first, so children are prepared before the
		/// node itself.
		/// </summary>
		protected virtual void _prepareForSerialization() {
			foreach (var child in Children)
				child._prepareForSerialization();
		}
	}

	public abstract class BaseSyncDiagnostics: StructuredJsonEntry<BaseSyncDiagnostics> {
		/// <summary>
		/// Each entry starts with TimeCreated set to the current UTC time, from which DurationGross
		/// is measured.
		/// </summary>
		protected BaseSyncDiagnostics() {
			Title = "no title";
			TimeCreated = DateTimeOffset.UtcNow;
		}

		protected override void _prepareForSerialization() {
			base._prepareForSerialization();
			// These three keys are written only here, so they are absent from Properties until the
			// first Serialize and then reflect the tree at that time.
			Properties["TimeFinished"] = TimeFinished.ToUnixTimeMilliseconds();
			Properties["DurationGross"] = DurationGross;
			Properties["DurationNet"] = DurationNet;
		}

		/// <summary>
		/// Stored as Unix milliseconds, with 0 for unset: reading 0 gives default and setting
		/// default stores 0, so the unset state survives the round trip. TimeStart and TimeStop
		/// work the same way.
		/// </summary>
		public DateTimeOffset TimeCreated {
			get {
				var l = (long)Properties.GetValueOrDefault("TimeCreated", 0);
				return l == 0 ? default : DateTimeOffset.FromUnixTimeMilliseconds(l);
			}
			set => Properties["TimeCreated"] = value != default ? value.ToUnixTimeMilliseconds() : 0;
		}

		/// <summary>
		/// The latest of this node's created, start and stop times and each child's own
		/// TimeFinished, found recursively. With created 1000, start 1200, stop 1800 and a child
		/// finishing at 2500, the result is 2500; unset times are default and never exceed a set
		/// one.
		/// </summary>
		public DateTimeOffset TimeFinished =>
				Children.Select(c => c.TimeFinished)
					.Extend(new[] {
						TimeCreated,
						TimeStart,
						TimeStop})
					.Where(t => true)
					.MaxBy(t => t);

		/// <summary>
		/// Continuing that example, 2500 minus 1000 gives 1500 ms.
		/// </summary>
		public long DurationGross => (long)(TimeFinished - TimeCreated).TotalMilliseconds;

		public DateTimeOffset TimeStart {
			get {
				var l = (long)Properties.GetValueOrDefault("TimeStart", 0);
				return l == 0 ? default : DateTimeOffset.FromUnixTimeMilliseconds(l);
			}
			set => Properties["TimeStart"] = value != default ? value.ToUnixTimeMilliseconds() : 0;
		}

		public DateTimeOffset TimeStop {
			get {
				var l = (long)Properties.GetValueOrDefault("TimeStop", 0);
				return l == 0 ? default : DateTimeOffset.FromUnixTimeMilliseconds(l);
			}
			set => Properties["TimeStop"] = value != default ? value.ToUnixTimeMilliseconds() : 0;
		}

		/// <summary>
		/// Zero unless both ends are set; with start 1200 and stop 1800 it gives 600.
		/// </summary>
		public long DurationNet => TimeStop == default || TimeStart == default ? 0 : (long)(TimeStop - TimeStart).TotalMilliseconds;

		/// <summary>
		/// Meant for a using block: the tracker starts net time when created and stops it when
		/// disposed.
		/// </summary>
		public IDisposable TrackNetTime() => new NetTimeTracker(this);

		public string Title {
			// A missing or non-string Title reads as an empty string, because the fallback value
			// is not a string.
			get => Properties.GetValueOrDefault("Title", 0).Value as string ?? "";
			set => Properties["Title"] = value ?? "";
		}

		/// <summary>
		/// Each of these three helpers logs the text and also records it as a SyncLogDiagnostics
		/// child with the matching level, so it shows up in the serialized tree.
		/// </summary>
		internal void Info(string s) {
			Log.Information(s);
			AddChild(out SyncLogDiagnostics child);
			child.Message = s;
			child.Level = "Info";
		}

		internal void Warning(string s) {
			Log.Warning(s);
			AddChild(out SyncLogDiagnostics child);
			child.Message = s;
			child.Level = "Warning";
		}

		internal void Error(string s) {
			Log.Error(s);
			AddChild(out SyncLogDiagnostics child);
			child.Message = s;
			child.Level = "Error";
		}

		/// <summary>
		/// Only the first call sets the start, so repeated starts or nested trackers keep the
		/// earliest time.
		/// </summary>
		public void StartNetTime() {
			if (TimeStart == default)
				TimeStart = DateTimeOffset.UtcNow;
		}

		/// <summary>
		/// Overwritten on every call, so the latest stop wins.
		/// </summary>
		public void StopNetTime() {
			TimeStop = DateTimeOffset.UtcNow;
		}

		private class NetTimeTracker: IDisposable {
			private readonly BaseSyncDiagnostics _that;

			public NetTimeTracker(BaseSyncDiagnostics that) {
				_that = that;
				that.StartNetTime();
			}

			public void Dispose() => _that.StopNetTime();
		}
	}

	public sealed class DummySyncDiagnostics: BaseSyncDiagnostics {
		public DummySyncDiagnostics() {
			Title = "dummy";
		}
	}

	public sealed class SyncLogDiagnostics: BaseSyncDiagnostics {
		public SyncLogDiagnostics() {
			Title = "Log";
		}

		public string Level {
			get => Properties.GetValueOrDefault("Level", string.Empty).Value as string ?? string.Empty;
			set => Properties["Level"] = value ?? string.Empty;
		}

		public string Message {
			get => Properties.GetValueOrDefault("Message", string.Empty).Value as string ?? string.Empty;
			set => Properties["Message"] = value ?? string.Empty;
		}
	}

	public sealed class SyncProcessGroupDiagnostics: BaseSyncDiagnostics {
		public SyncProcessGroupDiagnostics() {
			// Written explicitly in the constructor, so the key is present in the JSON even if it
			// is never set later.
			IsFinished = false;
		}

		public string UniqueId {
			get => Properties.GetValueOrDefault("UniqueId", string.Empty).Value as string ?? string.Empty;
			set => Properties["UniqueId"] = value ?? string.Empty;
		}

		public bool IsFinished {
			get => (bool)Properties.GetValueOrDefault("IsFinished", false);
			set => Properties["IsFinished"] = value;
		}
	}

	public sealed class PingDiagnostics: BaseSyncDiagnostics {
		public PingDiagnostics() {
		}

		public string NetworkStatusWrittenOut {
			get => Properties.GetValueOrDefault("NetworkStatusWrittenOut", string.Empty).Value as string ?? string.Empty;
			set => Properties["NetworkStatusWrittenOut"] = value ?? string.Empty;
		}

		public bool Ok {
			get => (bool)Properties.GetValueOrDefault("Ok", false);
			set => Properties["Ok"] = value;
		}

		public bool CaptivePortal {
			get => (bool)Properties.GetValueOrDefault("CaptivePortal", false);
			set => Properties["CaptivePortal"] = value;
		}

		public bool NotSecure {
			get => (bool)Properties.GetValueOrDefault("NotSecure", false);
			set => Properties["NotSecure"] = value;
		}

		public bool NotAuthenticated {
			get => (bool)Properties.GetValueOrDefault("NotAuthenticated", false);
			set => Properties["NotAuthenticated"] = value;
		}

		public bool NotAuthenticatedMissingUser {
			get => (bool)Properties.GetValueOrDefault("NotAuthenticatedMissingUser", false);
			set => Properties["NotAuthenticatedMissingUser"] = value;
		}

		public bool NotAuthenticatedWrongPassword {
			get => (bool)Properties.GetValueOrDefault("NotAuthenticatedWrongPassword", false);
			set => Properties["NotAuthenticatedWrongPassword"] = value;
		}

		public bool PasswordExpired {
			get => (bool)Properties.GetValueOrDefault("PasswordExpired", false);
			set => Properties["PasswordExpired"] = value;
		}

		/// <summary>
		/// Unlike the string properties above, Exception and Message keep null rather than turning
		/// it into an empty string.
		/// </summary>
		public string Exception {
			get => (string)Properties.GetValueOrDefault("Exception", null);
			set => Properties["Exception"] = value;
		}

		public string Message {
			get => (string)Properties.GetValueOrDefault("Message", null);
			set => Properties["Message"] = value;
		}

		/// <summary>
		/// Copies a Connectivity result into properties. The network status is written as its
		/// matching flags joined with commas, and the exception is stored as its ToString text, or
		/// null.
		/// </summary>
		public void Set(Connectivity value) {
			NetworkStatusWrittenOut = value.NetworkStatus.GetAllMatchingFlags().Join(",");
			Ok = value.Ok;
			CaptivePortal = value.CaptivePortal;
			NotSecure = value.NotSecure;
			NotAuthenticated = value.NotAuthenticated;
			NotAuthenticatedMissingUser = value.NotAuthenticatedMissingUser;
			NotAuthenticatedWrongPassword = value.NotAuthenticatedWrongPassword;
			PasswordExpired = value.PasswordExpired;
			Exception = value.Exception?.ToString();
			Message = value.Message;
		}
	}

	public sealed class PingRequestDiagnostics: BaseSyncDiagnostics {
		public PingRequestDiagnostics() {
		}
	}
}
