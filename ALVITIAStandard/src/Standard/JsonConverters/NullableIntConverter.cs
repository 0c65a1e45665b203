namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>; null and an empty string read as null.
    /// </summary>
    public class NullableIntConverter : NumberConverter<int>
    {
        protected override bool IsNullable => true;
    }
}
