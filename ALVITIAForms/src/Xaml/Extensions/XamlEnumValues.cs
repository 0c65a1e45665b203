/*
 * Groups enum and option values into static classes, one per XAML property, so markup can name a
 * value by class and short field name. Each field holds the matching Xamarin.Forms, FFImageLoading
 * or ALVITIA value, copied when its class is initialized. Some classes repeat one set under
 * different names, such as the two text-alignment and the two layout-option classes. The
 * orientation class hands out XamlMultiEnum pairs instead of plain enums.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace ALVITIA.Xaml.Extensions
{
	/// <summary>
	/// Line-break modes for SetLineBreakModeFromXaml on text controls.
	/// </summary>
	public static class XamlEnumValues_LineBreakMode
	{
		public static LineBreakMode CharacterWrap = LineBreakMode.CharacterWrap;
		public static LineBreakMode HeadTruncation = LineBreakMode.HeadTruncation;
		public static LineBreakMode MiddleTruncation = LineBreakMode.MiddleTruncation;
		public static LineBreakMode NoWrap = LineBreakMode.NoWrap;
		public static LineBreakMode TailTruncation = LineBreakMode.TailTruncation;
		public static LineBreakMode WordWrap = LineBreakMode.WordWrap;
	}

	/// <summary>
	/// Holds the same three TextAlignment values as the horizontal class below; the split only
	/// gives each property its own names.
	/// </summary>
	public static class XamlEnumValues_VerticalTextAlignment
	{
		public static TextAlignment Start = TextAlignment.Start;
		public static TextAlignment Center = TextAlignment.Center;
		public static TextAlignment End = TextAlignment.End;
	}

	public static class XamlEnumValues_HorizontalTextAlignment
	{
		public static TextAlignment Start = TextAlignment.Start;
		public static TextAlignment Center = TextAlignment.Center;
		public static TextAlignment End = TextAlignment.End;
	}

	/// <summary>
	/// The AndExpand variants also ask the parent layout for spare space; the plain four set
	/// alignment only.
	/// </summary>
	public static class XamlEnumValues_HorizontalOptions
	{
		public static LayoutOptions Start = LayoutOptions.Start;
		public static LayoutOptions Center = LayoutOptions.Center;
		public static LayoutOptions End = LayoutOptions.End;
		public static LayoutOptions Fill = LayoutOptions.Fill;
		public static LayoutOptions StartAndExpand = LayoutOptions.StartAndExpand;
		public static LayoutOptions CenterAndExpand = LayoutOptions.CenterAndExpand;
		public static LayoutOptions EndAndExpand = LayoutOptions.EndAndExpand;
		public static LayoutOptions FillAndExpand = LayoutOptions.FillAndExpand;
	}

	public static class XamlEnumValues_VerticalOptions
	{
		public static LayoutOptions Start = LayoutOptions.Start;
		public static LayoutOptions Center = LayoutOptions.Center;
		public static LayoutOptions End = LayoutOptions.End;
		public static LayoutOptions Fill = LayoutOptions.Fill;
		public static LayoutOptions StartAndExpand = LayoutOptions.StartAndExpand;
		public static LayoutOptions CenterAndExpand = LayoutOptions.CenterAndExpand;
		public static LayoutOptions EndAndExpand = LayoutOptions.EndAndExpand;
		public static LayoutOptions FillAndExpand = LayoutOptions.FillAndExpand;
	}

	/// <summary>
	/// ColorType values: Default plus five semantic color kinds.
	/// </summary>
	public static class XamlEnumValues_ColorType
	{
		public static ColorType Default = ColorType.Default;
		public static ColorType Danger = ColorType.Danger;
		public static ColorType Info = ColorType.Info;
		public static ColorType Primary = ColorType.Primary;
		public static ColorType Success = ColorType.Success;
		public static ColorType Warning = ColorType.Warning;
	}

	/// <summary>
	/// NamedSize values, for font sizes given by name rather than number.
	/// </summary>
	public static class XamlEnumValues_NamedSize
	{
		public static NamedSize Default = NamedSize.Default;
		public static NamedSize Large = NamedSize.Large;
		public static NamedSize Medium = NamedSize.Medium;
		public static NamedSize Micro = NamedSize.Micro;
		public static NamedSize Small = NamedSize.Small;
	}

	/// <summary>
	/// Gravity and Size feed floating action button properties, offering two placements and two
	/// sizes.
	/// </summary>
	public static class XamlEnumValues_Gravity
	{
		public static FloatingActionButtonGravity TopRight = FloatingActionButtonGravity.TopRight;
		public static FloatingActionButtonGravity BottomRight = FloatingActionButtonGravity.BottomRight;
	}

	public static class XamlEnumValues_Size
	{
		public static FloatingActionButtonSize Mini = FloatingActionButtonSize.Mini;
		public static FloatingActionButtonSize Normal = FloatingActionButtonSize.Normal;
	}

	/// <summary>
	/// FFImageLoading priorities, from Lowest to Highest.
	/// </summary>
	public static class XamlEnumValues_LoadingPriority
	{
		public static LoadingPriority Normal = LoadingPriority.Normal;
		public static LoadingPriority High = LoadingPriority.High;
		public static LoadingPriority Highest = LoadingPriority.Highest;
		public static LoadingPriority Low = LoadingPriority.Low;
		public static LoadingPriority Lowest = LoadingPriority.Lowest;
	}

	/// <summary>
	/// Only single flags are offered; no field combines bold and italic.
	/// </summary>
	public static class XamlEnumValues_FontAttributes
	{
		public static FontAttributes None = FontAttributes.None;
		public static FontAttributes Bold = FontAttributes.Bold;
		public static FontAttributes Italic = FontAttributes.Italic;
	}

	public static class XamlEnumValues_Keyboard
	{
		/// <summary>
		/// The field named Start yields Keyboard.Default; the others keep the name of the keyboard
		/// they return.
		/// </summary>
		public static Keyboard Start = Keyboard.Default;
		public static Keyboard Chat = Keyboard.Chat;
		public static Keyboard Email = Keyboard.Email;
		public static Keyboard Numeric = Keyboard.Numeric;
		public static Keyboard Plain = Keyboard.Plain;
		public static Keyboard Telephone = Keyboard.Telephone;
		public static Keyboard Text = Keyboard.Text;
		public static Keyboard Url = Keyboard.Url;
	}

	/// <summary>
	/// AutoFillHint values for text edits, taken by SetAutoFillHintFromXaml.
	/// </summary>
	public static class XamlEnumValues_AutoFillHint
	{
		public static AutoFillHint None = AutoFillHint.None;
		public static AutoFillHint User = AutoFillHint.User;
		public static AutoFillHint Email = AutoFillHint.Email;
		public static AutoFillHint Password = AutoFillHint.Password;
		public static AutoFillHint Telephone = AutoFillHint.Telephone;
	}

	public static class XamlEnumValues_Orientation
	{
		/// <summary>
		/// Horizontal and Vertical convert to either ScrollOrientation or StackOrientation, so one
		/// name serves both SetOrientationFromXaml overloads.
		/// </summary>
		public static XamlMultiEnum<ScrollOrientation, StackOrientation> Horizontal = new XamlMultiEnum<ScrollOrientation, StackOrientation>(ScrollOrientation.Horizontal, StackOrientation.Horizontal);
		public static XamlMultiEnum<ScrollOrientation, StackOrientation> Vertical = new XamlMultiEnum<ScrollOrientation, StackOrientation>(ScrollOrientation.Vertical, StackOrientation.Vertical);
		/// <summary>
		/// Both is a plain ScrollOrientation, since StackOrientation offers no Both value.
		/// </summary>
		public static ScrollOrientation Both = ScrollOrientation.Both;
	}

	public static class XamlEnumValues_IsValidatable
	{
		/// <summary>
		/// These match the parameter of SetDeclarationScopeIsValidatableFromXaml, which hands them
		/// to DeclarationScope.SetIsValidatable.
		/// </summary>
		public static Validatability None = Validatability.None;
		public static Validatability Validated = Validatability.Validated;
		public static Validatability Required = Validatability.Required;
	}
}
