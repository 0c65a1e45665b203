/*
 * Registers the validator table's two string columns; only the title is flagged for indexing,
 * matching the Indexed attribute on the model.
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class ListTypeValidatorTable : ALVITIA.DatabaseSchema.Table
    {
        public ListTypeValidatorTable() : base( "list_type_validator", typeof(ListTypeValidatorModel) )
        {
            AddMapping( "type_validator_regex", typeof(String) );
            AddMapping( "type_validator_title", typeof(String), true );

        }
    }
}
