/*
 * Maps twenty query-style keywords, such as SELECT, WHERE, ORDERBY and TAKE, to the single
 * LinqExpression type.
 */
using System;

namespace ALVITIA.Expressions
{
    public sealed class LinqExpressionService : BaseExpressionService
    {
        /// <summary>
        /// Every keyword listed here gets the same expression type.
        /// </summary>
        public LinqExpressionService() : base(new String[]
        {
            "SELECT",
            "WHERE",
            "ALL",
            "NONE",
            "GROUPBY",
            "SELECTMANY",
            "SELECTMANYDICT",
            "FIRST",
            "FIRSTVALUE",
            "FIRSTKEY",
            "LAST",
            "LASTVALUE",
            "LASTKEY",
            "ORDERBY",
            "ORDERBYASC",
            "ORDERBYDESC",
            "KEYS",
            "VALUES", "SKIP", "TAKE"
        })
        {

        }

        /// <summary>
        /// The operator string is handed on, so the new expression receives whichever keyword was
        /// matched.
        /// </summary>
        public override BaseExpression CreateExpression(String @operator, ExpressionSource source) => new LinqExpression(@operator, source);
    }
}
