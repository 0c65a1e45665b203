/*
 * Checks a user name and password against every configured server over HTTP, changes passwords on
 * those servers, and, after a successful check, runs a user sync with the confirmed credentials.
 * _getAuthResultAsync collects one raw response string per server. TryAuthenticateOnlineAsync
 * parses each string into a per-server result, folds the results into reachability, user-exists
 * and password flags, and then marks each answering server as authenticated or not.
 * CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync chains that check with
 * WriteNewPasswordAndSyncUsersAsync, which swaps the credentials held in the wrapper's
 * AuthenticationDetails for the length of the sync. PhpUser is the JSON shape of a server user and
 * maps itself to a User.
 */
using ALVITIA;
using ALVITIA.Diagnostics;
using ALVITIA.Json;
using ALVITIA.Logging;
using ALVITIA.Network.Http;
using ALVITIA.QrCode;
using ALVITIA.Standard;
using ALVITIA.WsdlCompiler;
using Newtonsoft.Json;
using Sqlite;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using ALVITIA.Exceptions;
using ALVITIA.Barcode;
using ALVITIA.AppEnvironment;
using ALVITIA.Services;
using ALVITIA.Services.Implementation;
using System.IO;
using ALVITIA.Services.Implementation.Http;
using System.Threading.Tasks;
using ALVITIA.Resources;
using ALVITIA.AppFramework;
using System.ComponentModel;
using System.Net.Http;
using Result = ALVITIA.Framework.Results.Result;


namespace ALVITIA.Framework
{
    public sealed class OnlineAuthenticationService : BaseService
    {
        /// <summary>
        /// Uses the device credentials stored in the wrapper, sending the device user's guid as the
        /// user name.
        /// </summary>
        public async Task<IReadOnlyOnlineAuthResponse> TryAuthenticateOnlineAsync(BaseSyncDiagnostics diag = null)
        {
            var user = _wrapper.AuthenticationDetails.DeviceUser;
            var password = _wrapper.AuthenticationDetails.DevicePassword;

            return await TryAuthenticateOnlineAsync(user.user_guid, password, diag);
        }

        public async Task<IReadOnlyOnlineAuthResponse> TryAuthenticateOnlineAsync(string username, string password, BaseSyncDiagnostics diag = null)
        {
			// A dummy diagnostics object lets the rest of the method add and look up children
			// without null checks.
			if(diag == null)
			{
				diag = new DummySyncDiagnostics();
			}

            // servers_reachable_all starts true and is cleared only when a server returns no body
            // at all, while the other flags start false and are set by any single server. If the
            // ping check reports offline, no servers are listed, so reachable-all stays true and
            // every other flag stays false.
            var ret = new OnlineAuthResponse
            {
                servers_reachable_all = true,
            };

            var auth_results = await _getAuthResultAsync(username, password, diag);
            // The pairs arrive in server order, and each pass builds one per-server result and
            // updates the shared flags.
            foreach (var (server, server_result) in auth_results)
            {
                IReadOnlyOnlineAuthResponseOfServer ret_of_server = null;
                // _getAuthResultAsync stores an empty string for a server that gave no body after
                // all attempts.
                if (string.IsNullOrEmpty(server_result))
                {
                    TrackingService.Track(TrackingState.Imported, "ONLINE_AUTH", username, "error", $"server {server}", "no json response from server", server_result);
                    Log.Fatal($"online auth: server {server}: no json response from server: '{server_result}'");
                    ret.servers_reachable_all = false;
                }
                else
                {
                    try
                    {
                        // A body that parses to null, or that throws while parsing, is tracked as
                        // invalid JSON. It clears no flag, does not mark the server reachable, and
                        // leaves ret_of_server null.
                        var json_result = server_result.FromJson<OnlineAuthResponseOfServerJson>();

                        if (json_result != null)
                        {
                            TrackingService.Track(TrackingState.Imported, "ONLINE_AUTH", username, "success", $"server {server}");
                            Log.Debug($"online auth: auth response json received from server {server}");
                            ret_of_server = new OnlineAuthResponseOfServer(_wrapper, server, json_result);
                            if (ret_of_server.user_exists)
                            {
                                ret.user_exists_somewhere = true;
                            }

                            if (ret_of_server.is_password_correct)
                            {
                                ret.is_password_correct_somewhere = true;
                            }

                            ret.servers_reachable_atleast_one = true;
                        }
                        else
                        {
                            TrackingService.Track(TrackingState.Imported, "ONLINE_AUTH", username, "error", $"server {server}", "invalid json from server", server_result);
                        }
                    }
                    catch (Exception ex)
                    {
                        TrackingService.Track(TrackingState.Imported, "ONLINE_AUTH", username, "error", $"server {server}", "invalid json from server", server_result, $"{ex}");
                        Log.Fatal($"online auth: server {server}: invalid json from server: '{server_result}' \n \n{ex}");
                    }
                }

                // Every server gets an entry, and that entry is null when its answer was missing
                // or unusable.
                ret.server_responses = ret.server_responses.Add(server.ServerId, ret_of_server);
            }

            // Null entries are skipped, so servers without a usable answer are not passed to
            // SetAuthenticated.
            foreach (var server_response in ret.server_responses.Values)
            {
                if (server_response != null)
                {
                    // A server counts as authenticated only if it reports both that the user
                    // exists and that the password is correct.
                    server_response.server.SetAuthenticated(_wrapper, server_response.user_guid, server_response.user_exists && server_response.is_password_correct);
                    // Matches diagnostics children by display name and takes the first match.
                    var child_diag = diag.Children.OfType<AuthRequestDiagnostics>().FirstOrDefault(d => d.ServerName == server_response.server.DisplayName);
                    child_diag?.Set(server_response);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns one (server, response) pair per server in the order ServerService lists them, or
        /// an empty array when the ping service reports the device as probably offline.
        /// </summary>
        async Task<ImmutableArray<(Server, string)>> _getAuthResultAsync(string username, string password, BaseSyncDiagnostics diag)
        {
			if(diag == null)
			{
				diag = new DummySyncDiagnostics();
			}

            var ret = new List<(Server, string)>();
            if (_wrapper.Get<PingService>().IsOnlineProbably())
            {
                Log.Information("online auth: try on all servers: " + username);

                foreach (var server in _wrapper.Get<ServerService>().GetAll())
                {
                    Log.Information($"online auth: try on server: {server}: {username}");
                    string ret_of_server = null;

                    // Retries until a non-empty body arrives or five attempts are used, and both
                    // an empty body and an exception count as a failed attempt.
                    const int max_attempts = 5;
                    const double delay_increment_ms = 200;
                    var attempt = 0;
                    while (attempt < max_attempts && ret_of_server == null)
                    {
                        // The wait grows linearly and also comes before the first attempt: 200,
                        // 400, 600, 800 and 1000 ms. Five failed attempts therefore spend 3000 ms
                        // in delays alone, on top of the 10 s total timeout each request may use.
                        await Task.Delay((int)(delay_increment_ms * (attempt + 1)));

                        try
                        {
                            var zendRequest = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "auth");
                            zendRequest.ConnectTimeoutMilliseconds = 5000;
                            zendRequest.TotalTimeoutMilliseconds = 10000;

                            zendRequest.AddParam("verify_username", username);
                            zendRequest.AddParam("verify_password", password);
                            // Each attempt adds its own diagnostics child, titled with the 1-based
                            // attempt number, and its net time covers both the post and the body
                            // read.
                            var diag_request = diag.AddChild<AuthRequestDiagnostics>(() => new AuthRequestDiagnostics
                            {
                                Title = $"Auth Request to {server.DisplayName} (attempt {attempt + 1})",
                                ServerName = server.DisplayName,
                            });
                            diag_request.StartNetTime();
                            using (var response = zendRequest.Post())
                            {
                                var server_result = response.ReadAsString();

                                // An empty body is turned back into null so that the while
                                // condition retries.
                                ret_of_server = string.IsNullOrEmpty(server_result) ? null : server_result;

                                diag_request.StopNetTime();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Request errors are logged and tracked, and then the loop goes on to
                            // the next attempt.
                            Log.Error(ex);
                            TrackingService.Track(TrackingState.Imported, "ONLINE_AUTH", username, "http-error", ex.Message);
                        }

                        attempt++;
                    }

                    // A server that never answered is stored with an empty string, which the
                    // caller treats as unreachable.
                    ret.Add((server, ret_of_server ?? string.Empty));
                    ret_of_server = null;
                }

                Log.Information("online auth: done: " + username);
            }

            return ret.ToImmutableArray();
        }

        /// <summary>
        /// Posts the old and new password to each server in turn and returns true when at least one
        /// reply contains "success"; replies from the other servers are only logged.
        /// </summary>
        public bool ChangePassword(IWindowContext window_context, string user_name, string user_pass_old, string user_pass_new)
        {
            bool any_is_successful = false;

            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                try
                {
                    // here we use exactly the same API as during online auth, send all params again
                    var zendRequest = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "change-password");
                    // Only a 5 s total timeout is set here, and a failed request is not retried.
                    zendRequest.TotalTimeoutMilliseconds = 5000;

                    zendRequest.AddParam("verify_username", user_name);
                    zendRequest.AddParam("verify_password", user_pass_old);
                    zendRequest.AddParam("new_password", user_pass_new);

                    Log.Information("request: {0}", zendRequest);
                    using (var response = zendRequest.Post())
                    {
                        var result = response.ReadAsString();
                        Log.Information("change-password: result: {0}", result);

                        // A null body counts as failure, and the check is a plain substring match,
                        // so any reply containing the word passes.
                        if (result?.Contains("success") ?? false)
                        {
                            any_is_successful |= true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error on one server opens a message box and the loop then continues, so a
                    // dialog can appear once per failing server.
                    Log.Error(ex);
                    Dialogs.OpenMessageBox(window_context, ex);
                }
            }

            return any_is_successful;
        }

        /// <summary>
        /// logins user using its password against server. its the caller's responsibility to re-sync according to result here.
        /// </summary>
        public async Task<Result<IReadOnlyOnlineAuthResponse>> CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync(IWindowContext window_context, string user_name, string user_pass)
        {
            var ret = Result<IReadOnlyOnlineAuthResponse>.Create();

            // An empty user name or password returns the error at once, before any network call
            // and without setting Value.
            if (string.IsNullOrEmpty(user_name) || string.IsNullOrEmpty(user_pass))
            {
                Log.Warning($"dont check if password was changed on server because either user_name or user_pass is empty");
                ret.AddErrorMessage($"dont check if password was changed on server because either user_name or user_pass is empty");
                return ret;
            }

            Log.Information($"CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync: started.");

            // check online
            IReadOnlyOnlineAuthResponse online_auth_response = await TryAuthenticateOnlineAsync(user_name, user_pass);
            // The auth response is stored even when an error follows, so callers can still inspect
            // the per-server results.
            ret.Value = online_auth_response;
            // The checks run in this order and only the first failing one is reported. A single
            // unreachable server blocks the rest, even if another server confirmed the password.
            if (!online_auth_response.servers_reachable_all)
            {
                ret.AddErrorMessage("Not all servers are reachable.");
            }
            else if (!online_auth_response.user_exists_somewhere)
            {
                ret.AddErrorMessage("User does not exist.");
            }
            else if (!online_auth_response.is_password_correct_somewhere)
            {
                ret.AddErrorMessage("User does exist, but password is not correct.");
            }
            else
            {
                // the user of every server that answered with one (the user on each server)
                IUser user = User.Join(_wrapper, online_auth_response.GetStandardUserObjects());

                // A null joined user is reported as an error, and the sync is skipped.
                if (user == null)
                {
                    ret.AddErrorMessage("User is null, even though it should not be. This should never happen.");
                    Log.Fatal("User is null, even though it should not be. This should never happen.");
                }
                else
                {
                    // The password that just passed the server check becomes the credential used
                    // during the sync.
                    var sync_result = await WriteNewPasswordAndSyncUsersAsync(window_context, user, user_pass);
                    // When the sync Result converts to false, its error text is added here, while
                    // the auth response already in Value is kept.
                    if (!(bool)sync_result)
                    {
                        ret.AddErrorMessage("CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync: sync failure: " + sync_result.GetErrorMessage());
                    }
                }
            }

            Log.Information($"{nameof(CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync)}: finished. result: {ret}");
            return ret;
        }

        /// <summary>
        /// Runs the essential sync on a worker thread with the given user and password set as the
        /// current credentials, then keeps or restores the stored credentials. It is static and
        /// takes the wrapper from the window context.
        /// </summary>
        internal static async Task<Result> WriteNewPasswordAndSyncUsersAsync(IWindowContext window_context, IUser user, string user_pass_new)
        {
            var wrapper = window_context.Wrapper;

            // long running: use Task.Run()
            return await Task.Run(async () => {
                var ret = Result.Create();

                SyncService svcSync = wrapper.Get<SyncService>();

                Log.Information($"{nameof(WriteNewPasswordAndSyncUsersAsync)}: started.");

                // The same token value is passed to Start and Stop, so the progress handler can
                // pair the two calls.
                WindowProgressToken token_password_sync = (WindowProgressToken)9455476575675;

                // All four values are saved so that the finally block can put back whichever slots
                // the synced user does not own.
                var previous_current_user = wrapper.AuthenticationDetails.CurrentUser;
                var previous_device_user = wrapper.AuthenticationDetails.DeviceUser;
                var previous_current_password = wrapper.AuthenticationDetails.CurrentPassword;
                var previous_device_password = wrapper.AuthenticationDetails.DevicePassword;
                wrapper.AuthenticationDetails.CurrentUser = user;
                wrapper.AuthenticationDetails.CurrentPassword = user_pass_new;
                wrapper.Get<PingService>().Clear();

                try
                {
                    // show initial notes to user
                    MainThread.Of(wrapper).BeginInvokeOnMainThread(() => {
                        // Start and Stop are only queued on the main thread, so the sync does not
                        // wait for the progress display.
                        window_context.GetWindowProgressHandler().Start(token_password_sync);
                    });

                    // Allows up to three sync runs, and a run fails when its failure handler fires
                    // at least once. Messages from failed runs stay in ret even if a later run
                    // succeeds.
                    int attempt = 0;
                    while (attempt < 3)
                    {
                        Log.Information($"{nameof(WriteNewPasswordAndSyncUsersAsync)}: attempt {attempt}: start");
                        bool was_successful = true;
                        // A fresh logger and sync process are built for each attempt, with a log
                        // target whose callback does nothing.
                        var syncLogTarget = new SyncLoggerTarget(_ => { });
                        var syncLogger = new SyncLoggerCollection(window_context, syncLogTarget);
                        SyncProcessGroup sync_process = svcSync.GetEssentialSyncProcess(syncLogger);
                        // The handler can fire several times in one run, and each call adds one
                        // message.
                        sync_process.SetHandleFailure(m =>
                        {
                            was_successful = false;
                            ret.AddErrorMessage(m);
                        });
                        await sync_process.RunAsync();

                        Log.Information($"{nameof(WriteNewPasswordAndSyncUsersAsync)}: attempt {attempt}: stop. {nameof(was_successful)} = {was_successful}");

                        if (was_successful)
                        {
                            break;
                        }

                        attempt++;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the retry loop at once and is added to the result, and the
                    // credentials are still restored in finally.
                    Log.Fatal(ex);
                    ret.AddException(ex);
                }
                finally
                {
                    // Each slot keeps the new user and password only if it held the same user_guid
                    // as the synced user; otherwise the saved values come back. Example: device
                    // user A, current user B, synced user A. The device slot gets the new user and
                    // password, while the current user and password return to B's.
                    wrapper.AuthenticationDetails.CurrentUser = user.user_guid == previous_current_user.user_guid ? user : previous_current_user;
                    wrapper.AuthenticationDetails.DeviceUser = user.user_guid == previous_device_user.user_guid ? user : previous_device_user;
                    wrapper.AuthenticationDetails.CurrentPassword = user.user_guid == previous_current_user.user_guid ? user_pass_new : previous_current_password;
                    wrapper.AuthenticationDetails.DevicePassword = user.user_guid == previous_device_user.user_guid ? user_pass_new : previous_device_password;
                    wrapper.Get<PingService>().Clear();


                    MainThread.Of(wrapper).BeginInvokeOnMainThread(() => {
                        window_context.GetWindowProgressHandler().Stop(token_password_sync);
                    });
                }

                Log.Information($"{nameof(WriteNewPasswordAndSyncUsersAsync)}: stop. {nameof(ret)} = {ret}");
                return ret;
            });
        }
    }

    /// <summary>
    /// Only members marked JsonProperty take part in serialization. The three division id arrays
    /// are ignored directly and are filled and read through the string properties below.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class PhpUser
    {
        [JsonProperty("server_id")]
        public ServerIdentifier server_id { get; set; }

        [JsonProperty("user_id")]
        public long user_id { get; set; }
        [JsonProperty("user_guid")]
        public string user_guid { get; set; }
        [JsonProperty("user_role")]
        public string user_role { get; set; }
        [JsonProperty("user_company")]
        public string user_company { get; set; }
        [JsonProperty("user_name")]
        public string user_name { get; set; }
        [JsonProperty("user_name_alias")]
        public string user_name_alias { get; set; }
        [JsonProperty("user_name_alias2")]
        public string user_name_alias2 { get; set; }
        [JsonProperty("user_name_alias3")]
        public string user_name_alias3 { get; set; }
        [JsonProperty("user_pass_hash")]
        public string user_pass_hash { get; set; }
        [JsonProperty("user_pass_hash2")]
        public string user_pass_hash2 { get; set; }
        [JsonProperty("user_email")]
        public string user_email { get; set; }
        [JsonProperty("user_phone")]
        public string user_phone { get; set; }
        [JsonProperty("user_cellphone")]
        public string user_cellphone { get; set; }
        [JsonProperty("user_first")]
        public string user_first { get; set; }
        [JsonProperty("user_last")]
        public string user_last { get; set; }
        [JsonProperty("user_pseudonym")]
        public string user_pseudonym { get; set; }
        [JsonProperty("user_group")]
        public string user_group { get; set; }
        [JsonProperty("user_team")]
        public string user_team { get; set; }
        [JsonProperty("user_addr_street")]
        public string user_addr_street { get; set; }
        [JsonProperty("user_addr_zip")]
        public string user_addr_zip { get; set; }
        [JsonProperty("user_addr_city")]
        public string user_addr_city { get; set; }
        [JsonProperty("user_pass_is_expired")]
        public uint user_pass_is_expired { get; set; }

        [JsonIgnore]
        public ImmutableArray<RowIdentifier> user_division_ids { get; set; }
        [JsonIgnore]
        public ImmutableArray<RowIdentifier> user_division_cluster_ids { get; set; }
        [JsonIgnore]
        public ImmutableArray<RowIdentifier> user_division_sub_ids { get; set; }

        [JsonProperty("user_inactivity_timeout_app")]
        public long user_inactivity_timeout_app { get; set; }

        /// <summary>
        /// This property has no getter, so it is only read from JSON and never written. It fills
        /// the same array as user_division_ids, so whichever of the two keys is read last wins.
        /// </summary>
        [JsonProperty("user_devision_default")]
        public string _user_devision_default
        {
            set
            {
                user_division_ids = value.ParseIds().ToImmutableArray();
            }
        }

        /// <summary>
        /// Maps between a comma-separated id string in JSON and the array: the setter parses with
        /// ParseIds and the getter joins with commas. The cluster and sub id properties below work
        /// the same way.
        /// </summary>
        [JsonProperty("user_division_ids")]
        public string _user_division_ids
        {
            set
            {
                user_division_ids = value.ParseIds().ToImmutableArray();
            }
            get
            {
                return user_division_ids.Join(",");
            }
        }

        [JsonProperty("user_division_cluster_ids")]
        public string _user_division_cluster_ids
        {
            set
            {
                user_division_cluster_ids = value.ParseIds().ToImmutableArray();
            }
            get
            {
                return user_division_cluster_ids.Join(",");
            }
        }

        [JsonProperty("user_division_sub_ids")]
        public string _user_division_sub_ids
        {
            set
            {
                user_division_sub_ids = value.ParseIds().ToImmutableArray();
            }
            get
            {
                return user_division_sub_ids.Join(",");
            }
        }

        /// <summary>
        /// Wraps this record as a single ServerSpecificUser for the server id passed in, not the
        /// server_id property. Missing strings become empty, and list fields split on commas, so
        /// "a,b" gives two entries while null or empty gives one empty entry. Name aliases and
        /// password hashes are passed as they are, nulls included.
        /// </summary>
        public User ToStandardUser(Wrapper wrapper, ServerIdentifier server_id)
        {
            return new User(wrapper, new[]
                {
                    new ServerSpecificUser
                    {
                        server_id = server_id,
                        user_id = (RowIdentifier)user_id,
                        user_guid = user_guid ?? string.Empty,
                        user_roles = (user_role ?? string.Empty).Split(',').ToEquatableList(),
                        user_companies = new[] { user_company ?? string.Empty }.ToEquatableList(),
                        user_names = new[] { user_name,user_name_alias,user_name_alias2,user_name_alias3, }.ToEquatableList(),
                        user_pass_hashes = new[] { user_pass_hash,user_pass_hash2 }.ToEquatableList(),
                        user_email = user_email ?? string.Empty,
                        user_cellphone = user_cellphone ?? string.Empty,
                        user_phone = user_phone ?? string.Empty,
                        user_first = user_first ?? string.Empty,
                        user_last = user_last ?? string.Empty,
                        user_pseudonym = user_pseudonym ?? string.Empty,
                        user_groups = (user_group ?? string.Empty).Split(',').ToEquatableList(),
                        user_teams = (user_team ?? string.Empty).Split(',').ToEquatableList(),
                        user_addr_street = user_addr_street ?? string.Empty,
                        user_addr_zip = user_addr_zip ?? string.Empty,
                        user_addr_city = user_addr_city ?? string.Empty,
                        user_division_cluster_ids = user_division_cluster_ids.ToEquatableList(),
                        user_division_ids = user_division_ids.ToEquatableList(),
                        user_division_sub_ids = user_division_sub_ids.ToEquatableList(),
                        user_inactivity_timeout_app = (uint)user_inactivity_timeout_app,
                    }
                },
                null, null);
        }

        public override string ToString()
        {
            // The password hash shows only as *** when set, and the second hash, aliases, guid,
            // groups, teams and address fields are left out.
            return $"[{nameof(PhpUser)}: {nameof(user_id)}={user_id}, {nameof(user_role)}={user_role}, {nameof(user_company)}={user_company}, {nameof(user_name)}={user_name}, {nameof(user_pass_hash)}={(string.IsNullOrEmpty(user_pass_hash) ? string.Empty : "***")}, {nameof(user_email)}={user_email}, {nameof(user_phone)}={user_phone}, {nameof(user_cellphone)}={user_cellphone}, {nameof(user_first)}={user_first}, {nameof(user_last)}={user_last}, {nameof(user_pseudonym)}={user_pseudonym}, {nameof(user_division_cluster_ids)}={user_division_cluster_ids}, {nameof(user_division_ids)}={user_division_ids}, {nameof(user_division_sub_ids)}={user_division_sub_ids}]";
        }
    }
}
