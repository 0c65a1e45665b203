using System;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The user picked on a UserSelectPage.
	/// </summary>
	public sealed class UserSelectedEventArgs : EventArgs
	{
		public UserModel NewUser { get; }

		public UserSelectedEventArgs(UserModel new_user)
		{
			NewUser = new_user;
		}
	}
}
