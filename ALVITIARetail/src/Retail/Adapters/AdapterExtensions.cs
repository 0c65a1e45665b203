/*
 * Attaches an adapter service to a model under a single property key and reads it back, so rows
 * save through their owning service.
 */
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Retail.Adapters.Storage;

namespace ALVITIA.Retail.Adapters
{
  public static class AdapterExtensions
  {
    public static AdapterService? GetService(this Model model) =>
      model.GetPropertyValue<AdapterService?>("tourplanner_model_source", null);

    public static void SetService(this Model model, AdapterService? value) =>
      model.SetPropertyValue("tourplanner_model_source", value);

    /// <summary>
    /// Without an attached service the failure is logged and nothing is saved; otherwise Update
    /// gets the row.
    /// </summary>
    internal static void Save(Model row)
    {
      var service = row.GetService();
      if (service is null)
      {
        Log.Fatal($"Failed to save to web, no service is set on {row}!");
        return;
      }

      service.Update(row);
    }

    internal static bool IsAdapterRow(Model row) => row.GetService() is not null;
  }
}
