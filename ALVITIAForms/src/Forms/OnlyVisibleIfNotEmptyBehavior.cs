/*
 * Keeps a TextControl visible only while its text has non-whitespace content. Visibility is
 * written through InternalBehaviorScope.IsVisible when the behavior attaches and on each text
 * change. Other element types are accepted but left untouched.
 */
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class OnlyVisibleIfNotEmptyBehavior : Behavior<VisualElement>
	{
		public OnlyVisibleIfNotEmptyBehavior(IWindowContext window_context)
		{
		}

		protected override void OnAttachedTo(VisualElement element)
		{
			if (element is TextControl tc)
			{
				var text = tc.Text;
				InternalBehaviorScope.IsVisible[element] = !string.IsNullOrWhiteSpace(text);
				tc.TextChanged += this.OnEntryTextChanged;
			}

			base.OnAttachedTo(element);
		}

		protected override void OnDetachingFrom(VisualElement element)
		{
			if (element is TextControl tc)
			{
				tc.TextChanged -= this.OnEntryTextChanged;
			}

			base.OnDetachingFrom(element);
		}

		private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			if (sender is VisualElement e2)
			{
				var text = e.NewTextValue;
				// Uses the event's new text instead of rereading the control, so whitespace-only
				// text such as "  " hides the element.
				InternalBehaviorScope.IsVisible[e2] = !string.IsNullOrWhiteSpace(text);
			}
		}
	}
}
