using ALVITIA.Forms;
using ALVITIA.Xaml;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The XAML step's part of ConfirmDialog: the x:Name fields and the XAML constructor; the elements
	/// are built from ConfirmDialog.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class ConfirmDialog : DialogControl
	{
		private CommonDialogLayout grid;
		private TextControl text_title;
		private TextControl text_message;

		private ConfirmDialog(XamlParamaters xaml_parameters, string title)
			: base(xaml_parameters.GetWindowContext(), title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}
