namespace ALVITIA.Logging
{
    /// <summary>
    /// The extended roles of a user that HASROLE and GETROLES match: the roles, groups and teams
    /// as given, then each company as "company:NAME", each user id as "user_id:N" and each user
    /// name as "user_name:NAME", without blanks or duplicates.
    /// </summary>
    public static class UserRoles
    {
        public static EquatableList<string> GetExtendedRoles(Wrapper wrapper, IEnumerable<string> roles, IEnumerable<string> companies, IEnumerable<long> ids, IEnumerable<string> names)
        {
            return roles
                .Concat(companies.Select(c => "company:" + c))
                .Concat(ids.Where(id => id != 0).Select(id => "user_id:" + id))
                .Concat(names.Select(n => "user_name:" + n))
                .Where(r => !string.IsNullOrWhiteSpace(r) && !r.EndsWith(":"))
                .Distinct()
                .ToEquatableList();
        }
    }
}
