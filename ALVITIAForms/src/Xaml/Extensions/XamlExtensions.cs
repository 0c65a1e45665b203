/*
 * Extension methods named Set…FromXaml apply one XAML attribute or child list to a Xamarin.Forms
 * or ALVITIA element. Most assign the matching property directly. Child-list setters either append
 * to the existing collection or build a new one and swap it in, and two forward to
 * attached-property helpers. Their parameter types line up with the XamlEnumValues fields and the
 * implicit conversions of the XAML value wrappers.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Interactions;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Xaml.Extensions
{
	public static class XamlExtensions
	{
		public static void SetNameFromXaml(this object that, string value)
		{
		}
		
		public static void SetGroupFromXaml(this object that, string value)
		{
		}
		
		public static void SetGroupsFromXaml(this object that, string value)
		{
		}
		
		public static void SetClassFromXaml(this object that, string value)
		{
		}
		
		public static void SetUsingsFromXaml(this object that, string value)
		{
		}
		
		public static void SetConstructorArgumentsFromXaml(this object that, string value)
		{
		}
		
		public static void SetXamlBindingContextTypeFromXaml(this object that, Type value)
		{
		}
		
		public static void SetTypeArgumentsFromXaml(this object that, string value)
		{
		}
		
		/// <summary>
		/// Appends to the existing Children rather than replacing them, so a second call adds its
		/// views after the first batch.
		/// </summary>
		public static void SetContentFromXaml<T>(this Layout<T> that, params T[] children) where T : View
		{
			foreach (var c in children)
				that.Children.Add(c);
		}	

		/// <summary>
		/// Replaces any previous Content; only one view fits.
		/// </summary>
		public static void SetContentFromXaml(this ContentView that, View child)
		{
			that.Content = child;
		}
		
		public static void SetContentFromXaml(this ScrollView that, View child)
		{
			that.Content = child;
		}
		
		/// <summary>
		/// A ViewCell holds its view in View, not Content.
		/// </summary>
		public static void SetContentFromXaml(this ViewCell that, View child)
		{
			that.View = child;
		}
		
		public static void SetStyleIdFromXaml(this Element that, string value)
		{
			that.StyleId = value;
		}

		public static void SetInputTransparentFromXaml(this View that, bool value)
		{
			that.InputTransparent = value;
		}
		
		/// <summary>
		/// Builds a fresh collection in the given order and swaps it in, dropping earlier
		/// definitions; a call with no arguments installs an empty collection.
		/// </summary>
		public static void SetRowDefinitionsFromXaml(this Grid that, params RowDefinition[] children)
		{
			var z = new RowDefinitionCollection();
			foreach (var d in children)
				z.Add(d);
			that.RowDefinitions = z;
		}
		
		public static void SetColumnDefinitionsFromXaml(this Grid that, params ColumnDefinition[] children)
		{
			var z = new ColumnDefinitionCollection();
			foreach (var d in children)
				z.Add(d);
			that.ColumnDefinitions = z;
		}
		
		/// <summary>
		/// Unlike the grid definitions, behaviors are appended to the existing collection.
		/// </summary>
		public static void SetBehaviorsFromXaml(this View that, params Behavior[] children)
		{
			foreach (var c in children)
				that.Behaviors.Add(c);
		}

		/// <summary>
		/// Spacing and size setters take int, which widens to the double property, so fractional
		/// values cannot pass through them; XamlLongValue's int conversion fits this signature.
		/// </summary>
		public static void SetRowSpacingFromXaml(this Grid that, int value)
		{
			that.RowSpacing = value;
		}

		public static void SetColumnSpacingFromXaml(this Grid that, int value)
		{
			that.ColumnSpacing = value;
		}
		
		public static void SetWidthRequestFromXaml(this View that, int value)
		{
			that.WidthRequest = value;
		}

		public static void SetHeightRequestFromXaml(this View that, int value)
		{
			that.HeightRequest = value;
		}
		
		public static void SetWidthFromXaml(this ColumnDefinition that, GridLength value)
		{
			that.Width = value;
		}

		public static void SetHeightFromXaml(this RowDefinition that, GridLength value)
		{
			that.Height = value;
		}

		public static void SetPaddingFromXaml(this Layout that, Thickness value)
		{
			that.Padding = value;
		}

		/// <summary>
		/// Unlike the grid spacings, this takes a double, so XamlDoubleValue or XamlStringValue
		/// convert straight to it.
		/// </summary>
		public static void SetSpacingFromXaml(this StackLayout that, double value)
		{
			that.Spacing = value;
		}

		public static void SetMarginFromXaml(this View that, Thickness value)
		{
			that.Margin = value;
		}

		public static void SetLineBreakModeFromXaml(this TextAbstractControl that, LineBreakMode value)
		{
			that.LineBreakMode = value;
		}

		public static void SetVerticalTextAlignmentFromXaml(this TextAbstractControl that, TextAlignment value)
		{
			that.VerticalTextAlignment = value;
		}

		public static void SetHorizontalTextAlignmentFromXaml(this TextAbstractControl that, TextAlignment value)
		{
			that.HorizontalTextAlignment  = value;
		}

		public static void SetKeyboardFromXaml(this TextEditBaseControl that, Keyboard value)
		{
			that.Keyboard = value;
		}

		public static void SetAutoFillHintFromXaml(this TextEditBaseControl that, AutoFillHint value)
		{
			that.AutoFillHint = value;
		}

		public static void SetHorizontalOptionsFromXaml(this View that, LayoutOptions value)
		{
			that.HorizontalOptions = value;
		}

		public static void SetVerticalOptionsFromXaml(this View that, LayoutOptions value)
		{
			that.VerticalOptions = value;
		}

		public static void SetColorFromXaml(this ActivityIndicator that, Color value)
		{
			that.Color = value;
		}
		
		/// <summary>
		/// The two Orientation overloads pair with XamlMultiEnum: the receiver type picks the
		/// overload, and the argument converts implicitly to that overload's enum.
		/// </summary>
		public static void SetOrientationFromXaml(this ScrollView that, ScrollOrientation value)
		{
			that.Orientation = value;
		}

		public static void SetOrientationFromXaml(this StackLayout that, StackOrientation value)
		{
			that.Orientation = value;
		}

		public static void SetBindingPropertiesMasterFromXaml(this View that, View value)
		{
			// The master link is always registered as Regular; this setter offers no other
			// relationship type.
			BindingProperties.SetMaster(that, value, MasterSlaveRelationshipType.Regular);
		}
		
		public static void SetDeclarationScopeIsValidatableFromXaml(this View that, Validatability value)
		{
			DeclarationScope.SetIsValidatable(that, value);
		}
	}
}
