/*
 * Defines the flex-layout options in two layers: internal enums for the layout code, and public
 * enums whose members take their numbers from them, so a cast from a public value to its internal
 * type keeps the name. Every public type except FlexPosition carries a TypeConverter attribute, so
 * it can be set from a string in XAML.
 */
namespace ALVITIA.Forms.Flex
{
    /// <summary>
    /// Starts at 1, like AlignItems, so 0 (the default of AlignContent and FlexAlignContent) has no
    /// name.
    /// </summary>
    internal enum AlignContent
    {
        Stretch = 1,
        Center = 2,
        Start = 3,
        End = 4,
        SpaceBetween = 5,
        SpaceAround = 6,
        SpaceEvenly = 7,
    }

    internal enum AlignItems
    {
        Stretch = 1,
        Center = 2,
        Start = 3,
        End = 4,
    }

    internal enum AlignSelf
    {
        Auto = 0,
        Stretch = 1,
        Center = 2,
        Start = 3,
        End = 4,
    }

    internal enum Direction
    {
        /// <summary>
        /// Row is 0, so an unset FlexDirection is Row.
        /// </summary>
        Row = 0,
        RowReverse = 1,
        Column = 2,
        ColumnReverse = 3,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexAlignContentTypeConverter))]
    public enum FlexAlignContent
    {
        Stretch = AlignContent.Stretch,
        Center = AlignContent.Center,
        Start = AlignContent.Start,
        End = AlignContent.End,
        SpaceBetween = AlignContent.SpaceBetween,
        SpaceAround = AlignContent.SpaceAround,
        SpaceEvenly = AlignContent.SpaceEvenly,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexAlignItemsTypeConverter))]
    public enum FlexAlignItems
    {
        Stretch = AlignItems.Stretch,
        Center = AlignItems.Center,
        Start = AlignItems.Start,
        End = AlignItems.End,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexAlignSelfTypeConverter))]
    public enum FlexAlignSelf
    {
        Auto = AlignSelf.Auto,
        Stretch = AlignSelf.Stretch,
        Center = AlignSelf.Center,
        Start = AlignSelf.Start,
        End = AlignSelf.End,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexDirectionTypeConverter))]
    public enum FlexDirection
    {
        Column = Direction.Column,
        ColumnReverse = Direction.ColumnReverse,
        Row = Direction.Row,
        RowReverse = Direction.RowReverse,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexJustifyTypeConverter))]
    public enum FlexJustify
    {
        Start = Justify.Start,
        Center = Justify.Center,
        End = Justify.End,
        SpaceBetween = Justify.SpaceBetween,
        SpaceAround = Justify.SpaceAround,
        SpaceEvenly = Justify.SpaceEvenly,
    }

    public enum FlexPosition
    {
        Relative = Position.Relative,
        Absolute = Position.Absolute,
    }

    [Xamarin.Forms.TypeConverter(typeof(FlexWrapTypeConverter))]
    public enum FlexWrap
    {
        /// <summary>
        /// FlexWrap uses literal numbers instead of Wrap's members. The numbers agree (Reverse
        /// matches WrapReverse at 2), so a cast still maps each value.
        /// </summary>
        NoWrap = 0,
        Wrap = 1,
        Reverse = 2,
    }

    internal enum Justify
    {
        /// <summary>
        /// There is no Stretch and no value 1, and Center to End share their numbers with
        /// AlignContent.
        /// </summary>
        Center = 2,
        Start = 3,
        End = 4,
        SpaceBetween = 5,
        SpaceAround = 6,
        SpaceEvenly = 7,
    }

    internal enum Position
    {
        Relative = 0,
        Absolute = 1,
    }

    internal enum Wrap
    {
        NoWrap = 0,
        Wrap = 1,
        WrapReverse = 2,
    }
}
