using System.Linq.Expressions;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for PostoolLayoutRuleModel
    /// </summary>
    public sealed class PostoolLayoutRuleService : ALVITIA.Framework.AbstractService<PostoolLayoutRuleModel>
    {
    }
}
