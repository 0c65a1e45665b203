/*
 * Defines settings keys for the expression playground, the expression debug level and error
 * tracking, and builds per-module, per-server keys for script names.
 */
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionSettings : BaseService
    {
        public static readonly SettingsKey PlaygroundEnabled = (SettingsKey)"expression.playgound.enabled";

        public static readonly SettingsKey PlaygroundCode = (SettingsKey)"expression.playgound.code";

        public static readonly SettingsKey DebugLevel = (SettingsKey)"debug.expression";

        public static readonly SettingsKey ErrorCount = (SettingsKey)"debug.expression.errors.count";

        public static readonly SettingsKey ErrorLastTimestamp = (SettingsKey)"debug.expression.errors.lasttimestamp";

        public static SettingsKey ScriptNamesOfServer(string expression_module, ServerIdentifier server_id)
        {
            // The key embeds the module name and the server id's string form verbatim, so each
            // pair of module and server gets its own key.
            return (SettingsKey)$"expression.scripts.module_{expression_module}.server_{server_id}";
        }
    }
}
