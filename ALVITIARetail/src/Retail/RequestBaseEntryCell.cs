using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseQueries;

using System.Collections.Immutable;
using System;
using System.Linq;
using System.Collections.Generic;


namespace ALVITIA.Retail
{
	public abstract class RequestBaseEntryCell : CellTypedItemLayout<RequestIssueModel>
	{
		protected RequestIssueModel _issue = null;
		private ImmutableArray<(TextControl key, TextControl value)> _additional_rows = ImmutableArray<(TextControl key, TextControl value)>.Empty;
		
		protected RequestBaseEntryCell(IWindowContext window_context) : base(window_context)
		{
			this.SetHasFrame(true);
		}
		
		/// <summary>
		/// Makes ten fixed label/value pairs in grid rows 4 to 13, starting at column_start. The
		/// layout must give those rows, and three columns from column_start, to these controls.
		/// </summary>
		protected void _initializeAdditionalFields( int column_start )
		{
			var result = new List<(TextControl key,TextControl value)>();
			
			for( int i = 0 ; i < 10 ; i++ ) {
				
				int row = 4 + i;
				
				var additional_info_key = new TextControl(_window_context){
					LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap,
					Text = "",
				};
				
				Xamarin.Forms.Grid.SetRow( additional_info_key, row );
				Xamarin.Forms.Grid.SetColumn( additional_info_key, column_start + 0 );
				
				var additional_info_value = new TextControl(_window_context){
					LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap,
					Text = "",
				};
				
				Xamarin.Forms.Grid.SetRow( additional_info_value, row );
				Xamarin.Forms.Grid.SetColumn( additional_info_value, column_start + 1  );
				// The value spans two columns, column_start + 1 and column_start + 2.
				Xamarin.Forms.Grid.SetColumnSpan( additional_info_value, 2 );
				
				// The value hides itself when empty, and so does the label, which is only written
				// with a value, so a pair with no value takes no space.
				additional_info_value.Behaviors.Add( new OnlyVisibleIfNotEmptyBehavior(_window_context) );
				additional_info_key.Behaviors.Add( new OnlyVisibleIfNotEmptyBehavior(_window_context) );
				
				BindingProperties.SetMaster( additional_info_key, additional_info_value, MasterSlaveRelationshipType.VisibilityMatches );
				
				((Xamarin.Forms.Grid)this.Content).Children.Add( additional_info_key );
				((Xamarin.Forms.Grid)this.Content).Children.Add( additional_info_value );
				
				result.Add( (additional_info_key,additional_info_value) );
			}
			
			_additional_rows = result.ToImmutableArray();
		}
		
		/// <summary>
		/// Cells are reused, so every row is written each time. Rows with no field, or every row
		/// when the status has no request form, are cleared so that old texts do not stay.
		/// </summary>
		protected void _updateAdditionalFields( Item item, RequestIssueModel issue, RequestStatusModel status )
		{
			var request_form = status?.GetRequestForm();
			if( request_form != null ) {
				var data = request_form.GetFormDatasInListCell();
				
				// Fields come from the item param, not from data. The preload sets them only when
				// the status also has a type issue, so without one no field is shown; past ten
				// fields they are not shown.
				var field_name_values = item.GetParam<IReadOnlyList<(string name, string value)>>() ?? Array.Empty<(string name, string value)>();
				
				for( int i = 0 ; i < _additional_rows.Length ;i++ ) {
					var tuple = _additional_rows[i];
					var tb_name = tuple.key;
					var tb_value = tuple.value;
					
					if( i < field_name_values.Count ) {
						var row = field_name_values[i];
						string field_name = row.Item1;
						string field_value = row.Item2;
						tb_name.Text = string.IsNullOrWhiteSpace( field_value ) ? string.Empty : field_name;
						tb_value.Text = field_value;
					} else {
						tb_name.Text = string.Empty;
						tb_value.Text = string.Empty;
					}
				}
				
				return;
			}
			
			for( int i = 0 ; i < _additional_rows.Length ;i++ ) {
				var tuple = _additional_rows[i];
				var tb_name = tuple.key;
				var tb_value = tuple.value;
				tb_name.Text = string.Empty;
				tb_value.Text = string.Empty;
			}
		}
		
		
		
		protected string _formatTime( UnixTimestamp timestamp )
		{
			// on phones the time is quite long for this cell, thus only write the date
			if( Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone ) {
				return timestamp.FormatLocal().Split(' ')[0];
			} else {
				return timestamp.FormatLocal();
			}
		}
	}
}
