/*
 * Holds a staff user row in a rollout and keeps its id, server id and guid. The base constructor
 * registers it with the rollout, and every event it receives is ignored.
 */
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class RolloutStaffUser : RolloutObject
    {
        private readonly StaffUserModel _row;

        public readonly StaffUserIdentifier id;
        public readonly ServerIdentifier server_id;
        public readonly string guid;

        internal RolloutStaffUser(StaffUserModel user, Rollout rollout) : base(rollout)
        {
            _row = user ?? throw new System.ArgumentNullException(nameof(user));
            id = (StaffUserIdentifier)user.id;
            server_id = user.server_id;
            guid = user.guid;
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }
    }
}
