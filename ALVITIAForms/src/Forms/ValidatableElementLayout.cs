/*
 * Wraps a single content view and, once a submit has been attempted while the content reports
 * itself invalid, shows a translated "required field" info text below it. The Content setter swaps
 * the child and subscribes to its PropertyChanged event. Changes to IsValid or IsVisible then go
 * through _updateControls, which recomputes the expanded state before measure and layout are
 * invalidated. OnMeasure and LayoutChildren both read that cached state to reserve and place the
 * info text strip. Nearest lets code inside the content find its enclosing layout without crossing
 * a page boundary.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class ValidatableElementLayout : Layout<View>
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly TextControl _infotext;
		/// <summary>
		/// Height of the info text strip; together with _spacing an expanded layout grows by 33
		/// units (28 + 5).
		/// </summary>
		private static readonly double _height_infotext = 28;
		private static readonly double _spacing = 5;

		/// <summary>
		/// Set to true only in HandleSubmitAttemptedAsync, so invalid content shows no info text
		/// until a submit has been attempted.
		/// </summary>
		private bool _can_be_expanded;
		private bool _content_is_valid;
		/// <summary>
		/// Cached by _updateControls; OnMeasure and LayoutChildren read it, so it must be
		/// recomputed before they run.
		/// </summary>
		private bool _is_expanded;
		private View _content;

		public ValidatableElementLayout(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			_infotext = new TextControl(window_context)
			{
				FontSize = AppStyleBase.DefaultFontSize,
				TextColorNormal = HardcodedStyles.ColorTextValidationInfoLabel,
				Text = "#this is a required field".Translate()
			};
			// The info text is added first, and content is later inserted at index 0, so content
			// always precedes it in Children.
			Children.Add(_infotext);
		}

		public bool IsExpanded => _is_expanded;

		public View Content
		{
			get { return _content; }
			set
			{
				// Unhooking the old content stops its property changes from driving this layout
				// after it has been replaced.
				if (_content != null)
				{
					Children.Remove(_content);
					_content.PropertyChanged -= _handleContentPropertyChanged;
				}

				_content = value;

				if (_content != null)
				{
					Children.Insert(0, _content);
					_content.PropertyChanged += _handleContentPropertyChanged;
				}

				// Recomputes the state before invalidating, so the next measure already sees the
				// new content's validity.
				_updateControls();
				InvalidateMeasure();
				InvalidateLayout();
			}
		}

		private void _updateControls()
		{
			// With no content, or a null validity result, the content counts as valid and nothing
			// expands.
			_content_is_valid = Content?.GetIsValid() ?? true;
			_is_expanded = _can_be_expanded && !_content_is_valid;
			// Mirrors content validity onto this layout, hides the info text unless expanded, and
			// makes the layout's own visibility follow the content's (no content counts as
			// visible).
			this.SetIsValidScoped("_content_is_valid", _content_is_valid);
			_infotext.SetIsVisibleScoped("_is_expanded", _is_expanded);
			this.SetIsVisibleScoped("ValidatableElementLayout-Content", _content?.IsVisible ?? true);
		}

		private void _handleContentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsValid and IsVisible changes trigger a recompute; every other property change
			// is ignored.
			if (e.PropertyName == ViewProperties.IsValidProperty.PropertyName)
			{
				_updateControls();
				InvalidateMeasure();
				InvalidateLayout();
			}

			if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
			{
				_updateControls();
				InvalidateMeasure();
				InvalidateLayout();
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var height_infotext = 0.0;
			// Example: with height 100 and expanded, height_infotext is 33, the info text sits at
			// y+72 with height 28 and ends at y+100, and the content gets the top 67 units.
			if (_is_expanded == true)
			{
				height_infotext = _height_infotext + _spacing;
				_infotext.Layout(
					new Rectangle(
						x,
						y + height - height_infotext + _spacing,
						width,
						_height_infotext
					)
				);
			}
			LayoutChildIntoBoundingRegion(
				_content,
				new Rectangle(
					x,
					y,
					width,
					height - height_infotext
				)
			);
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// Without content the layout requests 10x10; the info text strip is added only while
			// expanded.
			var size = Content?.Measure(widthConstraint, heightConstraint).Request ?? new Size(10, 10);
			if (_is_expanded == true)
			{
				size += new Size(
					0,
					_height_infotext + _spacing
				);
			}

			return new SizeRequest(size);
		}

		/// <summary>
		/// Returning true makes content swaps in the Content setter re-measure this layout.
		/// </summary>
		protected override bool ShouldInvalidateOnChildAdded(View child)
		{
			return true;
		}

		protected override bool ShouldInvalidateOnChildRemoved(View child)
		{
			return true;
		}

		/// <summary>
		/// The content is a child, but its binding context is pushed explicitly so it always
		/// matches this layout's.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (Content != null)
			{
				Content.BindingContext = BindingContext;
			}
		}

		/// <summary>
		/// Already-wrapped views are returned unchanged, which prevents nesting one layout inside
		/// another.
		/// </summary>
		public static View Wrap(IWindowContext window_context, View content)
		{
			if (content is ValidatableElementLayout layout)
			{
				return layout;
			}

			return new ValidatableElementLayout(window_context)
			{
				Content = content
			};
		}

		/// <summary>
		/// Both arguments are only used for logging; the call merely allows expansion and refreshes
		/// the state.
		/// </summary>
		internal Task HandleSubmitAttemptedAsync(ViewValidationResult viewValidationResult, ViewValidationResultEntry entry)
		{
			Log.Information($"HandleSubmitAttemptedAsync: Content = {Content?.GetType().Name} {Content?.StyleId}");
			_can_be_expanded = true;
			_updateControls();
			InvalidateMeasure();
			InvalidateLayout();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Walks up the parent chain and returns null on reaching a BasePageControl, so a layout
		/// outside the current page is never found; the walk also ends at the first parent that is
		/// not a VisualElement.
		/// </summary>
		internal static ValidatableElementLayout? Nearest(VisualElement control)
		{
			VisualElement? currentElement = control;
			while (currentElement != null)
			{
				if (currentElement is ValidatableElementLayout l)
				{
					return l;
				}

				if (currentElement is BasePageControl)
				{
					return null;
				}

				currentElement = currentElement.Parent as VisualElement;
			}

			return null;
		}
	}
}
