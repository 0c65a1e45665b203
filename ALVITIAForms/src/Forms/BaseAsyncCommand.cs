/*
 * Adapts an async operation to ICommand. The command always reports that it can execute and never
 * raises CanExecuteChanged. It starts the abstract task through Forget, without awaiting it.
 */
using System;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	public abstract class BaseAsyncCommand : IAsyncCommand, System.Windows.Input.ICommand
	{
		protected BaseAsyncCommand()
		{
		}

		event EventHandler System.Windows.Input.ICommand.CanExecuteChanged
		{
			add { }
			remove { }
		}

		bool System.Windows.Input.ICommand.CanExecute(object parameter) => true;

		void System.Windows.Input.ICommand.Execute(object parameter) => this._executeAsync(parameter).Forget();

		protected abstract Task _executeAsync(object parameter);
	}
}
