using ALVITIA.Forms;

namespace ALVITIA.Xaml
{
	/// <summary>
	/// What a view's XAML constructor needs besides its own arguments: the window context that
	/// every element of the view is created with (see <see cref="XamlViewBuilder"/>).
	/// </summary>
	public class XamlParamaters : IWindowContextReference
	{
		private readonly IWindowContext _window_context;

		public XamlParamaters(IWindowContext window_context)
		{
			_window_context = window_context;
		}

		public IWindowContext GetWindowContext()
		{
			return _window_context;
		}
	}
}
