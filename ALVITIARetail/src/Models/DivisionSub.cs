/*
 * Holds one sub-division as an immutable value linked to a parent Division by parent_id. The chain
 * runs from DivisionSub to Division through GetDivision, then on to DivisionCluster through
 * GetDivisionCluster. Each step asks a list service from the wrapper for the row by id and server.
 * Equality ignores the title, server and parent.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;

namespace ALVITIA.Models
{
    public readonly partial struct DivisionSub : IEquatable<DivisionSub>, IComparable<DivisionSub>
    {
        public readonly Wrapper Wrapper;
        public readonly ServerIdentifier server_id;
        public readonly RowIdentifier division_sub_id;
        public readonly string division_sub_title;
        public readonly RowIdentifier parent_id;

        public Division GetDivision()
        {
            return Wrapper.Get<ListDivisionService>().Get(parent_id, server_id);
        }

        /// <summary>
        /// parent_id defaults to RowIdentifier.Zero, so a sub built without a parent still passes
        /// that value on to GetDivision.
        /// </summary>
        public DivisionSub(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier division_sub_id, string division_sub_title, RowIdentifier parent_id = RowIdentifier.Zero)
        {
            this.Wrapper = wrapper;
            this.server_id = server_id;
            this.division_sub_id = division_sub_id;
            this.division_sub_title = division_sub_title;
            this.parent_id = parent_id;
        }

        public Option ToOption()
        {
            return Option.From((OptionKey)division_sub_id, division_sub_title);
        }

        public override string ToString()
        {
            return division_sub_title;
        }

        public bool Equals(DivisionSub other)
        {
            return this.division_sub_id == other.division_sub_id;
        }

        public override bool Equals(object obj)
        {
            return ((obj is DivisionSub) && (this.division_sub_id == ((DivisionSub)obj).division_sub_id));
        }

        /// <summary>
        /// Both operators go through Equals, so a == b and !(a != b) always agree.
        /// </summary>
        public static bool operator ==(DivisionSub left, DivisionSub right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DivisionSub left, DivisionSub right)
        {
            return !left.Equals(right);
        }
    }
}
