/*
 * Looks up expression script names and code for a set of modules, trying tenant- and
 * subtenant-qualified forms of each module name. GetScriptNames merges the names from every server
 * into a set, so duplicates collapse. The per-server lookup queries the persistent database
 * connection for rows flagged in_app. Each public entry point first passes the modules array
 * through EmptyIfDefault.
 */
using ALVITIA;
using ALVITIA.DatabaseSchema;
using ALVITIA.Diagnostics;
using ALVITIA.Expressions;
using ALVITIA.Expressions.Functions;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.TypeResolution;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;

namespace ALVITIA.Framework
{
    public sealed partial class ExpressionAssetService : BaseService
    {
        /// <summary>
        /// The row shape for queries that read only the function-name column.
        /// </summary>
        public class JustOneColumn
        {
            [Column("expression_function_name")]
            public string? expression_function_name { get; set; } = null;
        }

        private static readonly object _cached_code_lock = new object();
        private static readonly Reference<Dictionary<(string module, ScriptName script_name), string>> _cached_code_ref = Reference.Create((Wrapper w) => new Dictionary<(string module, ScriptName script_name), string>());

        public string GetCode(ImmutableArray<string> modules, ScriptName script_name)
        {
            modules = modules.EmptyIfDefault();

            string code_of_script = _getCode(modules, script_name);

            Log.Debug($"Code for script '{script_name}' is: {code_of_script}");

            return code_of_script;
        }

        public IEnumerable<ScriptName> GetScriptNames(ImmutableArray<string> modules)
        {
            modules = modules.EmptyIfDefault();

            var names = new HashSet<ScriptName>();
            // The HashSet merges names that appear on more than one server or module.
            foreach (var server in _wrapper.Get<ServerService>().GetAll())
                names.AddRange(GetScriptNamesOfServer(modules, server));
            return names;
        }

        public IEnumerable<ScriptName> GetScriptNamesOfServer(ImmutableArray<string> modules, Server server)
        {
            modules = modules.EmptyIfDefault();

            return _getScriptNamesOfServer(modules, server);
        }

        private IEnumerable<ScriptName> _getScriptNamesOfServer(ImmutableArray<string> modules, Server server)
        {
            var connection = Database.Of(_wrapper).GetPersistentConnection(default);
            // Without a connection the lookup logs and returns an empty list instead of querying.
            if (!connection.IsConnected())
            {
                Log.Fatal($"Could not retrieve function names for server because the database is not loaded yet. sevrer = {server}");
                return ImmutableArray<ScriptName>.Empty;
            }

            // The SelectMany chain is deferred, so the per-module queries run only when the caller
            // enumerates the result.
            return _expandModuleNames(modules, server)
                .SelectMany(module =>
                {
                    var sql = $"SELECT DISTINCT a.expression_function_name " +
                        $"FROM {Tables.GetTableName(typeof(ExpressionFunctionModel))} AS a " +
                        $"WHERE " +
                        $"a.expression_function_module = ? " +
                        $"and a.server_id = ? " +
                        $"and in_app = 1 ";

                    // Module and server id are bound as positional parameters; names are trimmed,
                    // and null or empty results are dropped before the cast to ScriptName.
                    return connection.Query<JustOneColumn>(sql, new object[] { module, server.ServerId })
                                     .Select(x => x.expression_function_name?.Trim());
                })
                .Where(c => !string.IsNullOrEmpty(c))
                .Select(s => (ScriptName)s);
        }

        /// <summary>
        /// Yields the most specific names first, across all modules: for module "pos", tenant "t"
        /// and subtenant "s" the order is "pos-t-s", "pos-t", "pos"; without a subtenant it is
        /// "pos-t", "pos".
        /// </summary>
        private IEnumerable<string> _expandModuleNames(IEnumerable<string> modules, Server server)
        {
            if (!string.IsNullOrEmpty(server.SubtenantName))
            {
                foreach (var m in modules)
                    yield return m + "-" + server.TenantName + "-" + server.SubtenantName;
            }

            foreach (var m in modules)
                yield return m + "-" + server.TenantName;

            // A null module becomes an empty string in this last pass.
            foreach (var m in modules)
                yield return m ?? "";
        }
    }
}
