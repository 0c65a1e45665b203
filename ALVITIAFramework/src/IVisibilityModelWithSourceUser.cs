using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A visibility rule whose source conditions describe the user it applies to.
    /// </summary>
    public interface IVisibilityModelWithSourceUser : IVisibilityModel
    {
        VisibilityValue source_user_company { get; }

        VisibilityValue source_user_role { get; }

        VisibilityValue source_user_name { get; }

        VisibilityValue source_division_id { get; }

        VisibilityValue source_division_cluster_id { get; }

        VisibilityValue source_division_sub_id { get; }
    }
}
