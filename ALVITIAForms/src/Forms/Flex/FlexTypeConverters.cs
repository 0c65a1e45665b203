using System;
using Xamarin.Forms;

namespace ALVITIA.Forms.Flex
{
	/// <summary>
	/// Reads a flex enum value from XAML text: the member name, or its CSS form ("space-between",
	/// "flex-start", "row-reverse", "nowrap"), case-insensitive.
	/// </summary>
	public abstract class FlexEnumTypeConverter<TEnum> : TypeConverter where TEnum : struct, Enum
	{
		public override object ConvertFromInvariantString(string value)
		{
			var text = value?.Trim() ?? string.Empty;
			if (text.StartsWith("flex-", StringComparison.OrdinalIgnoreCase))
			{
				text = text.Substring(5);
			}
			text = text.Replace("-", string.Empty);
			if (Enum.TryParse<TEnum>(text, true, out var result))
			{
				return result;
			}
			throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(TEnum)}");
		}
	}

	public sealed class FlexAlignContentTypeConverter : FlexEnumTypeConverter<FlexAlignContent> { }
	public sealed class FlexAlignItemsTypeConverter : FlexEnumTypeConverter<FlexAlignItems> { }
	public sealed class FlexAlignSelfTypeConverter : FlexEnumTypeConverter<FlexAlignSelf> { }
	public sealed class FlexDirectionTypeConverter : FlexEnumTypeConverter<FlexDirection> { }
	public sealed class FlexJustifyTypeConverter : FlexEnumTypeConverter<FlexJustify> { }
	public sealed class FlexWrapTypeConverter : FlexEnumTypeConverter<FlexWrap> { }
}
