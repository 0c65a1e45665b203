using ALVITIA.DatabaseSchema;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Creates lookup helpers for a row or a table service, in their wrapper.
    /// </summary>
    public interface ITableLookupService
    {
        ITableLookupHelper CreateLookupHelper(IModel that);

        ITableLookupHelper CreateLookupHelper(BaseTableService that);
    }
}
