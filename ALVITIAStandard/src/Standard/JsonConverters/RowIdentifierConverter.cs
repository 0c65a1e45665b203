namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>.
    /// </summary>
    public class RowIdentifierConverter : NumberConverter<long>
    {
    }
}
