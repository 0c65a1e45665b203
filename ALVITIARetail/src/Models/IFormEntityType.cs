using ALVITIA.Expressions;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// The type of a form entity (a ticket or request issue type) with its read and write rules.
    /// </summary>
    public interface IFormEntityType
    {
        RowIdentifier form_entity_type_id { get; }

        ALVITIA.DatabaseSchema.Table Table { get; }

        IExpression GetReadRule();
        IExpression GetWriteRule();
    }
}
