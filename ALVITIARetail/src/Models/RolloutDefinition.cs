/*
 * Gathers the wrapper, the adapter source from the group's service and the server for one
 * operation group, and checks each for null before storing it. Extension methods build tab tags
 * and display names from the server's tenant and the group. The constructor reads all three values
 * through the group, so a null group fails on the first check.
 */
using System;

using ALVITIA.Framework;
using ALVITIA.Retail.Adapters;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class RolloutDefinition
    {
        public readonly Wrapper Wrapper;
        public readonly AdapterSource Source;
        public readonly Server Server;
        public readonly OperationGroupModel OperationGroup;

        public RolloutDefinition(OperationGroupModel operation_group)
        {
            Wrapper w = operation_group?.Wrapper;
            if (w == null) {
                throw new ArgumentNullException(nameof(Wrapper));
            }
            Wrapper = w;

            AdapterSource source = operation_group?.GetService().Source;
            if (source == null) {
                throw new ArgumentNullException(nameof(Source));
            }
            Source = source;

            Server server = operation_group?.GetServer();
            if (server == null) {
                throw new ArgumentNullException(nameof(Server));
            }
            Server = server;

            OperationGroup = operation_group ?? throw new ArgumentNullException(nameof(operation_group));
        }
    }

    public static class RolloutDefinitionExtensions
    {
        public static string MakeTabTag(this RolloutDefinition definition)
        {
            // The tag joins the tenant name and the group id with an underscore, e.g. tenant
            // "north" and id 7 give "north_7".
            return string.Format("{0}_{1}", definition.Server.TenantName, definition.OperationGroup.id);
        }

        public static string MakeRolloutName(this RolloutDefinition definition)
        {
            return definition.Server.TenantDisplayName + ": " + definition.OperationGroup.operation_group_name;
        }

        public static string MakeTabHeader(this RolloutDefinition definition)
        {
            // Builds the same text as MakeRolloutName.
            return definition.Server.TenantDisplayName + ": " + definition.OperationGroup.operation_group_name;
        }
    }
}
