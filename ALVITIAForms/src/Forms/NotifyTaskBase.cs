using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Watches a task for bindings: raises property changes for its status when it ends and calls
	/// the completion callbacks. A hot task is watched from construction; otherwise Start begins
	/// watching (on the thread pool when InNewTask was asked for).
	/// </summary>
	public abstract class NotifyTaskBase : INotifyTask, INotifyPropertyChanged
	{
		private Action<INotifyTask> _when_canceled;
		private Action<INotifyTask> _when_faulted;
		private Action<INotifyTask> _when_completed;
		private readonly bool _in_new_task;
		protected readonly Action<string, Exception> _errorHandler;

		public event PropertyChangedEventHandler PropertyChanged;

		protected NotifyTaskBase(Task task, Action<INotifyTask> whenCanceled, Action<INotifyTask> whenFaulted, Action<INotifyTask> whenCompleted, bool inNewTask, bool isHot, Action<string, Exception> errorHandler)
		{
			Task = task;
			_when_canceled = whenCanceled;
			_when_faulted = whenFaulted;
			_when_completed = whenCompleted;
			_in_new_task = inNewTask;
			_errorHandler = errorHandler ?? ((message, ex) => Log.Error($"{message}: {ex}"));
		}

		public Task Task { get; }
		public Task TaskCompleted { get; protected set; }

		public TaskStatus Status => Task.Status;
		public bool IsNotStarted => TaskCompleted is null;
		public bool IsCompleted => Task.IsCompleted;
		public bool IsNotCompleted => !Task.IsCompleted;
		public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;
		public bool IsCanceled => Task.IsCanceled;
		public bool IsFaulted => Task.IsFaulted;
		public AggregateException Exception => Task.Exception;
		public Exception InnerException => Exception?.InnerException;
		public string ErrorMessage => InnerException?.Message;

		protected virtual bool HasCallbacks => _when_canceled != null || _when_faulted != null || _when_completed != null;

		/// <summary>
		/// Starts watching a task that was not hot; a second call does nothing.
		/// </summary>
		public void Start()
		{
			if (TaskCompleted != null)
			{
				return;
			}
			TaskCompleted = _in_new_task ? System.Threading.Tasks.Task.Run(() => MonitorTaskAsync(Task)) : MonitorTaskAsync(Task);
		}

		/// <summary>
		/// The callbacks are not called any more; property changes still are.
		/// </summary>
		public void CancelCallbacks()
		{
			_when_canceled = null;
			_when_faulted = null;
			_when_completed = null;
		}

		protected async Task MonitorTaskAsync(Task task)
		{
			try
			{
				await task;
			}
			catch (Exception)
			{
				// The outcome is read from the task's status below.
			}
			var propertyChanged = PropertyChanged;
			propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(Status)));
			propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsCompleted)));
			propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsNotCompleted)));
			if (task.IsCanceled)
			{
				propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsCanceled)));
				_call(_when_canceled, "canceled");
			}
			else if (task.IsFaulted)
			{
				propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsFaulted)));
				propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(Exception)));
				propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(InnerException)));
				propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(ErrorMessage)));
				_call(_when_faulted, "faulted");
			}
			else
			{
				OnSuccessfullyCompleted(propertyChanged);
			}
			_call(_when_completed, "completed");
		}

		protected virtual void OnSuccessfullyCompleted(PropertyChangedEventHandler propertyChanged)
		{
			propertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsSuccessfullyCompleted)));
		}

		private void _call(Action<INotifyTask> callback, string what)
		{
			try
			{
				callback?.Invoke(this);
			}
			catch (Exception ex)
			{
				_errorHandler?.Invoke($"Error while calling when {what} callback", ex);
			}
		}

		/// <summary>
		/// The callbacks and options a NotifyTask builder collects.
		/// </summary>
		public abstract class BuilderBase
		{
			protected Action<INotifyTask> WhenCompleted { get; set; }
			protected Action<INotifyTask> WhenCanceled { get; set; }
			protected Action<INotifyTask> WhenFaulted { get; set; }
			protected bool InANewTask { get; set; }
		}
	}

	/// <summary>
	/// Stands for a task that has not been started: not completed, no result, no error.
	/// </summary>
	public class NotStartedTask : INotifyTask
	{
		public Task Task => System.Threading.Tasks.Task.CompletedTask;
		public Task TaskCompleted => System.Threading.Tasks.Task.CompletedTask;
		public TaskStatus Status => TaskStatus.Created;
		public bool IsNotStarted => true;
		public bool IsCompleted => false;
		public bool IsNotCompleted => true;
		public bool IsSuccessfullyCompleted => false;
		public bool IsCanceled => false;
		public bool IsFaulted => false;
		public AggregateException Exception => null;
		public Exception InnerException => null;
		public string ErrorMessage => null;

		/// <summary>
		/// There is nothing to start or stop.
		/// </summary>
		public void Start()
		{
		}

		public void CancelCallbacks()
		{
		}
	}

	public sealed class NotStartedTask<TResult> : NotStartedTask, INotifyTask<TResult>
	{
		public TResult Result => default;
	}
}
