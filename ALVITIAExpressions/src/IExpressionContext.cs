using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// The state an expression runs in: wrapper, variables of every scope, functions and tests,
    /// the target language stack, frames, logging and the SQL services of a compile.
    /// ExpressionContextBase is the implementation the contexts derive from.
    /// </summary>
    public interface IExpressionContext
    {
        Wrapper Wrapper { get; }
        ServerIdentifier ServerId { get; }
        uint Debug { get; }
        bool DirectLoggingEnabled { get; set; }
        ImmutableArray<string> ModuleNames { get; }
        ExpressionSource Caller { get; }

        IService GetService(IExpressionContext context, string wrapper_name, string service_name);
        IExpressionContext CreateNewContext(ExpressionSource caller);
        void LoadScript(ScriptName script_name);
        void LoadScriptIfNotLoaded(ScriptName script_name);
        IEnumerable<ScriptName> GetScriptNames();

        void AddLog(LogLevel level, uint importance, string s);
        void AddLog(LogLevel level, string s) => AddLog(level, SpamControl.ALWAYS, s);
        void AddLog(LogLevel level, uint importance, Func<string> s_func);
        Task AddLogAsync(LogLevel level, uint importance, Func<Task<string>> s_func);
        void AddLogHandler(Action<string, uint, Func<string>> a);

        ExpressionTargetLanguage PeekTarget();
        ExpressionTargetLanguage PeekPreviousTarget();
        void PushTarget(ExpressionTargetLanguage value);
        void PopTarget();

        ISetFunctionExpression GetFunction(Identifier function_name);
        IEnumerable<ISetFunctionExpression> GetFunctions();
        IEnumerable<ITestExpression> GetTests();
        ImmutableDictionary<int, object> GetCallParameterValues();
        void SetCallParameterValues(ImmutableDictionary<int, object> value);

        VariableScope GetVariableScope(Identifier name);
        bool HasVariable(Identifier name);
        bool TryGetVariable(Identifier name, out object value);
        object GetVariable(Identifier name, object default_value = null);
        void SetVariable(Identifier name, object value, VariableScope scope = VariableScope.DEFAULT, VariableAccessOptions options = default);
        void SetVariables(IReadOnlyDictionary<Identifier, object> dict, VariableScope scope);
        IEnumerable<(Identifier, object)> GetAllGlobalVariables();
        IEnumerable<(Identifier, object)> GetAllVariables();

        FunctionStack FunctionStack { get; }
        BlockStack BlockStack { get; }
        FunctionFrame GetFunctionFrame(int index);
        BlockFrame GetBlockFrame(int index);
        (IFrame, Action) DetectAndPushFrame(IExpression expression);

        string ToString(int indent);
        void CaptureOutput(Action<(string, string)> value);
        bool IsOutputCaptured(out Action<(string, string)> out_value);
        bool IsAsync();
        void IncreaseAsync();
        void DecreaseAsync();

        INonGenericBaseTableService PeekSqlService();
        void PushSqlService(INonGenericBaseTableService value);
        void PopSqlService();
        string SwitchSqlQueryVariableName(string value);
        string GetSqlQueryVariableName();
    }
}
