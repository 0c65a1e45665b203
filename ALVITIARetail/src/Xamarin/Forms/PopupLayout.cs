/*
 * Shows at most one popup over the content view, with both placed in one RelativeLayout. Showing a
 * popup first dismisses any current one, adds the new view with position constraints and makes the
 * content ignore input; DismissPopup removes the popup and restores input. The overloads differ
 * only in how the constraints are built: centred, given explicitly, or above or below a presenter
 * view.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace Xamarin.Forms {
  public class PopupLayout : ContentView {
    private View content;
    private View popup;
    private readonly RelativeLayout layout;

    public PopupLayout() {
      base.Content = layout = new RelativeLayout();
    }

    public new View Content {
      get => content;
      set {
        // remove old content
        if (content != null) {
          layout.Children.Remove(content);
        }
        // set & add new content
        content = value;
        // The bounds expression keeps the content the same size and position as this view.
        layout.Children.Add(content, () => this.Bounds);
      }
    }

    public bool IsPopupActive => popup != null;

    public void ShowPopup(View popupView) {
      ShowPopup(popupView,
        xConstraint: Constraint.RelativeToParent((p) => {
          // E.g. Width 400 and WidthRequest 200 give x = 100; with null size constraints the popup
          // keeps its own size.
          return (Width - popup.WidthRequest) / 2;
        }),
        yConstraint: Constraint.RelativeToParent((p) => {
          return (Height - popup.HeightRequest) / 2;
        }),
        widthConstraint: null,
        heightConstraint: null
      );
    }

    public void ShowPopup(View popupView, Constraint xConstraint, Constraint yConstraint, Constraint widthConstraint = null, Constraint heightConstraint = null) {
      DismissPopup();
      popup = popupView;
      this.layout.InputTransparent = false;
      if (content != null) {
        this.content.InputTransparent = true;
      }
      layout.Children.Add(popup, xConstraint, yConstraint, widthConstraint, heightConstraint);
      layout.ForceLayout();
    }

    public enum PopupLocation {
      Top = 0,
      Bottom,
    }

    public void ShowPopup(View popupView, View presenter, PopupLocation location, float paddingX = 0f, float paddingY = 0f) {
      DismissPopup();
      popup = popupView;
      Constraint c_xConstraint = null;
      Constraint c_yConstraint = null;
      switch (location) {
        case PopupLocation.Top:
          c_xConstraint = Constraint.RelativeToParent((parent) => {
            return (presenter.X + (presenter.Width - popup.WidthRequest) / 2);
          });
          c_yConstraint = Constraint.RelativeToParent((parent) => {
            // E.g. parent.Y 0, presenter.Y 300, HeightRequest 80, paddingY 10 give y = 300 - 40 -
            // 10 = 250.
            return (parent.Y + presenter.Y - (popup.HeightRequest / 2) - paddingY);
          });
          break;
        case PopupLocation.Bottom:
          c_xConstraint = Constraint.RelativeToParent((parent) => {
            return (presenter.X + (presenter.Width - popup.WidthRequest) / 2);
          });
          c_yConstraint = Constraint.RelativeToParent((parent) => {
            return (parent.Y + presenter.Y + presenter.Height + paddingY);
          });
          break;
      }
      // The inner call dismisses and reassigns popup again; the constraint lambdas read the popup
      // field at layout time, so they see the new view.
      ShowPopup(popupView, c_xConstraint, c_yConstraint);
    }

    public void DismissPopup() {
      if (popup != null) {
        layout.Children.Remove(popup);
        popup = null;
      }
      this.layout.InputTransparent = false;
      if (content != null) {
        this.content.InputTransparent = false;
      }
    }
  }
}
