using ALVITIA.Expressions.i18n;
using System;
using System.Linq;
using System.Text;

namespace ALVITIA.Expressions.Reflection
{
    /// <summary>
    /// Provides methods for accessing static members of the underlying .NET type.
    /// </summary>
    public sealed class Static
    {
        public readonly ExpressionReflectionType Type;

        public Static(ExpressionReflectionType type)
        {
            Type = type;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("static(");
            sb.Append(Type.TypePreferredName);
            sb.Append(")");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Wraps a variable expression passed as an out argument; only its name is recorded, since
    /// there is no incoming value.
    /// </summary>
    public sealed class OutParameter
    {
        /// <summary>
        /// The expression that refers to the out parameter.
        /// </summary>
        public readonly GetVariableExpression Expression;

        /// <summary>
        /// The identifier name of the out parameter.
        /// </summary>
        public readonly Identifier VariableName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OutParameter(GetVariableExpression expression)
        {
            Expression = expression;
            // The name is read once at construction, so later changes to the expression are not
            // reflected.
            VariableName = expression.GetVariableNameDirect();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("outparameter(");
            sb.Append(VariableName);
            sb.Append(")");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Wraps a ref argument: the variable it refers to plus the value passed in at call time.
    /// </summary>
    public sealed class RefParameter
    {
        /// <summary>
        /// The expression that refers to the ref parameter.
        /// </summary>
        public readonly GetVariableExpression Expression;

        /// <summary>
        /// The identifier name of the ref parameter.
        /// </summary>
        public readonly Identifier VariableName;

        /// <summary>
        /// The value of the ref parameter passed when calling the method.
        /// </summary>
        public readonly object Value;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RefParameter(GetVariableExpression expression, object value)
        {
            Expression = expression;
            VariableName = expression.GetVariableNameDirect();
            Value = value;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("refparameter(");
            sb.Append(VariableName);
            sb.Append(", ");
            sb.Append(ExpressionHelper.FormatForDebugOutput(Value, DebugOutputFormatStyle.DEFAULT));
            sb.Append(")");
            return sb.ToString();
        }
    }
}
