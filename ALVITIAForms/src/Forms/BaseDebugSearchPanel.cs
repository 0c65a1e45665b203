using ALVITIA.Exceptions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// Base class of the debug search panel.
  /// </summary>
  public abstract class BaseDebugSearchPanel : Grid
  {
    /// <summary>
    /// Shared by all instances and windows because it is static.
    /// </summary>
    public static long DebugSearchCount = 0;

    /// <summary>
    /// Callers invoke this after the page or settings change so the panel can show or hide itself.
    /// </summary>
    public abstract void UpdateVisibility();
  }
}
