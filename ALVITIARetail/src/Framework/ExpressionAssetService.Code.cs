using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed partial class ExpressionAssetService
    {
        public class JustCodeColumn
        {
            [ALVITIA.Standard.Attributes.Column("expression_function_code")]
            public string? expression_function_code { get; set; } = null;
        }

        /// <summary>
        /// The code of a script: on each server the most specific module name that has the script
        /// wins (see _expandModuleNames), and the codes of all servers are joined, one per line.
        /// A script nobody defines gives empty code. Results are cached per wrapper.
        /// </summary>
        private string _getCode(ImmutableArray<string> modules, ScriptName script_name)
        {
            var cache = _cached_code_ref.GetValue(_wrapper);
            var key = (modules.Join(","), script_name);
            lock (_cached_code_lock)
            {
                if (cache.TryGetValue(key, out var cached))
                {
                    return cached;
                }
            }

            var connection = Database.Of(_wrapper).GetPersistentConnection(default);
            if (!connection.IsConnected())
            {
                Log.Fatal($"Could not retrieve code of script '{script_name}' because the database is not loaded yet.");
                return string.Empty;
            }

            var codes = new List<string>();
            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                foreach (var module in _expandModuleNames(modules, server))
                {
                    var sql = $"SELECT a.expression_function_code " +
                        $"FROM {Tables.GetTableName(typeof(ExpressionFunctionModel))} AS a " +
                        $"WHERE " +
                        $"a.expression_function_module = ? " +
                        $"and a.expression_function_name = ? " +
                        $"and a.server_id = ? " +
                        $"and in_app = 1 ";

                    var rows = connection.Query<JustCodeColumn>(sql, new object[] { module, script_name.ToString(), server.ServerId })
                        .Select(r => r.expression_function_code)
                        .Where(c => !string.IsNullOrWhiteSpace(c))
                        .ToList();
                    if (rows.Count != 0)
                    {
                        codes.AddRange(rows);
                        break;
                    }
                }
            }

            var code = string.Join("\n", codes);
            lock (_cached_code_lock)
            {
                cache[key] = code;
            }
            return code;
        }
    }
}
