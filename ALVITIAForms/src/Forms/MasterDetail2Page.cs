/*
 * Extends a master-detail page with a second detail page and a bindable IsGoingLeft flag. Setting
 * IsGoingLeft raises GoLeftStarting or GoLeftFinishing before the value changes and GoLeftStarted
 * or GoLeftFinished after it, so subscribers see Starting then Started for true and Finishing then
 * Finished for false. Detail2 and Detail2Bounds are stored on every platform. Only when
 * Platform.Is reports WinPhone is Detail2 added to the page's children and laid out in
 * Detail2Bounds, both when the bounds are assigned and on each layout pass.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class MasterDetail2Page : MasterDetailPage
	{
		/// <summary>
		/// Defaults to false; the changing and changed callbacks below turn each transition into
		/// one of the four events.
		/// </summary>
		public static readonly BindableProperty IsGoingLeftProperty = BindableProperty.Create(
			propertyName: "IsGoingLeft",
			returnType: typeof(bool),
			declaringType: typeof(MasterDetail2Page),
			defaultValue: false,
			defaultBindingMode: BindingMode.OneWay,
			validateValue: null,
			propertyChanged: OnIsGoingLeftPropertyChanged,
			propertyChanging: OnIsGoingLeftPropertyChanging,
			coerceValue: null,
			defaultValueCreator: (bindable) => false);

		public bool IsGoingLeft
		{
			get => (bool) GetValue(IsGoingLeftProperty);
			set => SetValue(IsGoingLeftProperty, value);
		}

		/// <summary>
		/// Returns true here; being virtual, subclasses can override it.
		/// </summary>
		public virtual bool CanGoLeft()
		{
			return true;
		}

		static void OnIsGoingLeftPropertyChanged(BindableObject sender, object oldValue, object newValue)
		{
			var mdp = (MasterDetail2Page)sender;

			if (((bool)newValue)==true)
				mdp.GoLeftStarted?.Invoke(mdp, EventArgs.Empty);
			else
				mdp.GoLeftFinished?.Invoke(mdp, EventArgs.Empty);
		}

		/// <summary>
		/// Runs before the new value is stored, so GoLeftStarting or GoLeftFinishing fire while
		/// IsGoingLeft still reads the old value.
		/// </summary>
		static void OnIsGoingLeftPropertyChanging(BindableObject sender, object oldValue, object newValue)
		{
			var mdp = (MasterDetail2Page)sender;

			if (((bool)newValue) == true)
				mdp.GoLeftStarting?.Invoke(mdp, EventArgs.Empty);
			else
				mdp.GoLeftFinishing?.Invoke(mdp, EventArgs.Empty);
		}

		public event EventHandler GoLeftStarted;
		public event EventHandler GoLeftFinished;
		public event EventHandler GoLeftStarting;
		public event EventHandler GoLeftFinishing;

		Page _detail2;
		public Page Detail2
		{
			get { return _detail2; }
			set
			{
				// Sanity Checks
				if (_detail2 != null && value == null)
					throw new ArgumentNullException("value", "Detail2 cannot be set to null once a value is set.");

				// Reassigning the same page returns before the parent check and the change
				// notifications.
				if (_detail2 == value)
					return;

				if (value.RealParent != null)
					throw new InvalidOperationException("Detail2 must not already have a parent.");

				OnPropertyChanging();

				// On WinPhone the old page is removed from InternalChildren before the new one is
				// added, so a replaced page does not stay a child.
				if (global::Platform.Is(OperatingSystem.WinPhone) && _detail2 != null)
					InternalChildren.Remove(_detail2);

				_detail2 = value;

				if (global::Platform.Is(OperatingSystem.WinPhone))
					InternalChildren.Add(_detail2);

				OnPropertyChanged();
			}
		}

		Rectangle _detail2Bounds;
		public Rectangle Detail2Bounds
		{
			get { return _detail2Bounds; }
			set
			{
				// The bounds are stored on every platform, and LayoutChildren reuses them on later
				// layout passes.
				_detail2Bounds = value;

				if (global::Platform.Is(OperatingSystem.WinPhone))
				{
					if (Detail2 == null)
						throw new InvalidOperationException("Detail2 must be set before using a MasterDetail2Page");

					Detail2.Layout(value);
				}
			}
		}

		/// <summary>
		/// On WinPhone, lays out only Detail2, using the stored bounds rather than the x, y, width
		/// and height passed in.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			if (global::Platform.Is(OperatingSystem.WinPhone))
			{
				if (Detail2 == null)
					throw new InvalidOperationException("Detail2 must be set before using a MasterDetail2Page");

				Detail2.Layout(_detail2Bounds);
			}
		}
	}
}
