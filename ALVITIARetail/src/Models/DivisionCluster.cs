/*
 * Holds one division cluster as an immutable value carrying its server, id, key and title; it is
 * the value that Division.GetDivisionCluster returns. ToOption and ToString show the title, while
 * equality and both operators compare only division_cluster_id. It has no parent field of its own.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;

namespace ALVITIA.Models
{
    public readonly partial struct DivisionCluster : IEquatable<DivisionCluster>, IComparable<DivisionCluster>
    {
        public readonly Wrapper Wrapper;
        public readonly ServerIdentifier server_id;
        public readonly RowIdentifier division_cluster_id;
        public readonly string division_cluster_key;
        public readonly string division_cluster_title;

        public DivisionCluster(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier division_cluster_id, string division_cluster_key, string division_cluster_title)
        {
            this.Wrapper = wrapper;
            this.server_id = server_id;
            this.division_cluster_id = division_cluster_id;
            this.division_cluster_key = division_cluster_key;
            this.division_cluster_title = division_cluster_title;
        }

        /// <summary>
        /// The option's key is the cluster id cast to OptionKey and its label is the title;
        /// division_cluster_key is not used here.
        /// </summary>
        public Option ToOption()
        {
            return Option.From((OptionKey)division_cluster_id, division_cluster_title);
        }

        public override string ToString()
        {
            return division_cluster_title;
        }

        public bool Equals(DivisionCluster other)
        {
            return this.division_cluster_id == other.division_cluster_id;
        }

        public override bool Equals(object obj)
        {
            // A boxed value of any other type, or null, fails the type test and returns false
            // before any id is read.
            return ((obj is DivisionCluster) && (this.division_cluster_id == ((DivisionCluster)obj).division_cluster_id));
        }

        public static bool operator ==(DivisionCluster left, DivisionCluster right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DivisionCluster left, DivisionCluster right)
        {
            return !left.Equals(right);
        }
    }
}
