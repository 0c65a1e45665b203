using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Gives each Forms VisualElement one element model (kept as long as the element lives), so
	/// renderers can treat Forms views and drawn-only objects alike.
	/// </summary>
	public static class ElementModel
	{
		private static readonly ConditionalWeakTable<VisualElement, VisualElementModel> _models = new ConditionalWeakTable<VisualElement, VisualElementModel>();

		public static IElementModel ToElementModel(this VisualElement element)
		{
			if (element is null)
			{
				return null;
			}
			if (element is IElementModel model)
			{
				return model;
			}
			return _models.GetValue(element, e => new VisualElementModel(e));
		}

		private sealed class VisualElementModel : IElementModel
		{
			private readonly VisualElement _element;
			private EventHandler<ElementModelEventArgs> _child_added;
			private EventHandler<ElementModelEventArgs> _child_removed;

			public VisualElementModel(VisualElement element)
			{
				_element = element;
				_element.ChildAdded += (s, e) => _raise(_child_added, e.Element);
				_element.ChildRemoved += (s, e) => _raise(_child_removed, e.Element);
			}

			private void _raise(EventHandler<ElementModelEventArgs> handler, Element child)
			{
				// Only visual children have a model; other logical children are not drawn.
				if (handler != null && child is VisualElement visual_child)
				{
					handler(this, new ElementModelEventArgs(visual_child.ToElementModel()));
				}
			}

			public object Element => _element;
			public SkiaBaseRenderer SkiaRenderer { get; set; }
			public IFormsPlatform Platform { get; set; }
			public string StyleId => _element.StyleId;

			public bool IsPlatformEnabled
			{
				set => _setInternal("IsPlatformEnabled", value);
			}

			public bool IsNativeStateConsistent
			{
				set => ((IVisualElementController)_element).IsNativeStateConsistent = value;
			}

			public Rectangle Bounds => _element.Bounds;
			public double TranslationX => _element.TranslationX;
			public double TranslationY => _element.TranslationY;
			public bool IsVisible => _element.IsVisible;
			public bool InputTransparent => _element.InputTransparent;
			public bool IsEnabled => _element.IsEnabled;
			public bool IsFocused => _element.IsFocused;
			public double Width => _element.Width;
			public double Height => _element.Height;

			public event EventHandler<ElementModelEventArgs> ChildAdded
			{
				add => _child_added += value;
				remove => _child_added -= value;
			}

			public event EventHandler<ElementModelEventArgs> ChildRemoved
			{
				add => _child_removed += value;
				remove => _child_removed -= value;
			}

			public event EventHandler ChildrenReordered
			{
				add => _element.ChildrenReordered += value;
				remove => _element.ChildrenReordered -= value;
			}

			public event PropertyChangedEventHandler PropertyChanged
			{
				add => _element.PropertyChanged += value;
				remove => _element.PropertyChanged -= value;
			}

			public IEnumerable<IElementModel> GetLogicalChildren()
			{
				return ((IElementController)_element).LogicalChildren.OfType<VisualElement>().Select(e => e.ToElementModel());
			}

			public void Layout(Rectangle bounds) => _element.Layout(bounds);

			public bool HasTapGesture() => _tapRecognizers().Any();

			public bool InvokeTapGesture()
			{
				var recognizers = _tapRecognizers().ToList();
				foreach (var recognizer in recognizers)
				{
					// SendTapped runs the command (when it can execute) and raises Tapped.
					recognizer.SendTapped((View)_element);
				}
				return recognizers.Count != 0;
			}

			private IEnumerable<TapGestureRecognizer> _tapRecognizers()
			{
				return (_element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? Enumerable.Empty<TapGestureRecognizer>();
			}

			public bool CanAbsorbClicks() => _element is IClickAbsorberControl;

			public bool CanHaveTooltip() => _element is ITooltipElement tooltip && tooltip.CanHaveTooltip();

			public View GetTooltipElement() => (_element as ITooltipElement)?.GetTooltipElement();

			public double GetFontSize() => TextProperties.GetFontSize(_element);

			public Color GetBackgroundColor(ControlInteractionState state) => _element.GetBackgroundColor(state);
			public Color GetTextColor(ControlInteractionState state) => _element.GetTextColor(state);
			public Color GetBorderColor(ControlInteractionState state) => _element.GetBorderColor(state);
			public float GetBorderLength() => (float)_element.GetBorderLength(default);

			/// <summary>
			/// The element itself or its nearest ancestor that knows its window.
			/// </summary>
			public IWindowContext GetWindowContext()
			{
				for (Element e = _element; e != null; e = e.Parent)
				{
					if (e is IWindowContextReference reference)
					{
						return reference.GetWindowContext();
					}
				}
				return null;
			}

			/// <summary>
			/// Xamarin.Forms keeps this flag internal; platforms set it the same way.
			/// </summary>
			private void _setInternal(string property_name, bool value)
			{
				typeof(VisualElement).GetProperty(property_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)?.SetValue(_element, value);
			}

			public override string ToString() => $"{_element.GetType().Name} '{_element.StyleId}'";
		}
	}
}
