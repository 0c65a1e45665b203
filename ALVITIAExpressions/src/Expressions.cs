/*
 * Maps operator keywords to expression objects. Each sealed service passes its keyword array to
 * the BaseExpressionService constructor, and its CreateExpression override builds one matching
 * expression type from the operator text and its ExpressionSource. Every factory forwards the
 * operator string unchanged. Where a service lists several keywords, a single expression class
 * therefore receives whichever keyword was used. The services declare no fields of their own, and
 * each CreateExpression call returns a new object.
 */
using System.Collections.Immutable;


namespace ALVITIA.Expressions
{
	/// <summary>
	/// Every service here follows the same shape: a sealed subclass whose constructor supplies its
	/// keywords and whose CreateExpression returns one expression type. A new operator would be
	/// added the same way.
	/// </summary>
	public sealed class CallMethodExpressionService : BaseExpressionService
	{
		public CallMethodExpressionService() : base(new string[] { "CALLMETHOD" })
		{
		}

		/// <summary>
		/// The operator argument is handed on as received; this factory does not compare it with
		/// the CALLMETHOD keyword it declared.
		/// </summary>
		public override BaseExpression CreateExpression (string @operator, ExpressionSource source)
		{
			return new CallMethodExpression(@operator, source);
		}
	}

	public sealed class CommentExpressionService : BaseExpressionService
	{
		public CommentExpressionService () : base (new string[] { "COMMENT" })
		{
		}

		public override BaseExpression CreateExpression (string @operator, ExpressionSource source)
		{
			return new CommentExpression (@operator, source);
		}
	}

	public sealed class ConcatExpressionService : BaseExpressionService
	{
		public ConcatExpressionService() : base(new string[] { "CONCAT" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ConcatExpression(@operator, source);
		}
	}

	public sealed class ConstantsChecksExpressionService : BaseExpressionService
	{
		public ConstantsChecksExpressionService() : base(new string[] { "ISTRUE", "ISFALSE", "ISNULL", "ISZERO", "ISEMPTY", "ISNULLOREMPTY", "ISEMPTYORNULL" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ConstantsChecksExpression(@operator, source);
		}
	}

	public sealed class ConstantsExpressionService : BaseExpressionService
	{
		public ConstantsExpressionService() : base(new string[] { "TRUE", "FALSE", "ONE", "ZERO", "NULL", "ONESTR", "ZEROSTR", "NULLSTR", "EMPTY", "LN"})
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ConstantsExpression(@operator, source);
		}
	}

	public sealed class ContainsExpressionService : BaseExpressionService
	{
		public ContainsExpressionService() : base(new string[] { "CONTAINS" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ContainsExpression(@operator, source);
		}
	}

	public sealed class CountExpressionService : BaseExpressionService
	{
		public CountExpressionService() : base(new string[] { "COUNT" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new CountExpression(@operator, source);
		}
	}

	public sealed class DictAddExpressionService : BaseExpressionService
	{
		public DictAddExpressionService() : base(new string[] { "DICTADD" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DictAddExpression(@operator, source);
		}
	}

	public sealed class DictMergeExpressionService : BaseExpressionService
	{
		public DictMergeExpressionService() : base(new string[] { "DICTMERGE" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DictMergeExpression(@operator, source);
		}
	}

	public sealed class DictNewExpressionService : BaseExpressionService
	{
		public DictNewExpressionService() : base(new string[] { "DICTNEW" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DictNewExpression(@operator, source);
		}
	}

	public sealed class DictShortExpressionService : BaseExpressionService
	{
		public DictShortExpressionService() : base(new string[] { "DICTSHORT" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DictShortExpression(@operator, source);
		}
	}

	public sealed class DictTupleExpressionService : BaseExpressionService
	{
		/// <summary>
		/// The symbol =&gt; is registered beside DICTTUPLE, so either spelling produces a
		/// DictTupleExpression.
		/// </summary>
		public DictTupleExpressionService() : base(new string[] { "DICTTUPLE", "=>" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DictTupleExpression(@operator, source);
		}
	}

	public sealed class DivideExpressionService : BaseExpressionService
	{
		/// <summary>
		/// Division is registered under the symbol / alone, with no word form.
		/// </summary>
		public DivideExpressionService() : base(new string[] { "/" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new DivideExpression(@operator, source);
		}
	}

	public sealed class EncryptExpressionService : BaseExpressionService
	{
		public EncryptExpressionService() : base(new string[] { "ENCRYPT", "DECRYPT" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new EncryptExpression(@operator, source);
		}
	}

	public sealed class EndswithExpressionService : BaseExpressionService
	{
		public EndswithExpressionService() : base(new string[] { "ENDSWITH" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new EndswithExpression(@operator, source);
		}
	}

	public sealed class EqualExpressionService : BaseExpressionService
	{
		public EqualExpressionService() : base(new string[] { "==", "===" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new EqualExpression(@operator, source);
		}
	}

	public sealed class ExecExpressionService : BaseExpressionService
	{
		public ExecExpressionService() : base(new string[] { "EXEC" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			// ExecExpression gets only the keyword and source at construction, like every other
			// expression created in this file.
			return new ExecExpression(@operator, source);
		}
	}
}
