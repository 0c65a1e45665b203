/*
 * Item layout that shows a UserModel as a grid cell: the formatted name in bold, then labelled
 * fields for login name, server, first and last name, company and role. Each cell part is
 * registered once with a delegate that fills it from the row.
 */
using ALVITIA.Applications;
using ALVITIA.Diagnostics;
using ALVITIA.Expressions.Symbols;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.SQLite;
using System.Collections.Immutable;
using System.Net.Http;
using System.Security.Cryptography;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ALVITIA.Framework
{
	public sealed class UserItemLayout : ItemLayout<UserModel>
	{
		public UserItemLayout(IWindowContext window_context) : base (window_context, is_content: true)
		{ }

		protected override void InitializeCell()
		{
			// Four equal star columns, so the labelled fields placed at columns 0 and 2 split the
			// width in two.
			_builder.SetColumnWidth(0, GridLength.Star);
			_builder.SetColumnWidth(1, GridLength.Star);
			_builder.SetColumnWidth(2, GridLength.Star);
			_builder.SetColumnWidth(3, GridLength.Star);

			// The first delegate sets the text for each row, and the second styles the control
			// once, making the name bold.
			_builder.AddText(0, 0, 1, 2,
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.FormattedNameOnlyRoot; },
				delegate (ItemText o) { o.FontAttributes=Xamarin.Forms.FontAttributes.Bold; });

			// Every labelled field passes hide_if_empty as true.
			_builder.AddTextWithHeader(1, 0, "#user_name: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.user_name; },
				 hide_if_empty: true);
			_builder.AddTextWithHeader(1, 2, "#server: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.GetServer().DisplayName; },
				 hide_if_empty: true);


			_builder.AddTextWithHeader(2, 0, "#user_first: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.user_first; },
				 hide_if_empty: true);

			_builder.AddTextWithHeader(2, 2, "#user_last: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.user_last; },
				 hide_if_empty: true);

			_builder.AddTextWithHeader(3, 0, "#user_company: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.user_company; },
				 hide_if_empty: true);

			_builder.AddTextWithHeader(3, 2, "#user_role: ",
				delegate (Item it, ItemText o, UserModel row) { o.Text = row.user_role; },
				 hide_if_empty: true);
		}

		/// <summary>
		/// Left empty because every value is already filled by the delegates registered in
		/// InitializeCell.
		/// </summary>
		protected override void SetupCell(UserModel row)
		{

		}
	}
}
