/*
 * Two plain property holders describe worksheets: one carries a name, sheet id and the sheet id to
 * insert after, the other a sheet's current index, id and name.
 */
using System.IO.Compression;
using ALVITIA.Exceptions;
using ALVITIA.Serialization;
using Newtonsoft.Json;

namespace ALVITIA.Excel
{
    /// <summary>
    /// Internal, so only code in this assembly can create these settings.
    /// </summary>
    internal class WorksheetAddSettings
    {
        public WorksheetAddSettings()
        {

        }
        public string Name { get; set; }
        public int SheetId { get; set; }
        public int InsertAfterSheetId { get; set; }
    }


    public class WorksheetProperties
    {
        public WorksheetProperties()
        {

        }
        public int CurrentIndex { get; set; }
        public int SheetId { get; set; }
        public string Name { get; set; }
    }
}
