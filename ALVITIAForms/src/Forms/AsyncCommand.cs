using System;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A command that runs an async action. Controls await it through InternalExecuteAsync;
	/// ICommand.Execute starts it without waiting.
	/// </summary>
	public class AsyncCommand : BaseAsyncCommand, IAsyncCommandInternalNonGeneric, IAsyncCommandInternalGeneric
	{
		private readonly Func<Task> _execute;

		public AsyncCommand(Func<Task> execute)
		{
			_execute = execute;
		}

		public Task InternalExecuteAsync() => _execute();

		public Task ExecuteAsync() => _execute();

		Task IAsyncCommandInternalGeneric.InternalExecuteAsync(object parameter) => _execute();

		protected override Task _executeAsync(object parameter) => _execute();

		/// <summary>
		/// Wraps a synchronous Xamarin command; it runs to its end before the returned task completes.
		/// </summary>
		public static implicit operator AsyncCommand(Xamarin.Forms.Command command)
		{
			return new AsyncCommand(() =>
			{
				command.Execute(null);
				return Task.CompletedTask;
			});
		}
	}

	/// <summary>
	/// A command that runs an async action with the command parameter.
	/// </summary>
	public sealed class AsyncCommand<T> : BaseAsyncCommand, IAsyncCommandInternalGeneric<T>
	{
		private readonly Func<T, Task> _execute;

		public AsyncCommand(Func<T, Task> execute)
		{
			_execute = execute;
		}

		public Task InternalExecuteAsync(T parameter) => _execute(parameter);

		public Task ExecuteAsync(T parameter) => _execute(parameter);

		Task IAsyncCommandInternalGeneric.InternalExecuteAsync(object parameter) => _execute((T)parameter);

		protected override Task _executeAsync(object parameter) => _execute((T)parameter);

		/// <summary>
		/// Wraps a synchronous Xamarin command; it runs to its end before the returned task completes.
		/// </summary>
		public static implicit operator AsyncCommand<T>(Xamarin.Forms.Command<T> command)
		{
			return new AsyncCommand<T>(parameter =>
			{
				command.Execute(parameter);
				return Task.CompletedTask;
			});
		}
	}
}
