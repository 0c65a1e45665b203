using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A layout that lays floating action buttons over its content; scroll views find it among
    /// their parents to put their scrollbar padding around the buttons.
    /// </summary>
    public abstract class FloatingActionButtonContainerBase : Layout<View>
    {
    }
}
