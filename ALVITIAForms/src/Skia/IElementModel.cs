using System;
using System.Collections.Generic;
using System.ComponentModel;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
	/// <summary>
	/// What a Skia renderer needs from the element it draws: a Forms VisualElement (see
	/// ElementModel.ToElementModel) or an object that is drawn without being a Forms view.
	/// </summary>
	public interface IElementModel
	{
		object Element { get; }
		SkiaBaseRenderer SkiaRenderer { get; set; }
		IFormsPlatform Platform { get; set; }
		string StyleId { get; }
		bool IsPlatformEnabled { set; }
		bool IsNativeStateConsistent { set; }
		Rectangle Bounds { get; }
		double TranslationX { get; }
		double TranslationY { get; }
		bool IsVisible { get; }
		bool InputTransparent { get; }
		bool IsEnabled => true;
		bool IsFocused => false;
		double Width => Bounds.Width;
		double Height => Bounds.Height;

		event EventHandler<ElementModelEventArgs> ChildAdded;
		event EventHandler<ElementModelEventArgs> ChildRemoved;
		event EventHandler ChildrenReordered;
		event PropertyChangedEventHandler PropertyChanged;

		IEnumerable<IElementModel> GetLogicalChildren();
		void Layout(Rectangle bounds);
		bool HasTapGesture();
		bool InvokeTapGesture();
		bool CanAbsorbClicks();
		bool CanHaveTooltip();
		View GetTooltipElement();
		double GetFontSize();
		Color GetBackgroundColor(ControlInteractionState state);
		Color GetTextColor(ControlInteractionState state);
		Color GetBorderColor(ControlInteractionState state);
		float GetBorderLength();
		IWindowContext GetWindowContext();
	}
}
