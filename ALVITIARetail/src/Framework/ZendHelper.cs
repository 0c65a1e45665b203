/*
 * Builds the URLs and HTTP requests the app uses to call the server, appending a long set of
 * device, build, runtime and login parameters to each one. BuildUrl and BuildRequestUrl assemble a
 * base server address plus module/controller/action path, and GetDefaultParams gathers every
 * default parameter from platform details, wrapper settings and services. BuildRequest combines
 * the two and moves the password out of the query string into the form body. GetUserLoginData
 * picks which account's id, guid, name and password to send, and GetDefaultParams is its only
 * caller here.
 */
using System;
using System.Linq;
using System.IO.Compression;
using ALVITIA.Standard;
using ALVITIA.DeviceInformation;
using ALVITIA.Network.Http;
using System.Text;
using ALVITIA.AppFramework;
using System.Net.Http;
using System.IO;

namespace ALVITIA.Framework
{
	public static class ZendHelper
	{
		/// <summary>
		/// Returns the full URL with the default parameters already in the query string. A null
		/// server gives server id 0 and an empty base address, so the result then starts with
		/// "///".
		/// </summary>
		public static string BuildUrl(Wrapper wrapper, Server server, string zendModule, string zendController, string zendAction, string additionalParams = "", bool allowUnencryptedHttp = false)
		{
			ServerIdentifier serverId = (server != null ? server.ServerId : 0);
			string serverUrl = (server != null ? server.GetServerBaseUrl(zendModule + "/" + zendController + "/" + zendAction) : "");

			// The downgrade needs both the "https.disable" setting and the caller's consent.
			// String.Replace changes every "https" in the address, not only the scheme.
			if((bool)wrapper.Settings()[(SettingsKey)"https.disable"] && allowUnencryptedHttp)
			{
				serverUrl = serverUrl.Replace("https", "http");
			}

			// The default parameters are built from the final URL, so a downgraded address changes
			// whether the password is included.
			string url = serverUrl + "/" + zendModule + "/" + zendController + "/" + zendAction + "?" + GetDefaultParams(wrapper, serverId, serverUrl);

			// additionalParams uses slash-separated pairs: "a/1/b/2" appends "&a=1&b=2". The
			// characters are copied as they are, with no URL encoding, and a trailing slash leaves
			// a trailing "=" or "&".
			if(!string.IsNullOrWhiteSpace(additionalParams))
			{
				url += "&";
				bool isAnyParam = true;
				foreach (char c in additionalParams)
				{
					if(c == '/')
					{
						// The slashes alternate between ending a name (becomes "=") and ending a
						// value (becomes "&").
						if(isAnyParam)
						{
							url += "=";
							isAnyParam = false;
						}
						else
						{
							url += "&";
							isAnyParam = true;
						}
					}
					else
						url += c.ToString();
				}
			}
			return url;
		}

		/// <summary>
		/// Splits on underscore, hyphen and semicolon, drops empty pieces, upper-cases only the
		/// first letter of each piece and rejoins with underscores: "device_id-x" gives
		/// "Device_Id_X", and "a__b" gives "A_B".
		/// </summary>
		static string camelize(string str)
		{
			string res = "";
			foreach (string s in str.Split(new char[] { '_', '-', ';' }))
			{
				if (s.Length > 0)
				{
					if (res.Length > 0)
						res += "_";
					res += s.Substring(0, 1).ToUpperInvariant() + s.Substring(1);
				}
			}
			return res;
		}

		public static void AddSyvonexHeader(this HttpClient httpClient, string key, string value)
		{
			// For example, the key "app_version" becomes the header name "X-ALVITIA-App-Version".
			string realKey = "X-ALVITIA-" + camelize(key).Replace("_", "-");
			// The header goes on DefaultRequestHeaders, so it is sent with every later request
			// from this client. The boolean result is ignored, so a rejected header is dropped
			// without notice.
			httpClient.DefaultRequestHeaders.TryAddWithoutValidation(realKey, value);
		}

		public static string BuildRawHttpParams(Wrapper wrapper)
		{
			// With no server and empty path parts, BuildUrl returns "///?" followed by the
			// defaults. TrimStart strips the leading slashes before the text is split on '/'.
			string[] zu = BuildUrl(wrapper, null, "", "", "").TrimStart('/').Split('/');
			string call = "";
			bool key = true;
			// Components alternate between key and value, with "=" after keys and "&" after
			// values.
			foreach (string component in zu)
			{
				if (key)
					call += component + "=";
				else
					call += component + "&";
				key = !key;
			}
			return call;
		}

		/// <summary>
		/// Turns a null result into an empty string. Only InvalidOperationException is caught; any
		/// other exception from func reaches the caller.
		/// </summary>
		public static string CatchString(Func<string> func)
		{
			try
			{
				return func() ?? string.Empty;
			}
			catch (System.InvalidOperationException)
			{
				return string.Empty;
			}
		}

		public static string GetDefaultParams(Wrapper wrapper, ServerIdentifier server_id, string url)
		{
			// Decides below whether the password may go out; the comparison ignores case.
			bool is_https = url.StartsWith("https", StringComparison.OrdinalIgnoreCase);

			IDeviceService device_service = wrapper.Get<IDeviceService>();

			var machine_name = Platform.HardwareDetails.MachineName;
			var manufacturer = Platform.HardwareDetails.Manufacturer;
			var model_code = Platform.HardwareDetails.ModelCode;
			var model_name = Platform.HardwareDetails.ModelName;
			var abi_full = Platform.HardwareDetails.AbiFull;
			var abi_short = Platform.HardwareDetails.AbiShort;
			var device_name = Platform.HardwareDetails.Manufacturer + " " + Platform.HardwareDetails.ModelCode;

			// The heap limit is sent in megabytes, as the property name gives it.
			string heap_size_limit = device_service.NativeHeapHardLimitInMB.ToString() ?? "";
			string screen_dimensions = CatchString(() =>
			{
			  return device_service.ScreenWidth.ToString() + "x" + device_service.ScreenHeight.ToString();
			});
			string screen_density = AppStyle.DisplayScale(wrapper).ToString();
			string platform = CatchString(() =>
						{
							return Platform.OperatingSystem.ToString().ToLowerInvariant();
						});
			string language = wrapper.GetLanguage();
			string database_version = BuildConfig.Instance.DatabaseVersion.ToString();
			string all_user_ids = (string)wrapper.Settings().Get(FrameworkSettings.AllUsersEverLoggedIn);

			var app_name = Platform.ApplicationDetails.AppNameShort;
			var app_version = Platform.MSBuild.AppVersionName;
			// Uses the branch name when it is non-empty, otherwise the raw value, and an empty
			// string if that is null.
			var git_branch = Platform.MSBuild.GitBranch?.NullIfEmpty() ?? Platform.MSBuild.GitBranch ?? string.Empty;
			// A missing or empty build timestamp is sent as "0".
			var build_timestamp = Platform.MSBuild.BuildUnixTimestamp?.NullIfEmpty() ?? "0";

			// Milliseconds since the Unix epoch in UTC, sent as current_timestamp.
			var current_time = DateTime.UtcNow.ToUnixTimeMilliseconds().ToString();
			// The cluster id and name are fixed values, not read from the server.
			var cluster_id = "255";
			var cluster_name = "dynamic";
			var pid = Platform.ProcessDetails.ProcessId.ToString();
			var mode = Platform.IsForeground ? "FOREGROUND" : "BACKGROUND";
			
			var graphics_version = wrapper.HardwareGraphicsDetails.HardwareGraphicsVersion;
			var graphics_vendor = wrapper.HardwareGraphicsDetails.HardwareGraphicsVendor;
			var graphics_renderer = wrapper.HardwareGraphicsDetails.HardwareGraphicsRenderer;
			var graphics_texture_size = wrapper.HardwareGraphicsDetails.HardwareGraphicsTextureSize.ToString();

			var operatingsystem_type = Platform.OperatingSystemDetails.Type.ToString();
			var operatingsystem_name = Platform.OperatingSystemDetails.Name;
			var operatingsystem_version = Platform.OperatingSystemDetails.Version;
			var operatingsystem_is_subsystem = Platform.OperatingSystemDetails.IsSubsystem ? "1" : "0";

			var runtimeframework_type = Platform.RuntimeFrameworkDetails.Type.ToString();
			var runtimeframework_name = Platform.RuntimeFrameworkDetails.Name;
			var runtimeframework_version = Platform.RuntimeFrameworkDetails.Version;
			var runtimeframework_is_aot = Platform.RuntimeFrameworkDetails.IsAOT ? "1" : "0";
			
			var userinterface_type = Platform.UserInterfaceDetails.Type.ToString();

			var project_name = Platform.MSBuild.ProjectName;
			var compiler_operating_system = Platform.MSBuild.CompilerOS;
			var compiler_host_name = Platform.MSBuild.CompilerHostName;
			var xamarin_android_version = Platform.MSBuild.XamarinAndroidVersion;
			var android_sdk_tools_version = Platform.MSBuild.AndroidSdkToolsVersion;
			var android_sdk_platform_tools_version = Platform.MSBuild.AndroidSdkPlatformToolsVersion;
			var android_sdk_build_tools_version = Platform.MSBuild.AndroidSdkBuildToolsVersion;
			var android_ndk_version = Platform.MSBuild.AndroidNdkVersion;
			var target_framework_version = Platform.MSBuild.TargetFrameworkVersion;
			var aot_assemblies = Platform.MSBuild.AotAssemblies;
			var android_supported_abis = Platform.MSBuild.AndroidSupportedAbis;
			var enable_llvm = Platform.MSBuild.EnableLLVM;

			string user_id;
			string user_guid;
			string user_name;
			string password;

			// Fills the four login fields according to the precedence in GetUserLoginData.
			GetUserLoginData(wrapper, server_id, out user_id, out user_guid, out user_name, out password);

			var sb = new StringBuilder();
			// The identifier is cast to uint so that it is formatted as a plain number.
			sb.AppendUrlEncoded("server_id", string.Format("{0}", (uint)server_id));
			sb.AppendUrlEncoded("machine_name", machine_name);
			sb.AppendUrlEncoded("manufacturer", manufacturer);
			sb.AppendUrlEncoded("model_code", model_code);
			sb.AppendUrlEncoded("model_name", model_name);
			sb.AppendUrlEncoded("abi_short", abi_short);
			sb.AppendUrlEncoded("abi_full", abi_full);

			// device_id repeats the machine name; there is no separate device identifier.
			sb.AppendUrlEncoded("device_id", machine_name);
			sb.AppendUrlEncoded("device_name", device_name);
			sb.AppendUrlEncoded("user_guid", user_guid);
			sb.AppendUrlEncoded("user_id", user_id);
			sb.AppendUrlEncoded("user_name", user_name);
			// The password is left out of plain-http URLs unless the build configuration allows it
			// or the platform is in test mode.
			if (is_https || BuildConfig.Instance.AllowUnencryptedHttpPassword(wrapper) || Platform.TestMode)
			{
				sb.AppendUrlEncoded("password", password);
			}
			sb.AppendUrlEncoded("app_name", app_name);
			sb.AppendUrlEncoded("app_version", app_version);
			sb.AppendUrlEncoded("git_branch", git_branch);
			sb.AppendUrlEncoded("build_timestamp", build_timestamp);
			sb.AppendUrlEncoded("screen_dimensions", screen_dimensions);
			sb.AppendUrlEncoded("screen_density", screen_density);
			sb.AppendUrlEncoded("platform", platform);
			sb.AppendUrlEncoded("current_timestamp", current_time);
			// os_name and os_version carry the same values that are sent again as
			// operatingsystem_name and operatingsystem_version.
			sb.AppendUrlEncoded("os_name", operatingsystem_name);
			sb.AppendUrlEncoded("os_version", operatingsystem_version);
			sb.AppendUrlEncoded("language", language);
			sb.AppendUrlEncoded("database_version", database_version);
			sb.AppendUrlEncoded("server_cluster_id", cluster_id);
			sb.AppendUrlEncoded("server_cluster_name", cluster_name);
			sb.AppendUrlEncoded("heap_size_limit", heap_size_limit);
			sb.AppendUrlEncoded("all_user_ids", all_user_ids);
			sb.AppendUrlEncoded("pid", pid);
			sb.AppendUrlEncoded("mode", mode);
			sb.AppendUrlEncoded("operatingsystem_type", operatingsystem_type);
			sb.AppendUrlEncoded("operatingsystem_name", operatingsystem_name);
			sb.AppendUrlEncoded("operatingsystem_version", operatingsystem_version);
			sb.AppendUrlEncoded("operatingsystem_is_subsystem", operatingsystem_is_subsystem);
			sb.AppendUrlEncoded("runtimeframework_type", runtimeframework_type);
			sb.AppendUrlEncoded("runtimeframework_name", runtimeframework_name);
			sb.AppendUrlEncoded("runtimeframework_version", runtimeframework_version);
			sb.AppendUrlEncoded("runtimeframework_is_aot", runtimeframework_is_aot);
			sb.AppendUrlEncoded("userinterface_type", userinterface_type);
			sb.AppendUrlEncoded("graphics_version", graphics_version);
			sb.AppendUrlEncoded("graphics_vendor", graphics_vendor);
			sb.AppendUrlEncoded("graphics_renderer", graphics_renderer);
			sb.AppendUrlEncoded("graphics_texture_size", graphics_texture_size);

			sb.AppendUrlEncoded("project_name", project_name);
			sb.AppendUrlEncoded("compiler_operating_system", compiler_operating_system);
			sb.AppendUrlEncoded("compiler_host_name", compiler_host_name);
			sb.AppendUrlEncoded("xamarin_android_version", xamarin_android_version);
			sb.AppendUrlEncoded("android_sdk_tools_version", android_sdk_tools_version);
			sb.AppendUrlEncoded("android_sdk_platform_tools_version", android_sdk_platform_tools_version);
			sb.AppendUrlEncoded("android_sdk_build_tools_version", android_sdk_build_tools_version);
			sb.AppendUrlEncoded("android_ndk_version", android_ndk_version);
			sb.AppendUrlEncoded("target_framework_version", target_framework_version);
			sb.AppendUrlEncoded("aot_assemblies", aot_assemblies);
			sb.AppendUrlEncoded("android_supported_abis", android_supported_abis);
			sb.AppendUrlEncoded("enable_llvm", enable_llvm);

			return sb.ToString();
		}

		/// <summary>
		/// Returns only the scheme, host and path, with no query string; BuildRequest adds the
		/// parameters. Unlike BuildUrl, this method rejects a null server.
		/// </summary>
		public static string BuildRequestUrl(Wrapper wrapper, Server server, string zendModule, string zendController, string zendAction, bool allowUnencryptedHttp = false, bool forceUnencryptedHttp = false, bool useApi = false)
		{
			if (server == null)
				throw new ArgumentNullException("server");

			string serverUrl;
			// useApi picks the API address instead of the base address for the same module path.
			if (useApi)
			{
				serverUrl = server.GetServerApiUrl(zendModule + "/" + zendController + "/" + zendAction);
			}
			else
			{
				serverUrl = server.GetServerBaseUrl(zendModule + "/" + zendController + "/" + zendAction);
			}

			// forceUnencryptedHttp downgrades the address without regard to the "https.disable"
			// setting, whereas allowUnencryptedHttp needs that setting as well.
			if (forceUnencryptedHttp || ((bool)wrapper.Settings()[(SettingsKey)"https.disable"] && allowUnencryptedHttp))
			{
				serverUrl = serverUrl.Replace("https", "http");
			}

			return serverUrl + "/" + zendModule + "/" + zendController + "/" + zendAction;
		}

		/// <summary>
		/// The HTTP service sends form bodies as they are and accepts a compressed answer itself,
		/// so the compression flags ask for nothing more; an extended timeout allows ten minutes.
		/// </summary>
		public static HttpRequest BuildRequest(Wrapper wrapper, Server server, string zendModule, string zendController, string zendAction, bool allowUnencryptedHttp = false, bool forceUnencryptedHttp = false, bool useApi = false, bool compress_request = false, bool compress_response = true, bool extend_timeout = false)
		{
			if (server == null)
				throw new ArgumentNullException("server");

			string url = BuildRequestUrl(wrapper, server, zendModule, zendController, zendAction, allowUnencryptedHttp, forceUnencryptedHttp, useApi);

			var request = BuildRequest(wrapper, server.ServerId, url);
			if (extend_timeout)
			{
				// Six hundred thousand milliseconds is ten minutes, for the whole request.
				request.TotalTimeoutMilliseconds = 600000;
			}
			return request;
		}

		/// <summary>
		/// The url is expected to carry no query string. Its scheme decides whether
		/// GetDefaultParams includes a password at all.
		/// </summary>
		public static HttpRequest BuildRequest(Wrapper wrapper, ServerIdentifier server_id, string url)
		{
			Log.Debug("URL: " + url);
			HttpRequest request = HttpRequest.Create(wrapper, url);

			// the password goes in the form body, so that it is in no URL that servers, proxies and logs keep
			var default_params = System.Web.HttpUtility.ParseQueryString(GetDefaultParams(wrapper, server_id, url));
			// The indexer returns null when no password parameter was added, and then no form
			// field is created.
			if (default_params["password"] != null)
				request.AddParam("password", default_params["password"]);
			// Removing a key that is absent does nothing, so this runs unconditionally.
			default_params.Remove("password");
			// ParseQueryString decoded the values; ToString on the collection encodes them again
			// for the query string.
			request.AddParamQueryString(default_params.ToString());

			return request;
		}

		/// <summary>
		/// Every output starts empty, so if no branch below matches, all four come back as empty
		/// strings.
		/// </summary>
		public static void GetUserLoginData(Wrapper wrapper, ServerIdentifier server_id, out string user_id, out string user_guid, out string user_name, out string password)
		{
			user_id = "";
			user_guid = "";
			user_name = "";
			password = "";

			IUser user = wrapper.AuthenticationDetails.CurrentUser;
			IUser deviceUser = wrapper.AuthenticationDetails.DeviceUser;

			// The server-specific entries are looked up for the given server id; either one may
			// stay null.
			user.TryGetServerSpecificUser(server_id, out IServerSpecificUser specificUser);
			deviceUser.TryGetServerSpecificUser(server_id, out IServerSpecificUser deviceSpecificUser);

			string currentPassword = wrapper.AuthenticationDetails.CurrentPassword;
			string devicePassword = wrapper.AuthenticationDetails.DevicePassword;

			// Send logged in user
			if (specificUser != null && specificUser.user_id != 0 && !string.IsNullOrEmpty(currentPassword))
			{
				// Each field is sent only when its BuildConfig flag allows it, and is left empty
				// otherwise.
				user_id = BuildConfig.Instance.SendUserIdToServer ? specificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? specificUser.user_guid : "";
				// Only the first user name is sent, or an empty string if there are none.
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (specificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? currentPassword : "";
			}
			// Send registered device user
			else if (deviceSpecificUser != null && deviceSpecificUser.user_id != 0 && !string.IsNullOrEmpty(devicePassword))
			{
				user_id = BuildConfig.Instance.SendUserIdToServer ? deviceSpecificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? deviceSpecificUser.user_guid : "";
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (deviceSpecificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? devicePassword : "";
			}
			// Logged in user without a user id on this server
			else if (specificUser != null && !string.IsNullOrEmpty(currentPassword))
			{
				user_id = BuildConfig.Instance.SendUserIdToServer ? specificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? specificUser.user_guid : "";
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (specificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? currentPassword : "";
			}
			// Device user without a user id on this server
			else if (deviceSpecificUser != null && !string.IsNullOrEmpty(devicePassword))
			{
				user_id = BuildConfig.Instance.SendUserIdToServer ? deviceSpecificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? deviceSpecificUser.user_guid : "";
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (deviceSpecificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? devicePassword : "";
			}
			// Last resort, no password
			else if (specificUser != null)
			{
				user_id = BuildConfig.Instance.SendUserIdToServer ? specificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? specificUser.user_guid : "";
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (specificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? currentPassword : "";
			}
			// Last resort, no password
			else if (deviceSpecificUser != null)
			{
				user_id = BuildConfig.Instance.SendUserIdToServer ? deviceSpecificUser.user_id.ToString() : "";
				user_guid = BuildConfig.Instance.SendUserGuidToServer ? deviceSpecificUser.user_guid : "";
				user_name = !BuildConfig.Instance.SendUserNameToServer ? "" : (deviceSpecificUser.user_names.FirstOrDefault() ?? string.Empty);
				password = BuildConfig.Instance.SendPasswordToServer ? devicePassword : "";
			}

			// If user_guid is still empty, fill it with the logged in user's guid
			if (user != null && string.IsNullOrEmpty(user_guid) && !string.IsNullOrEmpty(user.user_guid) && !string.IsNullOrEmpty(currentPassword))
			{
				user_guid = user.user_guid;
				password = BuildConfig.Instance.SendPasswordToServer ? currentPassword : "";
			}

			// Otherwise fall back to the device user's guid
			if (deviceUser != null && string.IsNullOrEmpty(user_guid) && !string.IsNullOrEmpty(deviceUser.user_guid) && !string.IsNullOrEmpty(devicePassword))
			{
				user_guid = deviceUser.user_guid;
				password = BuildConfig.Instance.SendPasswordToServer ? devicePassword : "";
			}
		}


	}
}
