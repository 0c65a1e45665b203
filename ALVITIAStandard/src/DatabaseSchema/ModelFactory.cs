namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Creates a model of one table from its creation parameters.
    /// </summary>
    public delegate Model ModelFactory(ModelParameters parameters);
}
