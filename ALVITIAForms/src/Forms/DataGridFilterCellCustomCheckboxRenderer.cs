/*
 * Draws nothing for a checkbox filter cell, but answers left and right clicks inside its last
 * drawn bounds with a two-item menu. The first item sets this column to "1" and the second to "0"
 * through SetForFilteredRows, and the rows are refreshed afterwards. Either item can be put behind
 * a confirmation dialog whose text comes from the filter definition.
 */
using System;
using System.Linq;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterCellCustomCheckboxRenderer : DataGridCaptionCellRenderer<DataGridFilterCell>
	{
		private readonly DataGridFilterDefinition _filter_definition;

		public DataGridFilterCellCustomCheckboxRenderer(SkiaPlatform platform, DataGridFilterCell element, DataGridFilterDefinition filter_definition) : base(platform, element)
		{
			_filter_definition = filter_definition;
		}


		protected override Color _getTextColor()
		{
			return HardcodedStyles.ColorDataGridFilterForeground;
		}
		protected override Color _getBorderColor()
		{
			return HardcodedStyles.ColorDataGridFilterBorder;
		}
		protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
		{
		}
		protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
		{
			return _bounds_previous_draw.Contains(p);
		}
		/// <summary>
		/// Only left and right clicks are hit-testable here; hover, drag and focus purposes return
		/// false.
		/// </summary>
		protected override bool _canHitTest(HitTestPurposeKind purpose)
		{
			if (purpose == HitTestPurposeKind.BUTTON_LEFT_CLICK || purpose == HitTestPurposeKind.BUTTON_RIGHT_CLICK)
			{
				return true;
			}
			return false;
		}
		protected override void _handleHover(DrawPoint p, bool value)
		{
			base._handleHover(p, value);
		}
		/// <summary>
		/// The menu opens on button down; the matching up and cancel handlers only report the event
		/// as handled.
		/// </summary>
		protected override bool _handleMouseRightDown(DrawPoint p)
		{
			return _makeContextMenu(p);
		}
		protected override bool _handleMouseRightUp(DrawPoint p)
		{
			return true;
		}
		protected override bool _handleMouseRightCancel(DrawPoint p)
		{
			return true;
		}
		protected override bool _handleMouseLeftDown(DrawPoint p)
		{
			return _makeContextMenu(p);
		}
		protected override bool _handleMouseLeftUp(DrawPoint p)
		{
			return true;
		}
		protected override bool _handleMouseLeftCancel(DrawPoint p)
		{
			return true;
		}

		private bool _makeContextMenu(DrawPoint p)
		{
			// When the container creates no menu, the click still counts as handled.
			if (!DesktopContextMenuContainer.CreateContextMenu(Element.GridControl, p, out var menu))
			{
				return true;
			}

			var window_context = Element.GridControl.GetWindowContext();

			// Item labels fall back to built-in texts only when the definition leaves them null;
			// an empty string is used as it is.
			var text1 = _filter_definition.TextItemSetAllTrue ?? "Alles auswählen";
			var item1 = new DesktopMenuItem()
			{
				View = new DesktopMenuItemControl(window_context, text1)
				{
					LeftControl = new CheckBoxControl(window_context) { Checked = true },
					ClickedCommand = new Command(() =>
					{
						_handleOverlayClickTrue();
					})
				}
			};
			menu.Add(item1);

			var text2 = _filter_definition.TextItemSetAllFalse ?? "Nichts auswählen";
			var item2 = new DesktopMenuItem()
			{
				View = new DesktopMenuItemControl(window_context, text2)
				{
					LeftControl = new CheckBoxControl(window_context) { Checked = false },
					ClickedCommand = new Command(() =>
					{
						_handleOverlayClickFalse();
					})
				}
			};
			menu.Add(item2);

			menu.Build();
			menu.Open();
			return true;
		}

		private void _handleOverlayClickTrue()
		{
			var question = _filter_definition.TextConfirmSetAllTrue;
			// A null or empty question skips the dialog and applies the values at once; otherwise
			// they are applied only when the dialog result is true.
			if (!string.IsNullOrEmpty(question))
			{
				var dialogparameters = new ConfirmDialogParameters(WindowContext.Find(Element.GridControl, true))
				{
					Message = question,
					ButtonConfirm = "#yes",
					ButtonCancel = "#no",
					HandleResult = (res) =>
					{
						if (res)
						{
							handle_true();
						}
					}
				};
				Dialogs.OpenConfirmDialog(dialogparameters);
			}
			else
			{
				handle_true();
			}
		}

		private void _handleOverlayClickFalse()
		{
			var question = _filter_definition.TextConfirmSetAllFalse;
			if (!string.IsNullOrEmpty(question))
			{
				var dialogparameters = new ConfirmDialogParameters(WindowContext.Find(Element.GridControl, true))
				{
					Message = question,
					ButtonConfirm = "#yes",
					ButtonCancel = "#no",
					HandleResult = (res) =>
					{
						if (res)
						{
							handle_false();
						}
					}
				};
				Dialogs.OpenConfirmDialog(dialogparameters);
			}
			else
			{
				handle_false();
			}
		}

		private void handle_true()
		{
			// Passes this column's index and "1" to SetForFilteredRows and then refreshes the
			// rows; handle_false mirrors this with "0".
			Element.GridControl.Rows.SetForFilteredRows(Element.Column.ColumnIndex, "1");
			Element.GridControl.Rows.Refresh();
		}
		private void handle_true_result(bool res)
		{
			if (res)
			{
				handle_true();
			}
		}

		private void handle_false()
		{
			Element.GridControl.Rows.SetForFilteredRows(Element.Column.ColumnIndex, "0");
			Element.GridControl.Rows.Refresh();
		}
		private void handle_false_result(bool res)
		{
			if (res)
			{
				handle_false();
			}
		}
	}
}
