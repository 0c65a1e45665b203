using System.Threading.Tasks;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A control that shows and edits one form field. The form first initializes it (after
    /// construction), then loads its value; after the form's rules have run it may react to their
    /// results. A control may ask for a fixed width of its data cell (null: the default).
    /// </summary>
    public interface IFormDataControl
    {
        Task InitializeAsync();
        Task LoadAsync();
        Task AfterAppliedRulesAsync();
        int? GetDataCellWidth();
    }
}
