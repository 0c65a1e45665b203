/*
 * Shows a dialog that lists the materials of one postool port and saves the user's choices. The
 * constructor places a PostoolPortMaterialControl inside a scroll view above a save button. The
 * control's rows are built only after the dialog appears, through the Appeared registration.
 * Pressing save applies the control's pending changes, closes the dialog and then notifies the
 * caller through handle_saved.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using System.Collections.Immutable;

namespace ALVITIA.Retail
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public sealed class PostoolPortMaterialDialog : DialogControl, IPermissionsDisable
	{
		private readonly ShopModel                                     _shop;
		private readonly PostoolModel                                  _postool;
		private readonly string                                        _port;
		private readonly ImmutableArray<MaterialModel>                 _port_actual_materials;
		private readonly ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> _port_expected_materials;
		private readonly Action                                        _handle_saved;
		private readonly PostoolPortMaterialControl                    _material_control;
		private readonly PostoolPortMaterialDialogLayout               _layout;
		private readonly TextButton                                    _button_save;
		private readonly ScrollView                                    _scrollview;

		public PostoolPortMaterialDialog(
			IWindowContext               window_context,
			ShopModel                    shop,
			PostoolModel                 postool,
			string                       port,
			ImmutableArray<MaterialModel>                 port_actual_materials,
			ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials,
			Action                       handle_saved) : base(window_context, "#materials")
		{
			// Any failure while building the dialog is logged and shown in a message box instead
			// of leaving the constructor; readonly fields after the failing step stay unassigned.
			try
			{
				DialogPlacement        = DialogPlacement.Fixed_Width_Percentage_Top |
				                         DialogPlacement.Fixed_Height_Percentage_Center;
				DialogMargin           = new Thickness(50.0, 5.0);

				_shop                  = shop;
				_postool               = postool;
				_port                  = port;
				_port_actual_materials = port_actual_materials;
				_port_expected_materials = port_expected_materials;
				_handle_saved          = handle_saved;

				_scrollview          = new ScrollView();
				_layout              = new PostoolPortMaterialDialogLayout(window_context)
				{
					Margin = 10.0,
				};

				_button_save         = new TextButton(window_context)
				{
					Text          = "#save",
					ClickedCommand = new Command(() => { _save(); })
				};

				_material_control    = new PostoolPortMaterialControl(window_context, shop, postool, port,
				port_actual_materials, port_expected_materials);
				_scrollview.Content = _material_control;

				_layout.Children.Add(_scrollview);
				_layout.Children.Add(_button_save);
				Content = _layout;
				// Update runs when the dialog appears, so the rows are built then rather than in
				// the constructor.
				Appeared.Add(100, () => { _material_control.Update();});
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}

		public override bool HasDialogToolbar()
		{
			return true;
		}
	
		private void _save()
		{
			// SaveChanges reports failures one entry at a time, and they do not stop the dialog
			// from closing or handle_saved from running.
			_material_control.SaveChanges();

			CloseDialog();
			_handle_saved?.Invoke();
		}
	}
}
