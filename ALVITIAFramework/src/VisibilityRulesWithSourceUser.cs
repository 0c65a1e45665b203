/*
 * Selects, from all rules a derived class supplies, those whose six source conditions all match
 * one user, and keeps them as the rule set the base matchers walk. It also compares another user's
 * permissions with that source user. It builds predicates of the type the matchers take as their
 * permission filter. Each predicate reads a uint flag column of the rule's table.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Framework;

namespace ALVITIA.Framework {
    public abstract class VisibilityRulesWithSourceUser<TVisibilityModel> :
        VisibilityRules<TVisibilityModel, IUser> where TVisibilityModel : Model, IVisibilityModelWithSourceUser {

        protected IUser _source_user { get => _source_model; }

        public VisibilityRulesWithSourceUser(Wrapper wrapper, IUser source_user) : base(wrapper, source_user) { }

        protected abstract IReadOnlyList<TVisibilityModel> _getAllRules();

        /// <summary>
        /// A rule applies only when all six source conditions match; the company condition is
        /// tested against the user's companies.
        /// </summary>
        protected override ImmutableArray<TVisibilityModel> _getRulesThatMatchSource(IUser source_user) {
            var commonRules = _getAllRules();
            return commonRules
                .Where(o => o.source_user_company.Match(source_user.Companies)
                    && o.source_user_role.Match(source_user.Roles)
                    && o.source_user_name.Match(source_user.user_names)
                    && o.source_division_id.Match(source_user.user_division_ids)
                    && o.source_division_cluster_id.Match(source_user.user_division_cluster_ids)
                    && o.source_division_sub_id.Match(source_user.user_division_sub_ids))
                .ToImmutableArray();
        }

        /// <summary>
        /// True when current_user has the same roles, companies, names and division ids as the
        /// source user the rules were selected for; two null users also match.
        /// </summary>
        public bool MatchesSourceUser(IUser current_user) {
            return UsersHaveSamePermissions(_source_user, current_user);
        }

        /// <summary>
        /// Takes the first uint column, in the table's column order, whose property name equals
        /// selector or ends with it; the predicate holds when that column's value is 1, with 0 used
        /// as the default. Returns null when the type has no table or no column qualifies.
        /// </summary>
        public Predicate<TVisibilityModel> CreatePredicateFromSelector(string selector) {
            var table = Tables.GetTable(typeof(TVisibilityModel));
            if (table != null) {
                foreach (var column in table.Columns.Values) {
                    if (column.ClassPropertyType == typeof(uint)
                        && (column.PropertyName == selector || column.PropertyName.EndsWith(selector))) {
                        return v => v.GetPropertyValue(column.PropertyHash, 0u) == 1;
                    }
                }
            }
            return null;
        }
    }
}
