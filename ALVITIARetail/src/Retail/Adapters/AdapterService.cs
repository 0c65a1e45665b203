/*
 * Base for adapters that bind a model table type to an adapter source. The constructor resolves
 * the table's name, its column property names and its wrapper and service names once, and keeps
 * them in read-only fields. Subclasses implement Update, which AdapterExtensions.Save calls for a
 * row.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Network.Http;
using Newtonsoft.Json;
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Expressions;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Adapters.Storage;
using ALVITIA.App.Framework;
using ALVITIA.Compression;
using System.IO.Compression;

namespace ALVITIA.Retail.Adapters
{
  public abstract class AdapterService
  {
    protected readonly AdapterSource _source;
    readonly string _table_name;
    readonly string _wrapper_name;
    readonly string _service_name;
    readonly ImmutableArray<string> _table_columns;

    public AdapterSource Source => _source;
    public string TableName => _table_name;
    public string WrapperName => _wrapper_name;
    public string ServiceName => _service_name;
    public ImmutableArray<string> TableColumns => _table_columns;

    public abstract Model? Update(Model row);

    protected AdapterService(AdapterSource source, Type type_app_table)
    {
      _source = source;

      (_table_name, _wrapper_name, _service_name, _table_columns) = _getMetadata(type_app_table);
    }

    /// <summary>
    /// If no table metadata exists, the failure is logged and default is returned. That leaves the
    /// names null and the column array in its default state, on which Length and enumeration throw.
    /// </summary>
    static (string table_name, string wrapper_name, string service_name, ImmutableArray<string> table_columns) _getMetadata(Type type_app_table)
    {
      var table = Tables.GetTable(type_app_table);

      if (table is null)
      {
        Log.Fatal($"No metadata found for table: {type_app_table}");
        return default;
      }

      var table_name = table.TableName;
      // Column names follow the order of table.Columns.Values.
      var table_columns = table.Columns.Values.Select(m => m.PropertyName).ToImmutableArray();
      var (wrapper_name, service_name) = Tables.GetZendInfo(type_app_table);

      return (table_name, wrapper_name, service_name, table_columns);
    }
  }
}
