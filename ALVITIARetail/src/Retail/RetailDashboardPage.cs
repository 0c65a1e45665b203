/*
 * Opens a shop's retail manager dashboard in a web view, using a URL on the chosen server. The
 * query carries the shop id, the stored user login, the encrypted password and a login submit
 * field.
 */
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Crypto;
using System.Text;
using ALVITIA.Standard.Extensions;

namespace ALVITIA.Retail
{
	public sealed class RetailDashboardPage : WebViewPage
	{
		public RetailDashboardPage(IWindowContext window_context, string title, RowIdentifier shop_id, ServerIdentifier server_id) : base(window_context, title)
		{
			var server_target = Server.From(window_context.Wrapper, server_id);
			// Of the four outputs, only the login and the password are used.
			ZendHelper.GetUserLoginData(window_context.Wrapper, server_id, out string dontCare, out string dontCare2, out string userLogin, out string userPassword);

			var query = new StringBuilder();
			query.AppendUrlEncoded("shop_id", shop_id.ToString());
			query.AppendUrlEncoded("user_name", userLogin);
			query.AppendUrlEncoded("user_crypt", userPassword.Encrypt());
			query.AppendUrlEncoded("submit_login", "Login");
			var url = server_target.GetServerBaseUrl() + $"/valteria-seg/retail-manager-dashboard?{query}";

			// Only the base path is logged, without the query string.
			Log.Debug(server_target.GetServerBaseUrl() + "/valteria-seg/retail-manager-dashboard");
			this.Url = url;
		}
	}
}
