namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>.
    /// </summary>
    public class LongConverter : NumberConverter<long>
    {
    }
}
