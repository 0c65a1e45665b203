/*
 * Builds two static lookup tables of permissions, one per page and one per page and control, from
 * the permission rows stored for the running app, and answers permission queries from them. A
 * refresh reads the page and control rows, wraps each row's rule code in a delegate that runs the
 * rule when it is called and turns any error into false, and then swaps in both new tables at
 * once. Lookups don't take the lock; they read whichever immutable table is current, so a refresh
 * in progress never exposes a half-built table. A key with no entry, or an entry from an older
 * build, is reported through ReportMissing.
 */
using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	//
	// StandardControlPermissionsService
	//


    public class StandardControlPermissionsService
							: BaseService
								, IControlPermissionsService
    {
		#region IControlPermissionsService members
		//
		// IControlPermissionsService
		//


		ControlPermissions IControlPermissionsService.GetPermissions(
			ControlSecurityInfo info)
		{
			// A null info gets defaults built from ControlSecurityInfo.Default and is not
			// reported.
			if (info == null) return ControlPermissions.Default(ControlSecurityInfo.Default);


			// The static field may be replaced by a refresh at any moment, but the read sees
			// either the whole old table or the whole new one.
			if (_permissions_control.TryGetValue(info.GetKey(), out ControlPermissions ps))
			{
				// An entry from a row with an older build is still returned, but it is also
				// reported as missing.
				if (!ps.IsForCurrentBuild) info.ReportMissing();
				return ps;
			}

			// No row for this page and control, so the caller gets defaults built from its own
			// info.
			info.ReportMissing();
			return ControlPermissions.Default(info);
		}


		PagePermissions IControlPermissionsService.GetPermissions(
			PageSecurityInfo info)
		{
			// Same as the control overload: null gives defaults without a report, a miss gives a
			// report plus defaults, and an older-build hit is returned and reported.
			if (info == null) return PagePermissions.Default(PageSecurityInfo.Default);


			if (_permissions_page.TryGetValue(info.GetKey(), out var ps))
			{
				if (!ps.IsForCurrentBuild) info.ReportMissing();
				return ps;
			}

			info.ReportMissing();
			return PagePermissions.Default(info);
		}


		/// <summary>
		/// The shared static lock makes concurrent refreshes from any instance run one at a time;
		/// lookups never wait on it.
		/// </summary>
		void IControlPermissionsService.Refresh()
		{
			lock (_permissions_lock)
			{
				_refresh();
			}
		}
		#endregion


		#region Public methods
		//
		// Refresh
		//
		public void Refresh()
		{
			// Takes the same lock as the interface member, so both entry points are serialized
			// together.
			lock (_permissions_lock)
			{
				_refresh();
			}
		}
		#endregion


		#region Private statics
		//
		// _permissions_control
		//
		private static ImmutableDictionary<(PageType, ControlName), ControlPermissions> _permissions_control =
					ImmutableDictionary<(PageType, ControlName), ControlPermissions>.Empty;


		//
		// _permissions_page
		//
		private static ImmutableDictionary<PageType, PagePermissions> _permissions_page =
					ImmutableDictionary<PageType, PagePermissions>.Empty;

		//
		// _permissions_lock
		//
		private static readonly object _permissions_lock = new object();
		#endregion


		#region Private methods
		//
		// _refresh
		//
		private void _refresh()
		{
			// Any failure is logged and the old tables stay in place, because they are only
			// replaced after both new ones are fully built.
			try
			{
				Dictionary<(PageType, ControlName), ControlPermissions> ps_control =
						new Dictionary<(PageType, ControlName), ControlPermissions>();

				Dictionary<PageType, PagePermissions> ps_page =
						new Dictionary<PageType, PagePermissions>();


				var user = _wrapper.AuthenticationDetails.CurrentUser;
				// For a user holding this role, the method returns before loading anything and the
				// tables from the last refresh stay as they are.
				if (user?.HasRole("APPLE") == true) return;


				var app_name = global::Platform.ApplicationDetails.AppNameShort;
				// The app's build number is passed to ToInteger with 0 as the fallback.
				var app_build = NumericExtensions.ToInteger(
										global::Platform.MSBuild.AppVersionBuild, 0);


				foreach (var app_permission_page in
					_wrapper
							.Get<AppPermissionPageService>()
							.GetAll(32767)
								.Where(p => p.app_permission_page_app_name == app_name))
				{
					// A row is valid when its build is at least the running build, e.g. row 120
					// with app 118 is valid, while row 100 with app 118 is not.
					var has_valid_build = (app_permission_page.app_permission_page_app_version_build >= app_build);
					var info = PageSecurityInfo.From(null, (PageType)app_permission_page.app_permission_page_page_name);
					var key = info.GetKey();

					// Has (non-empty) read_code?
					//
					if (ExpressionParser.IsNotEmpty(
							app_permission_page.app_permission_page_read_app_rule_code2,
							out var read_code))
					{
						// The delegate captures this iteration's row and read code and runs the
						// rule again on every permission check, so its result can change between
						// calls.
						var ps = new PagePermissions(info, has_valid_build, async () =>
						{
							try
							{
								var context = new AppRuleContext(_wrapper, null, default(ServerIdentifier),
										new ExpressionSource
										{
											CodeTableName	= app_permission_page.Table?.TableName,
											CodeColumnName	= nameof(app_permission_page.app_permission_page_read_app_rule_code2),
											CodeEntityId	= app_permission_page.id
										});

								context.SetVariable("row", app_permission_page);

								var result =
									await ExpressionInterpreter.EvaluateCodeAsync(context, read_code);

								Log.Debug($"Rule evaluation: app_permission_page = {app_permission_page}, read = {result}");
								return result.ToBool();
							}
							catch (Exception ex)
							{
								Log.Error(
									$"Rule evaluation Error: app_permission_page = {app_permission_page}."
										+ $"\n\nread_code: \n\n{read_code}\n\nException:\n\n{ex}");

								// A rule that throws counts as a denial.
								return false;
							}
						});

						// If two rows give the same key, the later one wins. A row without read
						// code gets no entry, so lookups for it fall through to defaults and a
						// report.
						ps_page[key] = ps;
					}
				}


				// Only rows whose has_default_values is 0 are loaded; other controls are served by
				// the defaults path in GetPermissions.
				foreach (var app_permission_control in
					_wrapper
							.Get<AppPermissionControlService>()
							.GetBy(p => p.app_permission_control_has_default_values == 0)
								.Where(p => p.app_permission_control_app_name == app_name))
				{
					var has_valid_build = (app_permission_control.app_permission_control_app_version_build >= app_build);

					var info = new ControlSecurityInfo(
										(PageType)app_permission_control.app_permission_control_page_name,
										(ControlType)app_permission_control.app_permission_control_control_type,
										(ControlName)app_permission_control.app_permission_control_control_name,
										app_permission_control.app_permission_control_has_write == 1,
										app_permission_control.app_permission_control_has_required == 1);

					var key = info.GetKey();

					// These are used unless a rule below replaces them: read and write allowed,
					// not required.
					Func<Task<bool>> read_func		= () => Task.FromResult(true);
					Func<Task<bool>> write_func		= () => Task.FromResult(true);
					Func<Task<bool>> required_func	= () => Task.FromResult(false);

					// Has (non-empty) read_code?
					//
					if (ExpressionParser.IsNotEmpty(
							app_permission_control.app_permission_control_read_app_rule_code2,
							out var read_code))
					{
						read_func = async () =>
						{
							try
							{
								var context = new AppRuleContext(_wrapper, null, default(ServerIdentifier),
										new ExpressionSource
										{
											CodeTableName	= app_permission_control.Table?.TableName,
											CodeColumnName	= nameof(app_permission_control.app_permission_control_read_app_rule_code2),
											CodeEntityId	= app_permission_control.id
										});

								context.SetVariable("row", app_permission_control);

								var result =
									await ExpressionInterpreter.EvaluateCodeAsync(context, read_code);

								Log.Debug($"Rule evaluation: app_permission_control = {app_permission_control}, read = {result}");
								return result.ToBool();
							}
							catch (Exception ex)
							{
								Log.Error(
									$"Rule evaluation Error: app_permission_control = {app_permission_control}."
										+ $"\n\nread_code: \n\n{read_code}\n\nException:\n\n{ex}");

								return false;
							}
						};
					}

					// Has write access?
					//
					if (app_permission_control.app_permission_control_has_write != 0)
					{
						// Has (non-empty) write_code?
						//
						if (ExpressionParser.IsNotEmpty(
								app_permission_control.app_permission_control_write_app_rule_code2,
								out var write_code))
						{
							// Write code is used only when the has_write flag is non-zero and the
							// code is non-empty; otherwise write_func keeps its true default.
							write_func = async () =>
							{
								try
								{
									var context = new AppRuleContext(_wrapper, null, default(ServerIdentifier),
											new ExpressionSource
											{
												CodeTableName	= app_permission_control.Table?.TableName,
												CodeColumnName	= nameof(app_permission_control.app_permission_control_write_app_rule_code2),
												CodeEntityId	= app_permission_control.id
											});

									context.SetVariable("row", app_permission_control);

									var result =
										await ExpressionInterpreter.EvaluateCodeAsync(context, write_code);

									Log.Debug($"Rule evaluation: app_permission_control = {app_permission_control}, write = {result}");
									return result.ToBool();
								}
								catch (Exception ex)
								{
									Log.Error(
										$"Rule evaluation Error: app_permission_control = {app_permission_control}."
											+ $"\n\nwrite_code: \n\n{write_code}\n\nException:\n\n{ex}");

									return false;
								}
							};
						}
					}

					// Has required access?
					//
					if (app_permission_control.app_permission_control_has_required != 0)
					{
						// Has (non-empty) required_code?
						//
						if (ExpressionParser.IsNotEmpty(
								app_permission_control.app_permission_control_required_app_rule_code2,
								out var required_code))
						{
							// Required code is likewise used only when has_required is non-zero
							// and the code is non-empty; otherwise the result stays false.
							required_func = async () =>
							{
								try
								{
									var context = new AppRuleContext(_wrapper, null, default(ServerIdentifier),
											new ExpressionSource
											{
												CodeTableName	= app_permission_control.Table?.TableName,
												CodeColumnName	= nameof(app_permission_control.app_permission_control_required_app_rule_code2),
												CodeEntityId	= app_permission_control.id
											});

									context.SetVariable("row", app_permission_control);

									var result =
										await ExpressionInterpreter.EvaluateCodeAsync(context, required_code);

									Log.Debug($"Rule evaluation: app_permission_control = {app_permission_control}, required = {result}");
									return result.ToBool();
								}
								catch (Exception ex)
								{
									Log.Error(
										$"Rule evaluation Error: app_permission_control = {app_permission_control}."
											+ $"\n\nrequired_code: \n\n{required_code}\n\nException:\n\n{ex}");

									return false;
								}
							};
						}
					}


					// The control's permissions are built from the row's flags and the three
					// delegates; any rule code in them runs only when one is called.
					var ps = new ControlPermissions(info, has_valid_build, read_func, write_func, required_func);
					ps_control[key] = ps;
				}


				// Both tables are published one after the other with no lock on readers, so a
				// lookup between these two lines can pair a new control table with the old page
				// table.
				_permissions_control	= ps_control.ToImmutableDictionary();
				_permissions_page		= ps_page.ToImmutableDictionary();
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
		#endregion
    }
}
