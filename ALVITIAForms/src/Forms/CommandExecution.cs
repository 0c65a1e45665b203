using System.Threading.Tasks;
using System.Windows.Input;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Runs a control's command: async commands are awaited, plain commands are executed when
	/// they can execute.
	/// </summary>
	public static class CommandExecution
	{
		public static async Task ExecuteCommandAsync(this ICommand command, object parameter)
		{
			switch (command)
			{
				case null:
					return;
				case IAsyncCommandInternalGeneric generic:
					await generic.InternalExecuteAsync(parameter);
					return;
				case IAsyncCommandInternalNonGeneric non_generic:
					await non_generic.InternalExecuteAsync();
					return;
				default:
					if (command.CanExecute(parameter))
					{
						command.Execute(parameter);
					}
					return;
			}
		}
	}
}
