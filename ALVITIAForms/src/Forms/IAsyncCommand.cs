namespace ALVITIA.Forms
{
	/// <summary>
	/// A command whose work is a task; controls await it (see AsyncCommand) instead of firing it.
	/// </summary>
	public interface IAsyncCommand : System.Windows.Input.ICommand
	{
	}
}
