/*
 * Treats a user as a merchandiser only when both the company and the role match one of the listed
 * values.
 */
using ALVITIA.Models;

namespace ALVITIA.Retail.Tourplanner
{
    public static class UserExtensions
    {
        public static bool IsMerchandiser(
            this UserModel u) =>
            u.user_company.IsAny("DFD", "DIALOGFELD") &&
            u.user_role.IsAny("adm", "merchandiser", "amm");
    }
}
