/*
 * Runs a configured expression as a hook. The constructor turns a config dictionary into a
 * debug-formatted unique name and an immutable map of identifier keys to identifier values, and it
 * keeps the body expression. Callers read or test config values through GetConfig and
 * MatchesConfig. ExecuteAsync gets an evaluation context from a service held by the wrapper, lets
 * the caller adjust it, and evaluates the body through ExpressionInterpreter. Exceptions are
 * caught and stored as text in the result's Errors, then logged as a warning, so they are not
 * rethrown.
 */
using ALVITIA.Standard;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionHook
    {
        public readonly Identifier UniqueName;
        public readonly ImmutableDictionary<Identifier, Identifier> Config;
        public readonly IExpression BodyExpression;

        public ExpressionHook(ExpressionDictionary config, IExpression body_expression)
        {
            // The whole config, rendered with the default debug formatting, becomes the name, so
            // two hooks whose configs format the same get equal names.
            UniqueName = (Identifier)ExpressionHelper.FormatForDebugOutput(config, DebugOutputFormatStyle.DEFAULT);
            Config = config.ToImmutableDictionary(t => (Identifier)t.Item1, t => (Identifier)ExpressionHelper.ToString(t.Item2));
            BodyExpression = body_expression;
        }

        // ---

        public Identifier GetConfig(Identifier key)
        {
            // A missing key returns default(Identifier) and does not throw, so MatchesConfig's
            // checks get that default for absent keys.
            if (!Config.TryGetValue(key, out var ret))
            {
                return default(Identifier);
            }

            return ret;
        }

        public bool MatchesConfig(params (Identifier, Func<Identifier, bool>)[] checks)
        {
            var ret = true;
            foreach (var (config_key, check_func) in checks)
            {
                // &= does not short-circuit, so every check function runs even after one has
                // failed. An empty checks array returns true.
                ret &= check_func(GetConfig(config_key));
            }

            return ret;
        }

        // ---

        public async Task<ExpressionHookResult> ExecuteAsync(Wrapper wrapper, ExpressionHookParameters parameters)
        {
            var ret = new ExpressionHookResult();
            try
            {
                var context = wrapper.Get<IExpressionHookExecutionService>()
                    .GetContextForHook(parameters.ServerId, parameters.Caller());
                parameters.ContextFunc?.Invoke(context);
                ret.Result = await ExpressionInterpreter.EvaluateExpressionAsync(context, BodyExpression);
            }
            catch(Exception ex)
            {
                // Failures from GetContextForHook, ContextFunc or the evaluation all end up here
                // as the exception's full text appended to Errors.
                ret.Errors = ret.Errors.Extend($"{ex}");
            }

            if(!ret.Errors.IsDefaultOrEmpty)
            {
                Log.Warning($"Hook has {ret.Errors.Length} errors: " + ret.Errors.Select(err => "- " + err).Join("\n"));
            }

            return ret;
        }
    }
}
