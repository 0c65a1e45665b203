/*
 * Handles app links of the form "…?key=value&…". `ParseUrl` turns the query into a map.
 * `GetUserIdentifier` reduces that map to one prefixed user key. `RouteLink` requires a token, a
 * page and at least one user parameter, then resolves a user name through UserService and
 * authenticates it. It then checks the token against hashes of the user's default company and
 * role, and finally navigates on the main thread. Problems end in a message box, a log entry, or
 * `Platform.Exit`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Crypto;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;


namespace ALVITIA.Retail
{
	public static class Router
	{
		/// <summary>
		/// Returns null after showing a message when there is no "?". Only the text between the
		/// first and second "?" is used. Pairs without "=" are skipped, and for "a=b=c" the value
		/// is just "b". Duplicate keys keep the last value, and nothing is URL-decoded. For
		/// example, "x?page=fms&amp;token=ab&amp;flag" gives {page: fms, token: ab}.
		/// </summary>
		private static IReadOnlyDictionary<string, string> ParseUrl(IWindowContext window_context, string url)
		{
			if(!url.Contains("?"))
			{
				Dialogs.OpenMessageBox(window_context, "Ungültiger Aufruf der App: \n\n" + url);
				Log.Important("Ungültiger Aufruf der App: " + url);
				return null;
			}

			url = url.Split('?')[1];

			var parameters = url.Split('&');

			var map = new Dictionary<string,string>();

			foreach(string p in parameters)
			{
				if(p.Contains("="))
				{
					var key_value_pair = p.Split('=');

					map[key_value_pair[0]] = key_value_pair[1];
				}
			}

			return map;
		}

		/// <summary>
		/// "user_id:{id}", "user_email:{email}", "user_name:{name}", or "user_guid:{guid}"
		/// </summary>
		public static string GetUserIdentifier(IWindowContext window_context, string url)
		{
			IReadOnlyDictionary<string, string> map; 

			try
			{
				// A null url makes ParseUrl throw; this catch turns that into a log entry, a
				// message and a null result.
				map = ParseUrl(window_context, url);
			}
			catch(Exception e)
			{
				Log.Important("{0}", "Fehler beim Verarbeiten des App-Links." + "\n\n" + "Link:" + "\n" + FormsApplication.LinkUrl + "\n\n" + "URL:" + "\n" + url + "\n\n" + "Exception:" + "\n" + e);
				Dialogs.OpenMessageBox(window_context, "Fehler beim Verarbeiten des App-Links.");
				return null;
			}
	
			if(null == map)
			{
				return null;
			}

			try
			{
				string user_id = map.Get("user_id", "")?.ToLowerInvariant();
				string user_name = map.Get("user_name", "")?.ToLowerInvariant();
				string user_email = map.Get("user_email", "")?.ToLowerInvariant();
				string user_guid = map.Get("user_guid", "")?.ToLowerInvariant();

				// All values are lower-cased, and precedence is email, then id, then name, then
				// guid. For example, "user_id=42&user_name=Bob" yields "user_id:42".
				if(!String.IsNullOrWhiteSpace(user_id) || !String.IsNullOrWhiteSpace(user_name) || !String.IsNullOrWhiteSpace(user_email) || !String.IsNullOrWhiteSpace(user_guid))
				{
					if(!String.IsNullOrWhiteSpace(user_email)) return "user_email:" + user_email;
					if(!String.IsNullOrWhiteSpace(user_id)) return "user_id:" + user_id;
					if(!String.IsNullOrWhiteSpace(user_name)) return "user_name:" + user_name;
					if(!String.IsNullOrWhiteSpace(user_guid)) return "user_guid:" + user_guid;
				}
			}
			catch(Exception e)
			{
				Log.Important("{0}",
					"Fehler beim Verarbeiten des App-Links." + "\n\n"
					+ "Link:" + "\n" + FormsApplication.LinkUrl + "\n\n"
					+ "Parameter:" + "\n" + map.ToJson() + "\n\n" 
					+ "URL:" + "\n" + url + "\n\n" 
					+ "Exception:" + "\n" + e);
				Dialogs.OpenMessageBox(window_context, "Fehler beim Verarbeiten des App-Links.");
			}
	
			// Reached when no identifier parameter is non-blank or when reading the map failed.
			return null;
		}

		public static async Task RouteLink(IWindowContext window_context, string url)
		{
			var wrapper = window_context.Wrapper;

			IReadOnlyDictionary<string, string> map;

			try
			{
				map = ParseUrl(window_context, url);
			}
			catch(Exception e)
			{
				Log.Important("{0}", "Fehler beim Verarbeiten des App-Links." + "\n\n" + "Link:" + "\n" + FormsApplication.LinkUrl + "\n\n" + "URL:" + "\n" + url + "\n\n" + "Exception:" + "\n" + e);
				Dialogs.OpenMessageBox(window_context, "Fehler beim Verarbeiten des App-Links.");
				return;
			}
	
			if(null == map)
			{
				return;
			}

			try
			{
				// token

				string token = map.Get("token", "")?.ToLowerInvariant();

				// A missing token ends routing silently, whereas a missing page or user below
				// exits the app.
				if(String.IsNullOrWhiteSpace(token))
				{
					return;
				}

				// page

				string page = map.Get("page", "")?.ToLowerInvariant();

				if(String.IsNullOrWhiteSpace(page))
				{
					Log.Important("{0}", "Es wurde keine oder keine gültige Zielseite übergeben. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
					Platform.Exit();
					return;
				}

				// user

				OptionKey user_id = map.Get("user_id", "")?.ToLowerInvariant();
				string user_name = map.Get("user_name", "")?.ToLowerInvariant();
				string user_email = map.Get("user_email", "")?.ToLowerInvariant();
				string user_guid = map.Get("user_guid", "")?.ToLowerInvariant();

				if(String.IsNullOrWhiteSpace(user_id) && String.IsNullOrWhiteSpace(user_name) && String.IsNullOrWhiteSpace(user_email) && String.IsNullOrWhiteSpace(user_guid))
				{
					Log.Important("{0}", "Es wurde weder eine Benutzer-ID, noch ein Benutzername, noch eine E-Mail-Adresse übergeben. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
					Platform.Exit();					
					return;
				}

				// The lookups run in the order id, email, guid, and each user found overwrites
				// user_name. So a found guid user wins over email, email over id, and any of them
				// over the raw user_name parameter.
				if(!String.IsNullOrWhiteSpace(user_id))
				{
					var user_id_as_long = (RowIdentifier)user_id;

					var user_by_user_id = wrapper.Get<UserService>().GetBy(u => u.id == user_id_as_long).FirstOrDefault() as UserModel;
	
					if(null != user_by_user_id)
					{
						user_name = user_by_user_id.user_name;
					}
				}
	
				if(!String.IsNullOrWhiteSpace(user_email))
				{
					var user_by_user_email = wrapper.Get<UserService>().GetBy(u=>u.user_email == user_email).FirstOrDefault() as UserModel;
	
					if(null != user_by_user_email)
					{
						user_name = user_by_user_email.user_name;
					}
				}
	
				if(!String.IsNullOrWhiteSpace(user_guid))
				{
					var user_by_user_guid = wrapper.Get<UserService>().GetBy(u=>u.guid == user_guid).FirstOrDefault() as UserModel;
	
					if(null != user_by_user_guid)
					{
						user_name = user_by_user_guid.user_name;
					}
				}

				// login

				var request = new AuthenticationRequest(user_name, ".....", true);

				var result = await Authentication.AuthenticateThreadedAsync(wrapper, request);

				var user = result?.User;

				// An unknown user that comes with both user_company and user_role gets empty
				// device and current users, and routing stops without exiting. Without those two
				// parameters the app exits.
				if(user == null)
				{
					var user_company = map.Get("user_company", "")?.ToUpperInvariant();
					var user_role = map.Get("user_role", "")?.ToLowerInvariant();

					if(!String.IsNullOrWhiteSpace(user_company) && !String.IsNullOrWhiteSpace(user_role))
					{
						Log.Important("{0}", "Der Token-Benutzer \"" + user_name + "\" existiert bisher nicht (=> UserVerifyLoginPage). " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
						wrapper.AuthenticationDetails.DeviceUser = ALVITIA.Standard.User.Empty(wrapper);
						wrapper.AuthenticationDetails.CurrentUser = ALVITIA.Standard.User.Empty(wrapper);
						Device.BeginInvokeOnMainThread( () => {});
						return;
					}
					else
					{
						Log.Important("{0}", "Der Benutzer \"" + user_name + "\" wurde nicht gefunden. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
						Platform.Exit();
						return;
					}
				}

				// token validate

				string expectedCompanyHashPart = wrapper.Get<ICryptographyService>().SHA256(user.user_company_default.ToUpperInvariant()).Substring(0, 8);
				string expectedRoleHashPart = wrapper.Get<ICryptographyService>().SHA256(user.user_role_default.ToLowerInvariant()).Substring(0, 8);
				string expectedToken = (expectedCompanyHashPart + expectedRoleHashPart).ToLowerInvariant();

				if(token.Split(',').None(t => t == expectedToken))
				{
					Log.Important("{0}", "Es wurde kein gültiges Token übergeben. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
					Platform.Exit();					
					return;
				}
	
				// navigate

				Device.BeginInvokeOnMainThread(async () => 
				{ 
					try
					{
					// The menu is replaced by an empty one before any target page opens.
					await window_context.SetMenuAsync(MenuDefinition.GetEmpty(window_context));

					if(page == "barcode-postool")
					{
						await window_context.GetNavigation().NavigateToAsync(new RemoteBarcodePostoolPage(window_context));
					}
					else if(page == "shop-search")
					{
						await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context));
					}
					else
					{
						// Shop parameters are not lower-cased. Each present parameter replaces the
						// earlier result (ext_id1, then paceline id, then shop_id), including with
						// null when its lookup finds nothing.
						ShopModel shop = null;

						var shop_ext_id1 = map.Get("shop_ext_id1", "");

						if(!String.IsNullOrWhiteSpace(shop_ext_id1))
						{
							shop = wrapper.Get<ShopService>().GetByDfdId(shop_ext_id1).FirstOrDefault() as ShopModel;
						}

						var shop_paceline_id = map.Get("shop_paceline_id", "");

						if(!String.IsNullOrWhiteSpace(shop_paceline_id))
						{
							shop = wrapper.Get<ShopService>().GetByCcId(shop_paceline_id).FirstOrDefault() as ShopModel;
						}

						OptionKey shop_id = map.Get("shop_id", "");

						if(!shop_id.IsEmpty)
						{
							shop = wrapper.Get<ShopService>().GetById(ServerIdentifier.None, (RowIdentifier)shop_id);
						}

						if(null != shop)
						{
							// Only "fms", "postool" and "product" use the shop; any other page
							// value logs and exits the app.
							switch(page)
							{
								case "fms":
									await window_context.GetNavigation().NavigateToAsync(new FmsTypeSurveySelectPage(window_context, shop));
									break;
								case "postool":
									await window_context.GetNavigation().NavigateToAsync(new PostoolListPage(window_context, shop));
									break;
								case "product":
									await window_context.GetNavigation().NavigateToAsync(new ProductListPage(window_context, shop));
									break;
								default:
									Log.Important("{0}", "Es wurde keine oder keine gültige Zielseite übergeben. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
									Platform.Exit();
									break;
							}
						}
						else
						{
							// A missing or unknown shop does not exit; it shows a message and
							// falls back to the home page.
							Log.Important("{0}", "Es wurde keine Shop-ID übergeben, oder der Shop wurde nicht gefunden. " + "\n\n" + "Parameter:" + "\n" + map.ToJson());
							Dialogs.OpenMessageBox(window_context, "Es wurde keine Shop-ID übergeben, oder der Shop wurde nicht gefunden.");
							await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context));
						}
					}
					}
					catch(Exception e)
					{
						Log.Important("{0}", "Fehler beim Verarbeiten des App-Links." + "\n\n" + "Link:" + "\n" + FormsApplication.LinkUrl + "\n\n" + "Parameter:" + "\n" + map.ToJson() + "\n\n" + "URL:" + "\n" + url + "\n\n" + "Exception:" + "\n" + e);
						Dialogs.OpenMessageBox(window_context, "Fehler beim Verarbeiten des App-Links.");
					}
				} );
			}
			catch(Exception e)
			{
				Log.Important("{0}",
					"Fehler beim Verarbeiten des App-Links." + "\n\n"
					+ "Link:" + "\n" + FormsApplication.LinkUrl + "\n\n"
					+ "Parameter:" + "\n" + map.ToJson() + "\n\n" 
					+ "URL:" + "\n" + url + "\n\n" 
					+ "Exception:" + "\n" + e);
				Dialogs.OpenMessageBox(window_context, "Fehler beim Verarbeiten des App-Links.");
			}
		}
	}
}
