namespace ALVITIA.DatabaseQueries
{
    /// <summary>
    /// What the <see cref="ExpressionCompiler"/> needs from the query it compiles for: the column
    /// that a model property is stored in.
    /// </summary>
    public interface IExpressionCompilerContext
    {
        string ConvertPropertyNameToColumnName(string property_name);
    }
}
