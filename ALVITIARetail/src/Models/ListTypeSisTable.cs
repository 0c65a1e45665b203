/*
 * Registers the two string columns of list_type_sis for ListTypeSisModel, neither flagged for
 * indexing.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;


namespace ALVITIA.Models
{
    public sealed class ListTypeSisTable : Table
	{
        public ListTypeSisTable() : base( "list_type_sis", typeof(ListTypeSisModel) )
		{
			AddMapping("type_sis_name", typeof(string));
			AddMapping("type_sis_type", typeof(string));

        }
    }
}
