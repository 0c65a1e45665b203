namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>; null and an empty string read as null.
    /// </summary>
    public class NullableDoubleConverter : NumberConverter<double>
    {
        protected override bool IsNullable => true;
    }
}
