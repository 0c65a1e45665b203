/*
 * A one-cell Grid that holds a DesktopTabControl for one RolloutShop and exposes the owning
 * RolloutView and the shop read-only. The tab control is created empty here and fills the whole
 * view.
 */
using Xamarin.Forms;

using ALVITIA.Models;
using ALVITIA.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
  {
  public sealed class ShopDialogView : Grid

    {
    private readonly IWindowContext      _window_context;
    private readonly DesktopTabControl   _tabcontrol;

    private readonly RolloutView         _parent;
    private readonly RolloutShop         _shop;

    public RolloutView RolloutView
      {
      get { return _parent; } 
      }

    public RolloutShop Shop
      {
      get { return _shop; }
      }


    public ShopDialogView (IWindowContext window_context, RolloutView parent, RolloutShop shop)

      {
      _window_context = window_context;
      _parent         = parent;
      _shop           = shop;


      RowSpacing      = 0;
      // With a single star row and a single star column, the only cell takes all the available
      // space. The weight 5 has no effect because no other column shares the width.
      RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

      ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (5, GridUnitType.Star) });


      _tabcontrol       = new DesktopTabControl (_window_context);

      Grid.SetRow (_tabcontrol, 0);
      Grid.SetColumn (_tabcontrol, 0);

      Children.Add (_tabcontrol);
      }
    }
  }
