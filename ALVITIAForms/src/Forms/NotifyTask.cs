/*
 * Wraps a task, with or without a result, in a NotifyTaskBase object that adds a success callback
 * to the canceled, faulted and completed callbacks held by the base. Create builds a hot wrapper,
 * which starts MonitorTaskAsync in the constructor. Each Builder gathers callbacks fluently and
 * calls its task factory only in Build, without setting isHot. When a success callback throws, the
 * exception is handed to _errorHandler. Neither Create nor Build passes a handler, so in those
 * cases the exception is caught and dropped.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	public class NotifyTask : NotifyTaskBase
	{
		private readonly Action<INotifyTask> _whenSuccessfullyCompleted;

		/// <summary>
		/// Shared sentinel for a task that has not been started, so callers need not use null.
		/// </summary>
		public static readonly INotifyTask NotStartedTask = new NotStartedTask();

		/// <summary>
		/// The success callback is stored before monitoring starts, so it is already in place when
		/// monitoring reaches OnSuccessfullyCompleted.
		/// </summary>
		internal NotifyTask(Task task, Action<INotifyTask> whenCanceled = null, Action<INotifyTask> whenFaulted = null, Action<INotifyTask> whenCompleted = null, Action<INotifyTask> whenSuccessfullyCompleted = null, bool inNewTask = false, bool isHot = false, Action<string, Exception> errorHandler = null)
		: base(task, whenCanceled, whenFaulted, whenCompleted, inNewTask, isHot, errorHandler)
		{
			_whenSuccessfullyCompleted = whenSuccessfullyCompleted;

			if (isHot)
				TaskCompleted = MonitorTaskAsync(task);
		}

		/// <summary>
		/// Includes the success callback so that the base sees a callback even when only this one
		/// is set.
		/// </summary>
		protected override bool HasCallbacks => base.HasCallbacks || _whenSuccessfullyCompleted != null;

		public static NotifyTask Create(Task task, Action<INotifyTask> whenCompleted = null, Action<INotifyTask> whenFaulted = null, Action<INotifyTask> whenSuccessfullyCompleted = null, string name = null) => new NotifyTask(task, whenFaulted: whenFaulted, whenCompleted: whenCompleted, whenSuccessfullyCompleted: whenSuccessfullyCompleted, isHot: true);
		/// <summary>
		/// The factory is invoked here at once, so the task starts before the wrapper exists.
		/// </summary>
		public static NotifyTask Create(Func<Task> task, Action<INotifyTask> whenCompleted = null, Action<INotifyTask> whenFaulted = null, Action<INotifyTask> whenSuccessfullyCompleted = null, string name = null) => new NotifyTask(task.Invoke(), whenFaulted: whenFaulted, whenCompleted: whenCompleted, whenSuccessfullyCompleted: whenSuccessfullyCompleted, isHot: true);

		/// <summary>
		/// The base handling runs first, then the success callback.
		/// </summary>
		protected override void OnSuccessfullyCompleted(PropertyChangedEventHandler propertyChanged)
		{
			base.OnSuccessfullyCompleted(propertyChanged);

			try
			{
				_whenSuccessfullyCompleted?.Invoke(this);
			}
			catch (Exception ex)
			{
				_errorHandler?.Invoke("Error while calling when successfully completed callback", ex);
			}
		}

		/// <summary>
		/// Each Build call invokes TaskFunc again, so building twice starts two separate tasks.
		/// </summary>
		public class Builder : BuilderBase
		{
			public Builder(Func<Task> task) => TaskFunc = task;

			protected Func<Task> TaskFunc { get; }
			protected Action<INotifyTask> WhenSuccessfullyCompleted { get; private set; }

			public Builder WithWhenCompleted(Action<INotifyTask> whenCompleted) { WhenCompleted = whenCompleted; return this; }
			public Builder WithWhenCanceled(Action<INotifyTask> whenCanceled) { WhenCanceled = whenCanceled; return this; }
			public Builder WithWhenFaulted(Action<INotifyTask> whenFaulted) { WhenFaulted = whenFaulted; return this; }
			public Builder InNewTask() { InANewTask = true; return this; }
			public Builder WithWhenSuccessfullyCompleted(Action<INotifyTask> whenSuccessfullyCompleted) { WhenSuccessfullyCompleted = whenSuccessfullyCompleted; return this; }

			public NotifyTask Build() => new NotifyTask(TaskFunc.Invoke(), whenCanceled: WhenCanceled, whenFaulted: WhenFaulted, whenCompleted: WhenCompleted, whenSuccessfullyCompleted: WhenSuccessfullyCompleted, inNewTask: InANewTask);
		}
	}

	/// <summary>
	/// Adds a typed result: Result falls back to _defaultResult until the task has run to
	/// completion.
	/// </summary>
	public class NotifyTask<TResult> : NotifyTaskBase, INotifyTask<TResult>
	{
		private readonly TResult _defaultResult;
		private readonly Action<INotifyTask, TResult> _whenSuccessfullyCompleted;

		public static readonly INotifyTask<TResult> NotStartedTask = new NotStartedTask<TResult>();

		internal NotifyTask(Task<TResult> task, TResult defaultResult = default(TResult), Action<INotifyTask> whenCanceled = null, Action<INotifyTask> whenFaulted = null, Action<INotifyTask> whenCompleted = null, Action<INotifyTask, TResult> whenSuccessfullyCompleted = null, bool inNewTask = false, bool isHot = false, Action<string, Exception> errorHandler = null)
		: base(task, whenCanceled, whenFaulted, whenCompleted, inNewTask, isHot, errorHandler)
		{
			_defaultResult = defaultResult;
			_whenSuccessfullyCompleted = whenSuccessfullyCompleted;

			Task = task;

			if (isHot)
				TaskCompleted = MonitorTaskAsync(task);
		}

		public Task<TResult> Task { get; }

		/// <summary>
		/// Checking the status first avoids Task.Result, which blocks on a running task and throws
		/// on a faulted or canceled one. For example, a faulted task with defaultResult 0 yields 0.
		/// </summary>
		public TResult Result => Task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? Task.Result : _defaultResult;

		protected override bool HasCallbacks => base.HasCallbacks || _whenSuccessfullyCompleted != null;

		public static NotifyTask<TResult> Create(Task<TResult> task, Action<INotifyTask> whenCompleted = null, Action<INotifyTask> whenFaulted = null, Action<INotifyTask, TResult> whenSuccessfullyCompleted = null, TResult defaultResult = default(TResult)) => new NotifyTask<TResult>(task, whenFaulted: whenFaulted, whenCompleted: whenCompleted, whenSuccessfullyCompleted: whenSuccessfullyCompleted, isHot: true, defaultResult: defaultResult);

		/// <summary>
		/// Result is announced before the base handling and the callback, so bound listeners can
		/// read the final value first.
		/// </summary>
		protected override void OnSuccessfullyCompleted(PropertyChangedEventHandler propertyChanged)
		{
			// Uses the cached args, so no new event args are created on each notification.
			propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(Result)));

			base.OnSuccessfullyCompleted(propertyChanged);

			try
			{
				_whenSuccessfullyCompleted?.Invoke(this, Result);
			}
			catch (Exception ex)
			{
				_errorHandler?.Invoke("Error while calling when successfully completed callback", ex);
			}
		}

		/// <summary>
		/// DefaultResult stays default(TResult) unless WithDefaultResult is called before Build.
		/// </summary>
		public class Builder : BuilderBase
		{
			public Builder(Func<Task<TResult>> taskFunc) => TaskFunc = taskFunc;

			protected Func<Task<TResult>> TaskFunc { get; }
			protected Action<INotifyTask, TResult> WhenSuccessfullyCompleted { get; private set; }
			protected TResult DefaultResult { get; private set; }

			public Builder WithWhenCompleted(Action<INotifyTask> whenCompleted) { WhenCompleted = whenCompleted; return this; }
			public Builder WithWhenCanceled(Action<INotifyTask> whenCanceled) { WhenCanceled = whenCanceled; return this; }
			public Builder WithWhenFaulted(Action<INotifyTask> whenFaulted) { WhenFaulted = whenFaulted; return this; }
			public Builder InNewTask() { InANewTask = true; return this; }
			public Builder WithWhenSuccessfullyCompleted(Action<INotifyTask, TResult> whenSuccessfullyCompleted) { WhenSuccessfullyCompleted = whenSuccessfullyCompleted; return this; }
			public Builder WithDefaultResult(TResult defaultResult) { DefaultResult = defaultResult; return this; }

			public NotifyTask<TResult> Build() => new NotifyTask<TResult>(TaskFunc.Invoke(), whenCanceled: WhenCanceled, whenFaulted: WhenFaulted, whenCompleted: WhenCompleted, whenSuccessfullyCompleted: WhenSuccessfullyCompleted, inNewTask: InANewTask, defaultResult: DefaultResult);
		}
	}
}
