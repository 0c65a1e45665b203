using Xamarin.Forms;

namespace ALVITIA.Web
{
	/// <summary>
	/// Makes the web renderer of an element.
	/// </summary>
	public interface IWebRendererFactory
	{
		WebBaseRenderer CreateRenderer(Wrapper wrapper, VisualElement element);
	}

	/// <summary>
	/// Registered as a service per element type; WebRegistrar looks it up by the element's type.
	/// </summary>
	public interface IWebRendererFactory<TElement> : IWebRendererFactory, IService
	{
	}
}
