/*
 * Identifies actions scheduled through ScheduledExecution by their Key, and carries a TimeSpan for
 * them. Equality depends only on Key. One token type takes the action on each call, and the other
 * binds it at construction.
 */
using System;

namespace ALVITIA.Forms
{
	public abstract class AbstractScheduledExecutionToken
	{
		public string Key { get; private set; }
		public TimeSpan Span { get; private set; }

		public AbstractScheduledExecutionToken(string key, TimeSpan span)
		{
			Key = key;
			Span = span;
		}

		/// <summary>
		/// Span is ignored, so tokens with the same Key but different spans are equal.
		/// </summary>
		public bool Equals(AbstractScheduledExecutionToken other)
		{
			// If other is null then they are not equal, otherwise compare Key
			return other != null && other.Key == Key;
		}

		public override bool Equals(object obj)
		{
			// A non-token argument becomes null and compares unequal.
			var obj_action = obj as AbstractScheduledExecutionToken;
			return Equals(obj_action);
		}

		public override int GetHashCode() => ToString().GetHashCode();
		/// <summary>
		/// For example, key "save" gives "[ScheduledExecutionToken: Key=save]".
		/// </summary>
		public override string ToString() => "[" + GetType().Name + ": Key=" + Key + "]";
	}

	public sealed class ScheduledExecutionToken : AbstractScheduledExecutionToken
	{
		public ScheduledExecutionToken(string key, TimeSpan span) : base(key, span) { }

		/// <summary>
		/// The same token can schedule different actions on different calls.
		/// </summary>
		public void Schedule(Action action) => ScheduledExecution.Schedule(this, action);
		public void ForceNow(Action action) => ScheduledExecution.ForceNow(this, action);
		public void Cancel() => ScheduledExecution.Cancel(this);
	}

	public sealed class ScheduledExecutionDelegateToken : AbstractScheduledExecutionToken
	{
		public Action Action { get; private set; }

		/// <summary>
		/// The action is fixed at construction and reused by Schedule and ForceNow.
		/// </summary>
		public ScheduledExecutionDelegateToken(string key, TimeSpan span, Action action) : base(key, span) => Action = action;

		public void Schedule() => ScheduledExecution.Schedule(this, Action);
		public void ForceNow() => ScheduledExecution.ForceNow(this, Action);
		public void Cancel() => ScheduledExecution.Cancel(this);
	}
}
