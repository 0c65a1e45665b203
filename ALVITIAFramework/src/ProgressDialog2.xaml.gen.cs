using ALVITIA.Forms;
using ALVITIA.Xaml;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The XAML step's part of ProgressDialog2: the x:Name fields and the XAML constructor; the elements
	/// are built from ProgressDialog2.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class ProgressDialog2 : DialogControl
	{
		private Grid grid;
		private TextControl text_title;
		private ProgressBar progressbar;

		private ProgressDialog2(XamlParamaters xaml_parameters, string title)
			: base(xaml_parameters.GetWindowContext(), title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}
