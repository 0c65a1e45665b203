/*
 * Defines what an expression node exposes: an operator name, a source, a description and indexed
 * parameters. Parameters can be read raw, tested, set or listed, or processed asynchronously
 * against a context with an optional default value. A node can render itself as indented text, and
 * can either run through an interpreter or compile to SQL text, both asynchronously.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public interface IExpression
    {
        #region Properties

        string Operator { get; }
        ExpressionSource Source { get; }
        string Description { get; }
        ExpressionParameterDictionary Parameters { get; }

        #endregion

        #region Parameter Management

        Task<object> GetParamProcessedAsync(IExpressionContext context, int param_index, object default_value = null);
        object GetParamValue(int param_index, object default_value = null);
        bool HasParamValue(int param_index);
        void SetParamValue(int param_index, object value);
        ImmutableArray<int> GetParamIndices();

        #endregion

        #region Expression Formatting

        new string ToString(int indent);

        #endregion

        #region Execution

        Task<object> ExecuteAsync(ExpressionInterpreter.Interpreter interpreter);
        Task<string> CompileSqlAsync(ExpressionCompiler.SqlCompiler compiler);
        
        #endregion
    }
}
