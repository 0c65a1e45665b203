/*
 * A base class for pages that runs each page through a lifecycle of ordered events: initialize,
 * appearing, appeared, reappearing, reappeared, disappearing, disappeared and disposing. The
 * constructor attaches, to those events, the overridable When* methods, its own element and
 * permission work, child controls that implement IControlWithNavigationEvents, and expression
 * hooks configured for the page's name. A navigation service drives the lifecycle through the
 * explicit IPageNavigationController methods, which catch failures, report them and then update
 * the public counters. Named VisualElement fields are found by reflection and kept in a shared
 * element list. That list feeds permission updates, validation through IPageValidationController,
 * XAML value loading and serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms.Properties;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Xaml;
using Xamarin.Forms;
using static ALVITIA.Logging.StaticLog;

namespace ALVITIA.Forms {
	public abstract class BasePageControl : ContentView, IWindowContextReference, IPageNavigationController, IPageValidationController, ISerializableControl {
		/// <summary>
		/// Both the wrapper and the window context come from the constructor argument and never
		/// change. The same window context is handed to every OrderedEvent and every error dialog.
		/// </summary>
		protected readonly IWindowContext _window_context;
		protected readonly Wrapper _wrapper;
		/// <summary>
		/// One instance is reused for the page's whole life. GetSerializableState refreshes it
		/// through _updateSerializableState before returning it.
		/// </summary>
		protected readonly SerializableState _serializable_state = new SerializableState ();
		/// <summary>
		/// This is true when the runtime type has a constructor taking (IWindowContext) or
		/// (IWindowContext, SerializedState). Serialization also requires the settable
		/// IsDeserializable property.
		/// </summary>
		protected readonly bool _is_deserializable;
		private readonly PermissionsHandler _permissions;
		/// <summary>
		/// This holds the current snapshot of named elements. The Appearing handlers, Initialize,
		/// binding-context changes and ForceUpdateControlPermissionsAsync replace it, and
		/// Disappeared and Disposing empty it.
		/// </summary>
		private readonly AtomicArray<VisualElement> _elements = new AtomicArray<VisualElement> ();
		/// <summary>
		/// Entries are never removed while the page lives. Removing a descendant only sets IsActive
		/// to false, so a control that is re-added reuses its entry and its handlers.
		/// </summary>
		private readonly AtomicArray<ControlWithNavigationEventsEntry> _controls_with_navigation_events = new AtomicArray<ControlWithNavigationEventsEntry> ();
		private string _title;
		protected PageType _page_type;

		public readonly OrderedEvent Initialize;
		public readonly OrderedEvent Appearing;
		public readonly OrderedEvent Appeared;
		public readonly OrderedEvent Reappearing;
		public readonly OrderedEvent Reappeared;
		public readonly OrderedEvent Disappearing;
		public readonly OrderedEvent Disappeared;
		public readonly OrderedEvent Disposing;
		public bool IsInitialized;
		public int TimesAppearing;
		public int TimesAppeared;
		public int TimesDisappearing;
		public int TimesDisappeared;

		public Wrapper Wrapper {
			get { return this._wrapper; }
		}

		public string Title {
			get { return this._title; }
		}

		public PageType PageType {
			get { return this._page_type; }
		}
		public bool IsDeserializable { get; set; } = true;
		public bool IsIsolatedPage { get; set; }
		public bool HasTabPanel { get; set; } = true;
		public bool HasToolbar { get; set; } = true;
		public bool HasSyncIcon { get; set; } = true;
		public bool HasBluetoothIcon { get; set; } = true;
		public bool HasMenuIcon { get; set; } = true;
		public bool HasHelpIcon { get; set; }
		public bool HasTimeIcon { get; set; } = true;
		public bool? HasDeviceActivityIcon { get; set; }
		public bool AutoStopNavigationProgress { get; set; } = true;

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// A null title becomes an empty string before translation. The page type is computed here,
		/// so AutomationId and hook matching use whatever _getDefaultPageType returns at
		/// construction time.
		/// </summary>
		protected BasePageControl (IWindowContext window_context, string title) {
			this._window_context = window_context;
			this._wrapper = window_context.Wrapper;
			this._title = (title ?? string.Empty).Translate ();
			// This virtual call runs from the base constructor, before any derived constructor
			// body has run. An override must therefore not depend on state that the derived
			// constructor sets.
			this._page_type = this._getDefaultPageType ();
			this.BackgroundColor = AppStyleBase.PageBackgroundColor;
			// The check uses exact parameter types, so a constructor taking a subtype or an extra
			// optional parameter does not count.
			this._is_deserializable = this.GetType ().GetConstructors ().Any (c => {
				var p = c.GetParameters ();
				return (p != null) && (((p.Length == 1) && (p[0].ParameterType == typeof (IWindowContext)))
					|| ((p.Length == 2) && (p[0].ParameterType == typeof (IWindowContext)) && (p[1].ParameterType == typeof (SerializedState))));
			});
			// Pages that implement IPermissionsDisable get a handler constructed with the flag set
			// to false.
			this._permissions = new PermissionsHandler (this, !(this is IPermissionsDisable));
			this.AutomationId = this._page_type.Value;
			// Only pages created for RootPageControl.FirstInstance report their page type to
			// TranslationUsage, and they do so through the queued log storage, not inline.
			if (window_context == RootPageControl.FirstInstance) {
				QueuedLogStorage.Enqueue (() => {
					TranslationUsage.SetPageName (this._page_type);
				});
			}
			// Controls that join or leave the visual tree anywhere below this page are forwarded,
			// so nested controls receive navigation events too.
			this.DescendantAdded += (s, e) => {
				if (e.Element is IControlWithNavigationEvents nav_control) {
					this._addControlWithNavigationEvents (nav_control);
				}
			};
			this.DescendantRemoved += (s, e) => {
				if (e.Element is IControlWithNavigationEvents nav_control) {
					this._removeControlWithNavigationEvents (nav_control);
				}
			};
			this.Initialize = new OrderedEvent (window_context, this, nameof (Initialize));
			this.Appearing = new OrderedEvent (window_context, this, nameof (Appearing));
			this.Appeared = new OrderedEvent (window_context, this, nameof (Appeared));
			this.Reappearing = new OrderedEvent (window_context, this, nameof (Reappearing));
			this.Reappeared = new OrderedEvent (window_context, this, nameof (Reappeared));
			this.Disappearing = new OrderedEvent (window_context, this, nameof (Disappearing));
			this.Disappeared = new OrderedEvent (window_context, this, nameof (Disappeared));
			this.Disposing = new OrderedEvent (window_context, this, nameof (Disposing));
			// overridable
			this.Initialize.Add (0, this.WhenInitializing);
			// Each synchronous When* override is registered under key 0 of its matching event.
			this.Appearing.Add (0, this.WhenAppearing);
			this.Appeared.Add (0, this.WhenAppeared);
			this.Reappearing.Add (0, this.WhenReappearing);
			this.Reappeared.Add (0, this.WhenReappeared);
			this.Disappearing.Add (0, this.WhenDisappearing);
			this.Disappeared.Add (0, this.WhenDisappeared);
			this.Disposing.Add (0, this.WhenDisposing);

			// The async overrides share key 0 with the synchronous ones, so both run for the same
			// event. There is no separate ordering key between them.
			this.Initialize.Add (0, this.WhenInitializingAsync);
			this.Appearing.Add (0, this.WhenAppearingAsync);
			this.Appeared.Add (0, this.WhenAppearedAsync);

			this.Reappearing.Add (0, this.WhenReappearingAsync);
			this.Reappeared.Add (0, this.WhenReappearedAsync);
			this.Disappearing.Add (0, this.WhenDisappearingAsync);
			this.Disappeared.Add (0, this.WhenDisappearedAsync);
			this.Disposing.Add (0, this.WhenDisposingAsync);
			// base
			this.Initialize.Add (int.MaxValue, () => {
				((IOrderedEventController) this.Initialize).Clear ();
			});
			// Registered at int.MinValue, the permission check and the first element scan come
			// before any handler with a higher key, including the When* overrides at 0 and hooks
			// at 1000.
			this.Initialize.Add (int.MinValue, () => {
				this._permissions.EnsurePageHasPermissions ();
				this._findElements ();
			});
			// The page rescans at the start of Appearing because Disappeared empties the element
			// list. A page that comes back would otherwise start with no elements.
			this.Appearing.Add (int.MinValue, () => {
				this._findElements ();
			});
			// This handler runs at int.MaxValue, after handlers with lower keys, including
			// controls at int.MaxValue - 1. It rescans, refreshes permissions, runs initial
			// validation and, unless AutoStopNavigationProgress is false, ends the navigation
			// progress token that StartNavigationProgress set.
			this.Appearing.Add (int.MaxValue, async () => {
				this._findElements ();
				await this._permissions.ForceUpdateAsync ();
				this._afterElementPermissionsUpdated ();
				await ViewValidation.PerformPageValidationAsync (this, ValidationReason.INITIAL);
				if (this.AutoStopNavigationProgress) {
					BasePageControl.StopNavigationProgress (this._window_context);
				}
			});
			// The element list is emptied at the top key of both Disposing and Disappeared. While
			// the page is hidden, GetElements and the serializable children are therefore empty.
			this.Disposing.Add (int.MaxValue, () => {
				this._clearElements ();
			});
			this.Disappeared.Add (int.MaxValue, () => {
				this._clearElements ();
			});
			// A new non-null binding context triggers a rescan, and then every loadable element is
			// asked to load its value. Each failure is logged on its own, so one faulty element
			// does not stop the rest from loading.
			this.BindingContextChanged += (sender, e) => {
				if (this.BindingContext != null) {
					this._findElements ();
					foreach (var element in this._elements) {
						if (element is IXamlBindableLoadControl loadable) {
							try {
								loadable.XamlTriggerLoadValue ();
							} catch (Exception ex) {
								Log.Fatal (ex);
							}
						}
					}
				}
			};

			// Only hooks whose page_name config equals this page's type value are attached.
			if (this._wrapper.Get<ExpressionHookService> ().TryGetHooks (out var hooks,
				("page_name", v => v == this._page_type.Value))) {

				foreach (var hook in hooks) {
					var hook_event_name = hook.GetConfig ("event_name");
					// Each hook gets its own parameters. Before execution, the page and its name
					// are exposed to the expression as local-function variables, and Caller
					// records the window, page and event name as the source.
					var p = new ExpressionHookParameters () {
						ServerId = 0,
						ContextFunc = c => {
							c.SetVariable ("page_name", this._page_type.Value, VariableScope.LocalFunction);
							c.SetVariable ("page", this, VariableScope.LocalFunction);
						},
						Caller = () => new ExpressionSource {
							WindowContext = this._window_context,
							HookPageName = this._page_type.Value,
							HookEventName = hook_event_name,
						},
					};
					// A hook's event name picks the event it joins, at key 1000, which comes after
					// the When* overrides at key 0. Names that are not listed are silently
					// ignored. "initialized" is logged as deprecated but treated like
					// "initialize", and "disposing" hooks use key 0 instead.
					switch (hook_event_name.Value) {
					case "initialize":
						this.Initialize.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "initialized":
						Log.Fatal ($"Deprecated Hook name 'initialized' used. Use 'initialize' for apps newer than 2377. {hook} \n \n{System.Environment.StackTrace}");
						this.Initialize.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "appearing":
						this.Appearing.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "appeared":
						this.Appeared.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "reappearing":
						this.Reappearing.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "reappeared":
						this.Reappeared.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "disappearing":
						this.Disappearing.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "disappeared":
						this.Disappeared.Add (1000, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					case "disposing":
						this.Disposing.Add (0, () => hook.ExecuteAsync (this._wrapper, p));
						break;
					}
				}
			}
		}

		/// <inheritdoc/>
		public IWindowContext GetWindowContext () {
			return this._window_context;
		}

		IWindowContext IWindowContextReference.GetWindowContext () {
			return this._window_context;
		}

		public override string ToString () {
			return "[" + this.GetType ().Name + "]";
		}

		/// <summary>
		/// The title is translated the same way as in the constructor, and the window context is
		/// told about the new value each time, even if it has not changed.
		/// </summary>
		public void SetTitle (string value) {
			this._title = (value ?? string.Empty).Translate ();
			this._window_context.SendTitleChanged (this._title);
		}

		/// <summary>
		/// The default is derived from the runtime type. Overriding changes AutomationId, hook
		/// matching and the translation-usage page name together.
		/// </summary>
		protected virtual PageType _getDefaultPageType () {
			return new PageType (this.GetType ());
		}

		public virtual Task<MenuDefinition> GetMenuAsync () {
			return Task.FromResult<MenuDefinition> (null);
		}

		public virtual bool ShouldSaveInHistory () {
			return true;
		}

		protected virtual void _handleDeviceOrientationChanged (DeviceOrientation orientation) {
		}

		/// <inheritdoc/>
		public void SendDeviceOrientationChanged (DeviceOrientation orientation) {
			this._handleDeviceOrientationChanged (orientation);
		}

		/// <summary>
		/// When this returns false, DisposePageAsync does nothing and no Disposing handler runs.
		/// </summary>
		public virtual bool IsDisposable () {
			return true;
		}

		#region Internal control events
		protected virtual void WhenInitializing () { }
		protected virtual void WhenAppearing () { }
		protected virtual void WhenAppeared () { }
		protected virtual void WhenReappearing () { }
		protected virtual void WhenReappeared () { }
		protected virtual void WhenDisappearing () { }
		protected virtual void WhenDisappeared () { }
		protected virtual void WhenDisposing () { }
		#endregion

		#region New events
		protected virtual Task WhenInitializingAsync () { return Task.CompletedTask; }
		protected virtual Task WhenAppearingAsync () { return Task.CompletedTask; }
		protected virtual Task WhenAppearedAsync () { return Task.CompletedTask; }
		protected virtual Task WhenReappearingAsync () { return Task.CompletedTask; }
		protected virtual Task WhenReappearedAsync () { return Task.CompletedTask; }
		protected virtual Task WhenDisappearingAsync () { return Task.CompletedTask; }
		protected virtual Task WhenDisappearedAsync () { return Task.CompletedTask; }
		protected virtual Task WhenDisposingAsync () { return Task.CompletedTask; }
		#endregion
		#region Navigation Behavior API
		bool IPageNavigationController.IsInitialized => this.IsInitialized;
		int IPageNavigationController.TimesAppearing => this.TimesAppearing;
		int IPageNavigationController.TimesAppeared => this.TimesAppeared;
		int IPageNavigationController.TimesDisappearing => this.TimesDisappearing;
		int IPageNavigationController.TimesDisappeared => this.TimesDisappeared;
		/// <summary>
		/// Any exception from the Initialize handlers is logged and shown in a message box rather
		/// than rethrown. IsInitialized is set afterwards even when a handler threw.
		/// </summary>
		async Task IPageNavigationController.SendInitializationAsync () {
			using var bm = DK_Benchmark.Block ("SendInitialization");
			Log.RemoveLater ("navigation service: send initialize");
			try {
				await ((IOrderedEventController) this.Initialize).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendInitialization: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done initialize");
			this.IsInitialized = true;
		}

		/// <summary>
		/// TimesAppearing is incremented after the event runs, even if a handler failed.
		/// _addControlWithNavigationEvents reads it to decide whether a new control can still be
		/// wired.
		/// </summary>
		async Task IPageNavigationController.SendAppearingAsync () {
			using var bm = DK_Benchmark.Block ("SendAppearing");
			Log.RemoveLater ("navigation service: send appearing");
			try {
				await ((IOrderedEventController) this.Appearing).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendAppearing: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done appearing");
			this.TimesAppearing++;
		}

		async Task IPageNavigationController.SendAppearedAsync () {
			using var bm = DK_Benchmark.Block ("SendAppeared");
			Log.RemoveLater ("navigation service: send appeared");
			try {
				await ((IOrderedEventController) this.Appeared).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendAppeared: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done appeared");
			this.TimesAppeared++;
		}

		/// <summary>
		/// Reappearing and Reappeared keep no counter, unlike the other navigation events.
		/// </summary>
		async Task IPageNavigationController.SendReappearingAsync () {
			using var bm = DK_Benchmark.Block ("SendReappearing");
			Log.RemoveLater ("navigation service: send reappearing");
			try {
				await ((IOrderedEventController) this.Reappearing).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendReappearing: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done reappearing");
		}

		async Task IPageNavigationController.SendReappearedAsync () {
			using var bm = DK_Benchmark.Block ("SendReappeared");
			Log.RemoveLater ("navigation service: send reappeared");
			try {
				await ((IOrderedEventController) this.Reappeared).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendReappeared: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done reappeared");
		}

		async Task IPageNavigationController.SendDisappearingAsync () {
			using var bm = DK_Benchmark.Block ("SendDisappearing");
			Log.RemoveLater ("navigation service: send disappearing");
			try {
				await ((IOrderedEventController) this.Disappearing).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendDisappearing: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done disappearing");
			this.TimesDisappearing++;
		}

		async Task IPageNavigationController.SendDisappearedAsync () {
			using var bm = DK_Benchmark.Block ("SendDisappeared");
			Log.RemoveLater ("navigation service: send disappeared");
			try {
				await ((IOrderedEventController) this.Disappeared).ExecuteAsync ();
			} catch (Exception ex) {
				Log.Error ($"In {this.GetType ()}.SendDisappeared: {ex}");
				Dialogs.OpenMessageBox (this._window_context, ex);
			}
			Log.RemoveLater ("navigation service: done disappeared");
			this.TimesDisappeared++;
		}

		/// <summary>
		/// Disposal runs at most once while it succeeds. IsDisposed is set only after the Disposing
		/// handlers finish without an exception, so a failed attempt leaves the page open to
		/// another call. The Disposing event itself is not cleared.
		/// </summary>
		public async Task DisposePageAsync () {
			if (this.IsDisposable () && !this.IsDisposed) {
				using var bm = DK_Benchmark.Block ("DisposePage");
				Log.RemoveLater ("navigation service: send dispose");
				try {
					await ((IOrderedEventController) this.Disposing).ExecuteAsync ();
					this.IsDisposed = true;
					this._elements.Clear ();
					this._controls_with_navigation_events.Clear ();
					((IOrderedEventController) this.Initialize).Clear ();
					((IOrderedEventController) this.Appearing).Clear ();
					((IOrderedEventController) this.Appeared).Clear ();
					((IOrderedEventController) this.Reappearing).Clear ();
					((IOrderedEventController) this.Reappeared).Clear ();
					((IOrderedEventController) this.Disappearing).Clear ();
					((IOrderedEventController) this.Disappeared).Clear ();
				} catch (Exception ex) {
					Log.Error ($"In {this.GetType ()}.DisposePage: {ex}");
					Dialogs.OpenMessageBox (this._window_context, ex);
				}
				Log.RemoveLater ("navigation service: done dispose");
			}
		}

		/// <summary>
		/// Bubble down.
		/// </summary>
		public bool HandleBackButtonPressed () {
			// Controls are asked newest first, as a snapshot array, and only active ones are
			// asked. The first control that returns true ends the search. The page's own
			// _handleBackButtonPressed runs only if none of them handled the press.
			foreach (var control in this._controls_with_navigation_events.Reverse ().ToArray ()) {
				if (control.IsActive && control.Control.HandleBackButtonPressed ()) {
					return true;
				}
			}
			return this._handleBackButtonPressed ();
		}

		/// <summary>
		/// Return true to prevent page removal bubble up.
		/// </summary>
		protected virtual bool _handleBackButtonPressed () {
			return false;
		}

		public virtual bool CanNavigateBack () {
			return true;
		}

		public virtual bool CanOpenMenu () {
			return true;
		}

		/// <summary>
		/// If the control is already known, it is only reactivated, so its lifecycle handlers are
		/// never registered twice.
		/// </summary>
		private void _addControlWithNavigationEvents (IControlWithNavigationEvents value) {
			var entry = this._controls_with_navigation_events.FirstOrDefault (e => e.Control == value);
			if (entry != null) {
				entry.IsActive = true;
				return;
			}

			// Once Initialize has finished and Appearing has run at least once, the control is
			// rejected with a fatal log and a message box, because its initializing callback could
			// no longer be delivered.
			if (this.IsInitialized && this.TimesAppearing != 0) {
				// Cannot add now
				Log.Fatal ($"Could not add control with navigation events '{value}' because the page has already completed its 'initialize' and 'appearing' events.");
				Dialogs.OpenMessageBox (this._window_context, $"Could not add control with navigation events '{value}' because the page has already completed its 'initialize' and 'appearing' events.");
				return;
			}

			(this.IsInitialized ? this.Appearing : this.Initialize).Add (int.MaxValue - 1, async () => {
				// These lambdas capture the variable entry, which is still null here. They rely on
				// the assignment below happening before any event fires, so that assignment must
				// stay in this method.
				if (entry.IsActive) {
					await value.WhenInitializingAsync ();
				}
			});
			this.Appearing.Add (int.MaxValue - 1, async () => {
				if (entry.IsActive) {
					await value.WhenAppearingAsync ();
				}
			});
			this.Appeared.Add (int.MaxValue - 1, async () => {
				if (entry.IsActive) {
					await value.WhenAppearedAsync ();
				}
			});
			this.Disappearing.Add (int.MaxValue - 1, async () => {
				if (entry.IsActive) {
					await value.WhenDisappearingAsync ();
				}
			});
			// Reappearing and Reappeared are not forwarded to child controls, only these five
			// stages.
			this.Disappeared.Add(int.MaxValue - 1, async () => {
				if (entry.IsActive) {
					await value.WhenDisappearedAsync ();
				}
			});

			entry = new ControlWithNavigationEventsEntry () {
				Control = value,
				IsActive = true
			};
			this._controls_with_navigation_events.Add (entry);
		}

		/// <summary>
		/// The handlers stay registered, and the IsActive flag inside them turns them into no-ops
		/// until the control is added again.
		/// </summary>
		private void _removeControlWithNavigationEvents (IControlWithNavigationEvents value) {
			var entry = this._controls_with_navigation_events.FirstOrDefault (e => e.Control == value);
			if (entry != null) {
				entry.IsActive = false;
			}
		}
		#endregion
		#region Forms extensions

		/// <summary>
		/// Runs permission check for controls and updates visibility
		/// </summary>
		public async Task ForceUpdateControlPermissionsAsync () {
			// The order matters here: the rescan comes first so that the permission update covers
			// the current elements, and the hook runs only after the permissions have been
			// applied.
			this._findElements ();
			await this._permissions.ForceUpdateAsync ();
			this._afterElementPermissionsUpdated ();
		}

		/// <summary>
		/// Automatically executed after the found elements changed.
		/// </summary>
		protected virtual void _afterElementsUpdated () {
			// Each element gets a weak reference back to the page, so the elements do not keep a
			// disposed page alive. An override should call the base method to keep this.
			foreach (var element in this._elements) {
				ViewProperties.SetWeakPage (element, new WeakReference<BasePageControl> (this));
			}
		}

		/// <summary>
		/// Execute when controls permissions have changed.
		/// </summary>
		protected virtual void _afterElementPermissionsUpdated () {
		}

		#region Element handling
		/// <summary>
		/// This returns the current snapshot. It is empty after Disappeared or Disposing until the
		/// next Appearing or rescan.
		/// </summary>
		public ImmutableArray<VisualElement> GetElements () {
			return this._elements.ImmutableArray;
		}

		private void _clearElements () {
			this._elements.Clear ();
		}

		/// <summary>
		/// Automatically finds elements as declared and named.
		/// </summary>
		private void _findElements () {
			// The whole list is rebuilt and swapped in one step, then _afterElementsUpdated runs
			// on the new set.
			var elements = new List<VisualElement> ();
			_addElements (elements, this);
			this._elements.ReplaceWith (elements);
			Log.RemoveLater ($"Scanned {this.GetType ().Name} and found {this._elements.Length} fields: {this._elements.Select (e => e.StyleId).Join (",")}");
			this._afterElementsUpdated ();
		}

		/// <summary>
		/// Returns field & values of declared elements in view.
		/// </summary>
		private static IEnumerable<(string name, VisualElement value)> _getElements (VisualElement view) {
			// Reflection picks every field whose declared type is a VisualElement and skips the
			// fields that are null. A page can add further named views through the virtual
			// _getElements override.
			foreach (var field in view.GetType ().GetAllFields ().Where (f => typeof (VisualElement).IsAssignableFrom (f.FieldType))) {
				if (view.GetMemberValue (field) is VisualElement value) {
					yield return (field.Name, value);
				}
			}
			if (view is BasePageControl basePage) {
				foreach (var (name, value) in basePage._getElements ()) {
					yield return (name, value);
				}
			}
		}

		/// <summary>
		/// Looks for valid elements and adds them.
		/// </summary>
		private static void _addElements (List<VisualElement> found_elements, VisualElement view, int depth = 0, int maxDepth = 8) {
			// Depth runs from 0 to maxDepth inclusive, so with the default of 8 the scan covers
			// nine levels. It descends only into values that implement IPermissionsEnable.
			if (depth > maxDepth) return;
			foreach (var (fieldName, value) in _getElements (view)) {
				// StyleId is set to the member name derived from the field when it is empty or
				// already maps to the same name. A StyleId that names a different control is left
				// as it is.
				var controlName = PermissionsHelper.ToControlMemberName (fieldName);
				if (string.IsNullOrEmpty (value.StyleId) || (PermissionsHelper.ToControlMemberName (value.StyleId) == controlName)) {
					value.StyleId = controlName;
				}
				// AutomationId falls back to the StyleId only when it is empty, which keeps
				// explicit ids.
				if (string.IsNullOrEmpty (value.AutomationId)) {
					value.AutomationId = value.StyleId;
				}
				// Nothing is deduplicated, so an element reachable through two fields appears
				// twice in the list.
				found_elements.Add (value);
				if (value is IPermissionsEnable) {
					_addElements (found_elements, value, depth + 1, maxDepth);
				}
			}
		}
		#endregion
		#endregion

		#region Validation
		protected virtual Task<bool> _validatePageBeforeAsync () {
			return Task.FromResult (true);
		}

		protected virtual Task<bool> _validatePageAfterAsync () {
			return Task.FromResult (true);
		}

		protected virtual Task _validatePageResultAsync (ViewValidationResult validation_result) {
			return Task.CompletedTask;
		}

		/// <summary>
		/// Entries returned here are added after the reflected fields and go through the same
		/// naming rules in _addElements.
		/// </summary>
		protected virtual IEnumerable<(string name, View value)> _getElements () {
			return ImmutableArray<(string name, View value)>.Empty;
		}

		protected virtual IEnumerable<View> _getValidationSubmitElements () {
			return ImmutableArray<View>.Empty;
		}

		/// <summary>
		/// Used to perform validation when element contents have changed.
		/// </summary>
		public void TriggerValidation (ValidationReason reason = ValidationReason.UNKNOWN) {
			// Validation is started without waiting for it, so callers get no result and any
			// failure is left to Tasks.Forget.
			Tasks.Forget (ViewValidation.PerformPageValidationAsync (this, reason));
		}
		#endregion
		#region Helper
		/// <summary>
		/// Start and Stop share one page-navigation token on the window's progress handler. The
		/// Appearing handler calls Stop unless AutoStopNavigationProgress is false.
		/// </summary>
		public static void StartNavigationProgress (IWindowContext window_context) {
			window_context
				.GetWindowProgressHandler ()
				.Start (WindowProgressHandler.TokenPageNavigation);
		}

		public static void StopNavigationProgress (IWindowContext window_context) {
			window_context
				.GetWindowProgressHandler ()
				.Stop (WindowProgressHandler.TokenPageNavigation);
		}
		#endregion
		#region Bluetooth & Scanner
		/// <summary>
		/// Scanners this page can handle.
		/// </summary>
		public virtual ImmutableArray<IBarcodeEventHandler> GetBarcodeHandlers () {
			return ImmutableArray<IBarcodeEventHandler>.Empty;
		}

		/// <summary>
		/// Bluetooth devices this page can handle.
		/// </summary>
		public virtual ImmutableArray<IBluetoothEventHandler> GetBluetoothHandlers () {
			return ImmutableArray<IBluetoothEventHandler>.Empty;
		}
		#endregion

		#region Serialization
		public string GetSerializableName () {
			return "BasePageControl";
		}

		public IEnumerable<object> GetSerializableChildren () {
			// Only elements with a StyleId are exposed as children, and the list is empty while
			// the page is hidden.
			foreach (var e in this._elements) {
				if (!string.IsNullOrEmpty (e.StyleId)) {
					yield return e;
				}
			}
		}

		/// <summary>
		/// Both the runtime flag and the constructor-shape check must hold. Otherwise the method
		/// throws, so callers must handle SerializationNotPossibleException.
		/// </summary>
		public SerializableState GetSerializableState () {
			if (this.IsDeserializable && this._is_deserializable) {
				this._updateSerializableState ();
				return this._serializable_state;
			}
			throw new SerializationNotPossibleException ($"Page {this.GetType ().FullName} cannot be deserialized, so it should not be serialized.");
		}

		protected virtual void _updateSerializableState () {
		}

		/// <summary>
		/// Called after instance has been created.
		/// </summary>
		public Task RestoreSerializedStateAsync (SerializedState state) {
			// This delegates to the virtual _restoreSerializedState, which does nothing in the
			// base class.
			return this._restoreSerializedState (state);
		}

		protected virtual Task _restoreSerializedState (SerializedState state) {
			return Task.CompletedTask;
		}
		#endregion
		#region Wrapper for validation
		IWindowContext IPageValidationController.WindowContext => this._window_context;
		/// <summary>
		/// The validation controller sees the same element snapshot as GetElements, so validation
		/// on a hidden page finds no elements.
		/// </summary>
		ImmutableArray<VisualElement> IPageValidationController.GetElementsForValidation () {
			return this.GetElements ();
		}

		ImmutableArray<VisualElement> IPageValidationController.GetValidationSubmitElements () {
			// This converts the virtual list to an immutable array of VisualElement. An empty
			// override yields an empty array.
			return this._getValidationSubmitElements ().ToImmutableArray<VisualElement> ();
		}

		async Task<bool> IPageValidationController.BeforeValidatePageAsync () {
			return await this._validatePageBeforeAsync ();
		}

		async Task<bool> IPageValidationController.AfterValidatePageAsync () {
			return await this._validatePageAfterAsync ();
		}

		async Task IPageValidationController.ResultValidatePageAsync (ViewValidationResult validation_result) {
			await this._validatePageResultAsync (validation_result);
		}
		#endregion
	}
}
