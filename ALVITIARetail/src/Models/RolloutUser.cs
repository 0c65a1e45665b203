/*
 * Holds a fixed snapshot of one UserModel row for use inside a Rollout, and ignores rollout
 * special events.
 */
using System;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Exceptions;
using ALVITIA.Services;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class RolloutUser : RolloutObject
    {
        private readonly UserModel _row;
        public readonly UserIdentifier id;
        public readonly ServerIdentifier server_id;
        public readonly String guid;
        public readonly String user_name;
        public readonly String user_first;
        public readonly String user_last;
        /// <summary>
        /// Fields are copied once here, so reassigning fields on the UserModel later does not
        /// change this object; the row id is cast to UserIdentifier.
        /// </summary>
        internal RolloutUser(UserModel user, Rollout rollout) : base(rollout)
        {
            _row = user ?? throw new ArgumentNullException(nameof(user));
            id = (UserIdentifier)user.id;
            server_id = user.server_id;
            guid = user.guid;
            user_name = user.user_name;
            user_first = user.user_first;
            user_last = user.user_last;
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }
      
    }
}
