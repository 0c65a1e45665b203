namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// See <see cref="NumberConverter{T}"/>.
    /// </summary>
    public class DoubleConverter : NumberConverter<double>
    {
    }
}
