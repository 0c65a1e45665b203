/*
 * Holds the current ACL group ids as an immutable array. Callers can read the whole array or its
 * first element, and can replace it wholesale.
 */
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;

namespace ALVITIA.Framework
{
    public class DatabaseAclService : BaseService
    {

		/// <summary>
		/// Starts as a one-element array holding 0, so both getters return a value before any set.
		/// </summary>
		private ImmutableArray<int> _current_acl_group_ids = ImmutableArray.ToImmutableArray<int>(new int[1]);


        public int GetCurrentAclGroupId() => _current_acl_group_ids.FirstOrDefault();

        public ImmutableArray<int> GetCurrentAclGroupIds() => _current_acl_group_ids;


        public void SetCurrentAclGroupIds(System.Collections.Generic.IEnumerable<int> acl_group_ids)
        {
            // A null argument is ignored and the previous ids stay; an empty sequence is accepted
            // and makes GetCurrentAclGroupId return 0.
            if (acl_group_ids == null)
            {
                return;
            }

            _current_acl_group_ids = ImmutableArray.ToImmutableArray(acl_group_ids);
        }
    }
}
