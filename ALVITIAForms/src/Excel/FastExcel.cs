using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace ALVITIA.Excel
{
    /// <summary>
    /// Reads an Excel workbook (.xlsx): its worksheets by name and, once read, their rows and
    /// cells. Only reading is offered.
    /// </summary>
    public sealed class FastExcel : IDisposable
    {
        internal static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace _relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace _package_relationships = "http://schemas.openxmlformats.org/package/2006/relationships";

        private readonly ZipArchive _archive;

        public FastExcel(FileInfo file, bool readOnly = true)
        {
            if (!readOnly)
            {
                throw new NotSupportedException("Workbooks are opened for reading only.");
            }
            _archive = ZipFile.OpenRead(file.FullName);
            SharedStrings = _load("xl/sharedStrings.xml")?.Root?.Elements(Main + "si")
                .Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value)))
                .ToArray() ?? Array.Empty<string>();

            var targets = _load("xl/_rels/workbook.xml.rels")?.Root?.Elements(_package_relationships + "Relationship")
                .ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target")) ?? new System.Collections.Generic.Dictionary<string, string>();
            var workbook = _load("xl/workbook.xml") ?? throw new ExcelException("Not an Excel workbook: " + file.Name);
            Worksheets = workbook.Root.Descendants(Main + "sheet")
                .Select(s => new Worksheet(this, (string)s.Attribute("name"), _entryName(targets.TryGetValue((string)s.Attribute(_relationships + "id") ?? string.Empty, out var target) ? target : null)))
                .ToArray();
        }

        public Worksheet[] Worksheets { get; }

        internal string[] SharedStrings { get; }

        internal XDocument Load(string entry_name) => entry_name == null ? null : _load(entry_name);

        private XDocument _load(string entry_name)
        {
            var entry = _archive.GetEntry(entry_name);
            if (entry == null)
            {
                return null;
            }
            using (var stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Relationship targets are relative to xl/ ("worksheets/sheet1.xml") or absolute
        /// ("/xl/worksheets/sheet1.xml").
        /// </summary>
        private static string _entryName(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }
            return target.StartsWith("/") ? target.Substring(1) : "xl/" + target;
        }

        public void Dispose() => _archive.Dispose();
    }
}
