/*
 * Implements ITableLookupService explicitly, so its methods are reachable only through the
 * interface; each overload returns a new TableLookupHelper built from the Wrapper of the model or
 * table service it is given.
 */
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public class TableLookupService : BaseService, ITableLookupService
	{
        /// <summary>
        /// A null argument throws NullReferenceException when Wrapper is read.
        /// </summary>
        ITableLookupHelper ITableLookupService.CreateLookupHelper(IModel that)
        {
            return new TableLookupHelper(that.Wrapper);
        }

        ITableLookupHelper ITableLookupService.CreateLookupHelper(BaseTableService that)
        {
            return new TableLookupHelper(that.Wrapper);
        }
    }
}
