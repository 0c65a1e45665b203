/*
 * Plain data holders for running an expression hook: the inputs (a context setup callback, a
 * server id and a caller-source factory) and the outcome (a result value and error strings).
 */
using System;
using System.Collections.Immutable;
using ALVITIA.DI;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
    public class ExpressionHookParameters
    {
        public Action<IExpressionContext> ContextFunc;
        public ServerIdentifier ServerId;

        public Func<ExpressionSource> Caller;
    }

    public class ExpressionHookResult
    {
        public object Result;
        public ImmutableArray<string> Errors;
    }
}
