/*
 * Represents the link between one operation and one shop in a rollout and keeps the row's
 * identifiers. Initialize resolves the linked RolloutShop and RolloutOperation by those
 * identifiers, and leaves either one null when no match exists.
 */
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Retail.Tourplanner.Algorithm;

namespace ALVITIA.Models
{
    public sealed class RolloutOperationShop : RolloutObject
    {
        private readonly OperationShopModel _row;

        public readonly OperationShopIdentifier id;
        public readonly ServerIdentifier server_id;
        public readonly OperationIdentifier operation_id;
        public readonly ShopIdentifier shop_id;

        public RolloutShop Shop;
        public RolloutOperation Operation;

        internal RolloutOperationShop(OperationShopModel operation_shop, Rollout rollout) : base(rollout)
        {
            _row = operation_shop ?? throw new System.ArgumentNullException(nameof(operation_shop));
            id = operation_shop.id;
            server_id = operation_shop.server_id;
            operation_id = operation_shop.operation_shop_operation_id;
            shop_id = operation_shop.operation_shop_shop_id;
        }

        internal void Initialize(ImmutableArray<RolloutShop> shops, ImmutableArray<RolloutOperation> operations, ImmutableArray<RolloutOperationShop> operation_shops)
        {
            // MatchesRolloutTeam reads Operation, so it needs Initialize to have run and found the
            // operation.
            Shop = shops.FirstOrDefault(s => s.shop_id == shop_id);
            Operation = operations.FirstOrDefault(s => s.id == operation_id);
        }

        public bool MatchesRolloutTeam(RolloutTeam team)
        {
            return Operation.MatchesRolloutTeam(team);
        }

        /// <summary>
        /// Every event is ignored, so changes to linked objects do not bump this object's change
        /// counter.
        /// </summary>
        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }
    }
}
