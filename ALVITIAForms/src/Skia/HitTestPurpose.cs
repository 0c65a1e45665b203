using System;
using System.Collections.Immutable;

namespace ALVITIA.Skia
{
	public sealed class HitTestPurpose : IHitTestPurpose
	{
		private readonly HitTestPurposeOperator _operator;
		private readonly ImmutableArray<HitTestPurposeKind> _kinds;

		public HitTestPurpose(HitTestPurposeKind kind) : this(HitTestPurposeOperator.OR, kind)
		{
		}

		public HitTestPurpose(HitTestPurposeOperator op, params HitTestPurposeKind[] kinds)
		{
			_operator = op;
			_kinds = kinds.ToImmutableArray();
		}

		public int Count => _kinds.Length;

		public void Check(Func<HitTestPurposeKind, bool> test, Action<int, bool> single_result, Action<bool> combined_result)
		{
			var combined = _operator == HitTestPurposeOperator.AND;
			for (var i = 0; i < _kinds.Length; i++)
			{
				var r = test(_kinds[i]);
				single_result(i, r);
				combined = _operator == HitTestPurposeOperator.AND ? combined && r : combined || r;
			}
			combined_result(combined);
		}

		public override string ToString() => string.Join(" " + _operator + " ", _kinds);
	}
}
