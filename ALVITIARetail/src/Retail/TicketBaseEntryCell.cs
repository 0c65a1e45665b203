/*
 * Base for a ticket list cell that shows up to ten caption/value rows below its own content and
 * formats timestamps by device idiom. A subclass calls _initializeAdditionalFields once, after its
 * Grid content exists, and then _updateAdditionalFields on each bind. Until the first call the row
 * array is empty, so updates change nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Base;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Framework;
using ALVITIA.Barcode;

namespace ALVITIA.Retail
{
	public abstract class TicketBaseEntryCell<Item> : CellTypedItemLayout<TicketIssueModel> where Item : ALVITIA.Forms.Item
	{
		protected TicketIssueModel _issue;
		/// <summary>
		/// Ten caption/value control pairs, filled by _initializeAdditionalFields and empty until
		/// then.
		/// </summary>
		ImmutableArray<(TextControl top, TextControl bottom)> _additional_rows = ImmutableArray<(TextControl top, TextControl bottom)>.Empty;

		protected TicketBaseEntryCell(IWindowContext window_context) : base(window_context)
		{
			this.SetHasFrame(true);
		}

		/// <summary>
		/// Content must already be a Grid, or the casts below fail. column_start is the caption
		/// column; each value takes the next column and spans two.
		/// </summary>
		protected void _initializeAdditionalFields(Int32 column_start)
		{
			var _additionalRows = new List<(TextControl top, TextControl bottom)>();
			for (Int32 i = 0; i < 10; i++)
			{
				// Pair 0 lands in row 4 and pair 9 in row 13.
				var row_index = 4 + i;
				var top = new TextControl(_window_context) { LineBreakMode = LineBreakMode.WordWrap, Text = "" };
				Grid.SetRow(top, row_index);
				Grid.SetColumn(top, column_start);
				var bottom = new TextControl(_window_context) { LineBreakMode = LineBreakMode.WordWrap, Text = "" };
				Grid.SetRow(bottom, row_index);
				Grid.SetColumn(bottom, column_start + 1);
				Grid.SetColumnSpan(bottom, 2);
				bottom.Behaviors.Add(new OnlyVisibleIfNotEmptyBehavior(_window_context));
				top.Behaviors.Add(new OnlyVisibleIfNotEmptyBehavior(_window_context));
				top.SetMaster(bottom, MasterSlaveRelationshipType.GridRowCollapse);
				((Grid)this.Content).Children.Add(top);
				((Grid)this.Content).Children.Add(bottom);
				_additionalRows.Add((top: top, bottom: bottom));
			}
			_additional_rows = _additionalRows.ToImmutableArray();
		}

		protected void _updateAdditionalFields(Item item, TicketIssueModel issue, TicketStatusModel status)
		{
			var form = status?.GetTicketForm();
			if (form != null)
			{
				form.GetFormDatasInListCell();
				// The preload sets no pairs when the status has no list type.
				var pairs = item.GetParam<IReadOnlyList<(String caption, String value)>>() ?? Array.Empty<(String caption, String value)>();
				for (var i = 0; i < _additional_rows.Length; i++)
				{
					var (top, bottom) = _additional_rows[i];
					// Pairs beyond the ten rows are dropped. Rows beyond the pairs are blanked so
					// that values from an earlier bind do not remain.
					if (i < pairs.Count)
					{
						var (caption, value) = pairs[i];
						// A caption is shown only next to a non-blank value. For example,
						// ("Color", " ") leaves the caption empty and sets the value text to the
						// single space.
						top.Text = String.IsNullOrWhiteSpace(value) ? String.Empty : caption;
						bottom.Text = value;
					}
					else
					{
						top.Text = String.Empty;
						bottom.Text = String.Empty;
					}

				}
			}
			else
			{
				// Without a ticket form, every row is cleared.
				for (var i = 0; i < _additional_rows.Length; i++)
				{
					var (top, bottom) = _additional_rows[i];
					top.Text = String.Empty;
					bottom.Text = String.Empty;
				}
			}
		}

		protected String _formatTime(UnixTimestamp timestamp)
		{
			// On phones only the text before the first space is kept, so a formatted value with a
			// date part and a time part keeps just the first part.
			if (Device.Idiom == TargetIdiom.Phone)
			{
				return timestamp.FormatLocal("", "", null).Split(' ')[0];
			}
			else
			{
				return timestamp.FormatLocal("", "", null);
			}
		}
	}
}
