namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>; null and an empty string read as null.
    /// </summary>
    public class NullableLongConverter : NumberConverter<long>
    {
        protected override bool IsNullable => true;
    }
}
