/*
 * Collects the GUIDs of files and shop assets that the app needs, then downloads them during a
 * sync step, grouped by thumbnail size. GUIDs come first from script functions whose names start
 * with "download_file_guids_" or "download_shop_asset_guids_", and then from fixed reference
 * columns in local tables. A GUID returned by any script is dropped from the table pass. The
 * results build up in two dictionaries keyed by thumb size, are saved to settings as quoted lists,
 * and are passed to SyncService_DownloadFileByGuid one group at a time, with files before shop
 * assets. Disk-usage reporting reads the same table list.
 */
using ALVITIA.Crypto;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ALVITIA.Retail
{
	public sealed class FilesByGuidService_Valteria : BaseService, IFilesByGuidService
	{
		/// <summary>
		/// Set only by Load, from the "log.sync.download.files.enabled" setting. When true, both
		/// download helpers log the full GUID list they receive.
		/// </summary>
		public bool DEBUG;

		/// <summary>
		/// Each entry gives the target table (FileModel or ShopAssetModel, which decides the
		/// dictionary a GUID goes into), the table holding the reference, the column to read, and
		/// the thumb size to request. A GUID found in several columns is added to the group of each
		/// column's thumb size.
		/// </summary>
		private readonly ImmutableArray<(Type fileTableType, Type referenceTableType, string referenceColumnName, int thumbSize)> _tables = new List<(Type fileTableType, Type referenceTableType, string referenceColumnName, int thumbSize)>
		{
			(typeof(FileModel), typeof(CmsFileModel), "cms_file_file_guid", 0),
			(typeof(FileModel), typeof(ShopFileModel), "shop_file_file_guid", 0),
			(typeof(ShopAssetModel), typeof(ShopFileModel), "shop_file_shop_asset_guid",0),
			(typeof(ShopAssetModel), typeof(ShopModel), "shop_asset_guid",200),
			(typeof(ShopAssetModel), typeof(ShopDepartmentModel), "shop_department_shop_asset_guid",200),
			(typeof(ShopAssetModel), typeof(ShopContactModel), "shop_contact_shop_asset_guid",300),
			(typeof(ShopAssetModel), typeof(CompetitorSisModel), "competitor_sis_shop_asset_guid",200),
			(typeof(ShopAssetModel), typeof(CompetitorPostoolModel), "competitor_postool_shop_asset_guid",200),
			(typeof(ShopAssetModel), typeof(CompetitorPopmaterialModel), "competitor_popmaterial_shop_asset_guid",200),
			(typeof(FileModel), typeof(CmsFileModel), "cms_file_thumb_file_guid", 200),
			(typeof(FileModel), typeof(TicketFileModel), "ticket_file_file_guid", 100),
			(typeof(FileModel), typeof(RmdThemeModel), "rmd_theme_file_guid", 70),
			(typeof(FileModel), typeof(RmdGraphicModel), "rmd_graphic_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeRmdSpaceModel), "type_rmd_space_file_guid", 100),
			(typeof(FileModel), typeof(ListTypePostoolModel), "type_postool_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeProductModel), "type_product_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeMaterialModel), "type_material_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeCompetitorModel), "type_competitor_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeCompetitorPopmaterialModel), "type_competitor_popmaterial_file_guid", 100),
			(typeof(FileModel), typeof(ListTypeCompetitorPostoolModel), "type_competitor_postool_file_guid", 100),
			(typeof(FileModel), typeof(FmsListTypeSurveyModel), "fms_type_survey_file_guid", 100),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guid1", 0),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guid2", 0),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guid3", 0),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guid4", 0),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guid5", 0),
			(typeof(FileModel), typeof(PostoolLayoutModel), "postool_layout_rendering_file_guids", 0),
			(typeof(FileModel), typeof(ListTypePostoolPortlayoutModel), "type_postool_portlayout_app_rendering_file_guid", 0),
			(typeof(FileModel), typeof(SmtRequestModel), "smt_request_delivery_note_file_guid", 0),
		}.ToImmutableArray();

		/// <summary>
		/// Builds the rules again on each call. It first loads every script whose name has one of
		/// the two prefixes, then adds one rule per loaded function with that prefix. The third
		/// tuple field holds "expression_function:" plus the function name and is used only in
		/// titles and logs.
		/// </summary>
		private ImmutableArray<(Type fileTableType, Type referenceTableType, string referenceColumnName, Func<Task<ExpressionBasedGuids>> getGuidsFromExpression)> _getRules()
		{
			var rules = new List<(Type fileTableType, Type referenceTableType, string referenceColumnName, Func<Task<ExpressionBasedGuids>> getGuidsFromExpression)>();

			// All the rules created below share this one app-level context, so each lambda calls
			// the function in the context where its script was loaded.
			var context_app = new AppRuleContext(_wrapper, null, ServerIdentifier.None, default(ExpressionSource));
			foreach (var script_name in context_app.GetScriptNames())
			{
				if (script_name.StartsWith("download_file_guids_"))
				{
					context_app.LoadScriptIfNotLoaded(script_name);
				}
				if (script_name.StartsWith("download_shop_asset_guids_"))
				{
					context_app.LoadScriptIfNotLoaded(script_name);
				}
			}
			// The function names are copied into an array before the loop, so the rule list is
			// built from a fixed snapshot.
			foreach (string function_name in context_app.GetFunctions().Select(f => f.GetFunctionName()).Where(function_name => function_name.StartsWith("download_file_guids_")).ToImmutableArray())
			{
				rules.Add((typeof(FileModel), typeof(ExpressionFunctionModel), "expression_function:" + function_name, async () => await _getGuidsFromEvaluatedExpressionAsync(context_app, function_name)));
			}
			foreach (string function_name in context_app.GetFunctions().Select(f => f.GetFunctionName()).Where(function_name => function_name.StartsWith("download_shop_asset_guids_")).ToImmutableArray())
			{
				rules.Add((typeof(ShopAssetModel), typeof(ExpressionFunctionModel), "expression_function:" + function_name, async () => await _getGuidsFromEvaluatedExpressionAsync(context_app, function_name)));
			}

			return rules.ToImmutableArray();
		}

		/// <summary>
		/// Runs "EXEC(name())" in a child context whose variables "guids" and "thumb_size" the
		/// script fills in. Only the dictionary values are read, not the keys. Each value is
		/// converted to a string and split on commas, and empty pieces are dropped. For example,
		/// the values "a,b" and "c" give [a, b, c].
		/// </summary>
		private async Task<ExpressionBasedGuids> _getGuidsFromEvaluatedExpressionAsync(IExpressionContext parent_context, string function_name)
		{
			var guids_expr = ExpressionParser.Parse(parent_context, "EXEC(" + function_name + "())");
			var rule_context = parent_context.CreateNewContext(new ExpressionSource { ClassName = nameof(FilesByGuidService_Valteria), MethodName = nameof(_getGuidsFromEvaluatedExpressionAsync), Description = "Get GUIDs of files and shop_assets that need to be downloaded by evaluating expressions" });
			// The script needs an existing dictionary to add its entries to; it is reset to empty
			// for each evaluation.
			rule_context.SetVariable("guids", new ExpressionDictionary());
			rule_context.SetVariable("thumb_size", "");
			await ExpressionInterpreter.EvaluateExpressionAsync(rule_context, guids_expr);
			var guids = ExpressionHelper.ToDictionary(rule_context.GetVariable("guids"));
			Log.Debug($"get guids for download via expression calling function '{function_name}' ({guids_expr}): result = {guids.Join(",")}");
			return new ExpressionBasedGuids
			{
				Guids = guids.Select(e => ExpressionHelper.ToString(e.Item2)).SelectMany(e => e.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToImmutableArray(),
				ThumbSize = (int)ExpressionHelper.ToLong(rule_context.GetVariable("thumb_size")),
			};
		}

		/// <summary>
		/// Reads the debug-logging setting, or creates it as false, stored persistently with
		/// database-server priority. In the background this is skipped and DEBUG keeps its default
		/// of false.
		/// </summary>
		protected override void Load()
		{
			if (Platform.IsForeground)
			{
				DEBUG = (bool)_wrapper.Settings().GetOrEnsureExists((SettingsKey)"log.sync.download.files.enabled", () => (SettingsValue)false, new SettingsStorageParameters { Priority = SettingsPriority.DatabaseServer, Storage = SettingsStorage.Persistent, Differentiated = new[] { DifferentiatedParameters.MachineIdentifierToNotDifferentiate } });
			}
		}

		/// <summary>
		/// Runs in a fixed order: the script rules, then the reference tables, then the settings
		/// write, then file downloads, then shop-asset downloads. Each cancellation check returns
		/// Skipped right away and leaves the child loggers unfinished. Download errors are caught
		/// inside the helpers, so the result is Success even if some groups failed.
		/// </summary>
		public async Task<SyncStepAttemptResult> DownloadFilesAsync(Server server, SyncLoggerCollection logger, SyncProcessCancellation cancellation, BaseSyncDiagnostics diag)
		{
			if (Platform.IsForeground == false)
			{
				diag.Warning("skip downloading files in background.");
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			logger.GetWindowContext();
			var database = Database.Of(_wrapper);
			var conn = database.GetPersistentConnection();

			// Holds GUIDs from every script rule, whether file or shop asset. The table pass uses
			// it to filter both kinds, no matter which type the script was for.
			var guids_from_rules = new HashSet<string>();
			var guids_grouped_file = new Dictionary<int, ImmutableArray<string>>();
			var guids_grouped_shop_asset = new Dictionary<int, ImmutableArray<string>>();
			object guids_grouped_lock = new object();

			// Appends to the group for thumb_size and creates an empty group first if needed.
			// AddRange keeps duplicates. For example, a GUID found in two columns that both have
			// size 100 appears twice in group 100.
			void _addToGuidsGrouped(Type file_table_type, ImmutableArray<string> guids, int thumb_size)
			{
				lock (guids_grouped_lock)
				{
					if (file_table_type == typeof(ShopAssetModel))
					{
						if (!guids_grouped_shop_asset.ContainsKey(thumb_size))
						{
							guids_grouped_shop_asset[thumb_size] = ImmutableArray<string>.Empty;
						}
						guids_grouped_shop_asset[thumb_size] = guids_grouped_shop_asset[thumb_size].AddRange(guids);
					}
					else
					{
						if (!guids_grouped_file.ContainsKey(thumb_size))
						{
							guids_grouped_file[thumb_size] = ImmutableArray<string>.Empty;
						}
						guids_grouped_file[thumb_size] = guids_grouped_file[thumb_size].AddRange(guids);

					}

				}
			}

			// Created before collection starts and shared by every download group of their kind;
			// each is finished once after its loop.
			var logger_download_files = logger.CreateChild(20);
			var logger_download_shop_assets = logger.CreateChild(20);

			foreach (var (file_table_type, reference_table_type, reference_column_name, get_guids_from_expression) in _getRules())
			{
				var logger_current = logger.CreateChild(1);
				if (cancellation.IsCancelled())
				{
					return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
				}

				diag.AddChild(out SyncTaskDiagnostics d);
				d.Title = $"Collect file GUIDs from expression: '{reference_column_name}'";
				using (d.TrackNetTime())
				{
					// The rules are awaited one at a time, so a slow script delays all the steps
					// after it.
					var guids = await get_guids_from_expression();

					guids_from_rules.UnionWith(guids.Guids);
					Log.Debug($"download files/shop_assets: table = '{reference_table_type.Name}', expression description = '{reference_column_name}' => {guids.Guids.Join(",")}");
					_addToGuidsGrouped(file_table_type, guids.Guids, guids.ThumbSize);
					logger_current.Finish();
				}
			}

			foreach (var (file_table_type, reference_table_type, reference_column_name, thumb_size) in _tables)
			{
				var logger_current = logger.CreateChild(1);
				if (cancellation.IsCancelled())
				{
					return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
				}

				diag.AddChild(out SyncTaskDiagnostics d);
				d.Title = $"Collect file GUIDs from table: '{reference_table_type}'";
				using (d.TrackNetTime())
				{
					Log.Debug($"download files/shop_assets: table = '{reference_table_type.Name}'");
					// DistinctValues is lazy; ToImmutableArray runs the query here, after script
					// GUIDs have been removed.
					_addToGuidsGrouped(file_table_type, DistinctValues(conn, reference_table_type, reference_column_name, server).Where(c => guids_from_rules.Contains(c) == false).ToImmutableArray(), thumb_size);
					logger_current.Finish();
				}
			}

			// Saves every collected GUID across all thumb sizes as a quoted comma list; duplicates
			// from several groups stay in the list.
			_wrapper.Settings().Set((SettingsKey)"file.guids.sql", (SettingsValue)_joinGuidsForSql(guids_grouped_file.Values.SelectMany(s => s)));
			_wrapper.Settings().Set((SettingsKey)"shop_asset.guids.sql", (SettingsValue)_joinGuidsForSql(guids_grouped_shop_asset.Values.SelectMany(s => s)));

			// Download files.
			foreach (var (thumb_size, guids) in guids_grouped_file)
			{
				if (cancellation.IsCancelled())
				{
					return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
				}
				// A table with no matching values still creates an empty group, which is skipped
				// here.
				if (guids.Length == 0)
				{
					continue;
				}
				diag.AddChild(out SyncTaskDiagnostics d);
				d.Title = $"Ensure that there are '{guids.Length}' files with thumb size '{thumb_size}'";
				using (d.TrackNetTime())
				{
					await _downloadFilesAsync(server, logger_download_files, cancellation, d, guids, thumb_size);
				}
			}
			logger_download_files.Finish();

			// Download shop_assets.
			foreach (var (thumb_size, guids) in guids_grouped_shop_asset)
			{
				if (cancellation.IsCancelled())
				{
					return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
				}
				if (guids.Length == 0)
				{
					continue;
				}
				diag.AddChild(out SyncTaskDiagnostics d);
				d.Title = $"Ensure that there are '{guids.Length}' shop assets with thumb size '{thumb_size}'";
				using (d.TrackNetTime())
				{
					await _downloadShopAssetsAsync(server, logger_download_shop_assets, cancellation, d, guids, thumb_size);
				}
			}
			logger_download_shop_assets.Finish();

			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Success);
		}

		/// <summary>
		/// Wraps each value in double quotes and puts commas between them: [x, y] gives "x","y",
		/// and no values give an empty string.
		/// </summary>
		private string _joinGuidsForSql(IEnumerable<string> values)
		{
			var sb = new StringBuilder();
			var delim = "";
			foreach (var value in values)
			{
				sb.Append(delim);
				sb.Append("\"");
				sb.Append(value);
				sb.Append("\"");
				delim = ",";
			}
			return sb.ToString();
		}

		/// <summary>
		/// Passes the GUIDs as the shop-asset list with an empty file list. Any exception is logged
		/// and swallowed, so the remaining groups still run.
		/// </summary>
		private async Task _downloadShopAssetsAsync(Server server, SyncLogger logger, SyncProcessCancellation cancellation, BaseSyncDiagnostics diag, ImmutableArray<string> shop_asset_guids, int thumb_size)
		{
			if (DEBUG)
			{
				Log.Debug($"_downloadShopAssetsAsync: {shop_asset_guids.Join(",")}");
			}
			try
			{
				await new SyncService_DownloadFileByGuid(logger.GetWindowContext(), server, cancellation, logger, ImmutableArray<string>.Empty, shop_asset_guids, thumb_size).ExecuteAsync(diag);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		/// <summary>
		/// Mirror of _downloadShopAssetsAsync, with the GUIDs in the file list and an empty
		/// shop-asset list.
		/// </summary>
		private async Task _downloadFilesAsync(Server server, SyncLogger logger, SyncProcessCancellation cancellation, BaseSyncDiagnostics diag, ImmutableArray<string> file_guids, int thumb_size)
		{
			if (DEBUG)
			{
				Log.Debug($"_downloadFilesAsync: {file_guids.Join(",")}");
			}
			try
			{
				await new SyncService_DownloadFileByGuid(logger.GetWindowContext(), server, cancellation, logger, file_guids, ImmutableArray<string>.Empty, thumb_size).ExecuteAsync(diag);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		/// <summary>
		/// The table and column names are put into the SQL text; only the server id is bound as a
		/// parameter. Only rows with in_app = 1 for that server are read. Values are trimmed, and
		/// null or empty ones are dropped after the query. The query runs each time the result is
		/// enumerated.
		/// </summary>
		public static IEnumerable<string> DistinctValues(DatabaseConnection connection, Type tableType, string columnName, Server server)
		{
			return connection.Query<JustOneColumn>("SELECT DISTINCT a." + columnName + " AS col1 FROM " + Tables.GetTableName(tableType) + " AS a WHERE a.server_id = ? and in_app = 1 ", server.ServerId).Select(x => x.col1?.Trim()).Where(c => !string.IsNullOrEmpty(c));
		}

		/// <summary>
		/// Lists, for each server and each static table entry, the distinct GUIDs referenced there.
		/// Script rules are not included, and no thumb size is reported.
		/// </summary>
		ImmutableArray<DiskUsageOfTable> IFilesByGuidService.GetDiskUsage()
		{
			var list = new List<DiskUsageOfTable>();
			var connection = Database.Of(this._wrapper).GetPersistentConnection();
			foreach (var server in this._wrapper.Get<ServerService>().GetAll())
			{
				foreach (var (fileTableType, referenceTableType, referenceColumnName, _) in _tables)
				{
					var DistinctGuids = DistinctValues(connection, referenceTableType, referenceColumnName, server).ToImmutableArray();
					list.Add(new DiskUsageOfTable
					{
						Server = server,
						FileTableType = fileTableType,
						ReferenceTableType = referenceTableType,
						ReferenceColumnName = referenceColumnName,
						FileGuids = DistinctGuids,
					});
				}
			}
			return list.ToImmutableArray();
		}

		/// <summary>
		/// The result of one script rule: the split GUID list and the thumb size taken from the
		/// script's "thumb_size" variable.
		/// </summary>
		public struct ExpressionBasedGuids
		{
			public ImmutableArray<string> Guids;
			public int ThumbSize;
		}

		/// <summary>
		/// Receives the single "col1" alias that DistinctValues selects.
		/// </summary>
		public class JustOneColumn
		{
			[Column("col1")]
			public string col1 { get; set; }
		}
	}
}
