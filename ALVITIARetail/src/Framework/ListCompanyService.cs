/*
 * Exposes the AbstractService operations for ListCompanyModel without adding members.
 */
using System.Collections.Immutable;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class ListCompanyService : AbstractService<ListCompanyModel>
    {
    }
}
