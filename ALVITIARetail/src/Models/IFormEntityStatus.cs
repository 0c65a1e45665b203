using ALVITIA.Expressions;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A status a form entity can be in, with its type and read and write rules.
    /// </summary>
    public interface IFormEntityStatus
    {
        RowIdentifier form_entity_status_id { get; }

        IFormEntityType GetEntityType();
        ALVITIA.DatabaseSchema.Table Table { get; }

        IExpression GetReadRule();
        IExpression GetWriteRule();
    }
}
