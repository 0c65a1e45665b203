/*
 * Holds one division row as an immutable value tied to a server and, through parent_id, to a
 * cluster. It can look up that cluster through a service taken from the wrapper, and it can turn
 * itself into a form option. Equality and both operators compare only division_id.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;

namespace ALVITIA.Models
{
    public readonly partial struct Division : IEquatable<Division>, IComparable<Division>
    {
        public readonly Wrapper Wrapper;
        public readonly ServerIdentifier server_id;
        public readonly RowIdentifier division_id;
        public readonly string division_title;
        /// <summary>
        /// Id of the owning cluster; it stays RowIdentifier.Zero when the constructor is given no
        /// parent.
        /// </summary>
        public readonly RowIdentifier parent_id;

        /// <summary>
        /// Looks up the parent on every call by passing parent_id and server_id to the cluster list
        /// service; the struct caches nothing.
        /// </summary>
        public DivisionCluster GetDivisionCluster()
        {
            return Wrapper.Get<ListDivisionClusterService>().Get(parent_id, server_id);
        }

        public Division(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier division_id, string division_title, RowIdentifier parent_id = RowIdentifier.Zero)
        {
            this.Wrapper = wrapper;
            this.server_id = server_id;
            this.division_id = division_id;
            this.division_title = division_title;
            this.parent_id = parent_id;
        }

        public Option ToOption()
        {
            return Option.From((OptionKey)division_id, division_title);
        }

        public override string ToString()
        {
            return division_title;
        }

        /// <summary>
        /// Two divisions with the same id but different titles or servers count as equal.
        /// </summary>
        public bool Equals(Division other)
        {
            return this.division_id == other.division_id;
        }

        public override bool Equals(object obj)
        {
            return ((obj is Division) && (this.division_id == ((Division)obj).division_id));
        }

        public static bool operator ==(Division left, Division right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Division left, Division right)
        {
            return !left.Equals(right);
        }
    }
}
