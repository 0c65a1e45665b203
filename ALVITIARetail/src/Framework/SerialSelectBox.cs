/*
 * Puts a SelectBox and up to three square icon buttons (search, barcode, NFC) on one row, with the
 * select box taking whatever width the icons leave. Three flags decide which icons are in
 * Children. Each flag setter calls updateButtons, which adds or removes the matching icon, and
 * LayoutChildren counts the icons from the same flags. The barcode icon opens a scanner and passes
 * on any text that is not EAN-13 through BarcodeScanned. The search icon raises SearchClicked, and
 * the NFC icon only shows a notice on iOS. Validity is stored as the select box's
 * ValidationScope.IsValid value.
 */
using System;
using System.Linq;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Standard.Threading;
using Xamarin.Forms;


namespace ALVITIA.Framework
{
public class SerialSelectBox : Layout<View>
{
    protected readonly IWindowContext _window_context;

    public SerialSelectBox(IWindowContext window_context)
    {
        _window_context = window_context;

        this.SelectBox = new SelectBox(window_context)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        // The 36 here does not fix the drawn size: LayoutChildren sizes each icon to a square as
        // tall as the row.
        this.IconNfc     = new IconButton(window_context, true) { SizeRequest = 36 };
        this.IconBarcode = new IconButton(window_context, true) { SizeRequest = 36, Rotation = 90 };
        this.IconSearch  = new IconButton(window_context, true) { SizeRequest = 36 };

        this.IconNfc.FontIcon = AssetsSyvonex.FONT_ICON_NFC_BLACK;
        this.IconNfc.ClickedCommand = new Command(() => _handleIconNfc());
        this.IconNfc.BackgroundColorNormal = AppStyle.PageBackgroundColor;

        this.IconBarcode.FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_ALIGN_LEFT_BLACK;
        this.IconBarcode.Clicked += IconBarcode_Clicked;
        this.IconBarcode.BackgroundColorNormal = AppStyle.PageBackgroundColor;

        this.IconSearch.FontIcon = AssetsSyvonex.FONT_ICON_SEARCH_BLACK;
        this.IconSearch.ClickedCommand = new Command(() => _handleIconSearch());
        this.IconSearch.BackgroundColorNormal = AppStyle.PageBackgroundColor;

        // Child order sets the icon order left to right after the select box, because
        // LayoutChildren places non-select children in Children order.
        this.Children.Add(this.SelectBox);
        this.Children.Add(this.IconSearch);
        this.Children.Add(this.IconBarcode);
        this.Children.Add(this.IconNfc);
        // Runs after all four adds, so the Contains checks see every icon and drop the ones whose
        // flag is off.
        this.updateButtons();
    }

    public SelectBox SelectBox { get; private set; }

    public IconButton IconNfc { get; private set; }

    public IconButton IconBarcode { get; private set; }

    public IconButton IconSearch { get; private set; }

    /// <summary>
    /// Both events start as an empty delegate, so raising them works with no subscribers.
    /// </summary>
    public System.EventHandler<String> BarcodeScanned = delegate { };

    public System.EventHandler<System.EventArgs> SearchClicked = delegate { };

    private bool hasSearchButton;

    /// <summary>
    /// Barcode and NFC buttons are on by default, search is off; the constructor adds all three
    /// and then drops the ones that are off.
    /// </summary>
    private bool hasBarcodeButton = true;

    private bool hasNfcButton = true;

    public bool HasBarcodeButton { get { return hasBarcodeButton; } set
    {
        this.hasBarcodeButton = value;
        this.updateButtons();
        }
    }

    public bool HasNfcButton { get { return hasNfcButton; } set
    {
        this.hasNfcButton = value;
        this.updateButtons();
        }
    }

    public bool HasSearchButton { get { return hasSearchButton; } set
    {
        this.hasSearchButton = value;
        this.updateButtons();
        }
    }

    /// <summary>
    /// Running this again with unchanged flags does nothing. An icon turned off and back on is
    /// appended at the end of Children, so it moves to the right end of the row.
    /// </summary>
    private void updateButtons()
    {
        if (!hasBarcodeButton && this.Children.Contains(IconBarcode))
        {
            this.Children.Remove(IconBarcode);
        }

        if (hasBarcodeButton && !this.Children.Contains(IconBarcode))
        {
            this.Children.Add(IconBarcode);
        }

        if (!hasNfcButton && this.Children.Contains(IconNfc))
        {
            this.Children.Remove(IconNfc);
        }

        if (hasNfcButton && !this.Children.Contains(IconNfc))
        {
            this.Children.Add(IconNfc);
        }

        if (!hasSearchButton && this.Children.Contains(IconSearch))
        {
            this.Children.Remove(IconSearch);
        }

        if (hasSearchButton && !this.Children.Contains(IconSearch))
        {
            this.Children.Add(IconSearch);
        }
    }

    void IconBarcode_Clicked(object sender, System.EventArgs e)
    {
        BarcodeScannerDialog.OpenScanner(_window_context, result => 
        {
            try
            {
                // A null result becomes an empty string, which is still raised through
                // BarcodeScanned.
                var text = result?.Text ?? string.Empty;
                // A valid EAN-13 code is rejected with a message, and BarcodeScanned is not
                // raised.
                if (EAN_13.IsValid(text))
                {
                    Dialogs.OpenMessageBox(_window_context, "#the scanned barcode is ean please scan serial number." );
                    return;
                }

                this.BarcodeScanned?.Invoke(this, text);
            }
            catch (System.Exception ex)
            {
                // Any exception from the check or from subscribers is shown to the user with its
                // text and also logged.
                Dialogs.OpenMessageBox(_window_context, "#barcode scanning failed try again later".Translate() + "\n\n" + ex);
                Log.Error(ex);
            }
                                     }, false, null);
    }

    private void _handleIconNfc()
    {
        // On iOS a message box is shown instead of scanning.
        if (global::Platform.Is(OperatingSystem.iOS))
        {
            Dialogs.OpenMessageBox(_window_context, "NFC", "Das Scannen von NFC-Tags wird auf Apple-Geräten " +
                                   "zur Zeit aufgrund technischer Restriktionen nicht unterstützt. Bitte nutzen " +
                                   "Sie für diese Funktion ein Android-Gerät.");

        }
    }

    private void _handleIconSearch()
    {
        this.SearchClicked?.Invoke(this, EventArgs.Empty);
    }

    public bool IsValid
    {
        get
        {
            // A select box with no stored value counts as valid.
            return Forms.Properties.ValidationScope.IsValid[this.SelectBox] ?? true;
        }

        set
        {
            Forms.Properties.ValidationScope.IsValid[this.SelectBox] = value;
        }
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
        var icon_width = height;
        var icon_height = height;
        // The count comes from the flags, not from the children, and sets the width reserved for
        // icons.
        var number_of_icons = (this.hasBarcodeButton ? 1 : 0) + (hasNfcButton ? 1 : 0) + (hasSearchButton ? 1 : 0);
        var i = 0;
        foreach (var child in this.Children.Where(c => c.IsVisible))
        {
            if (child == this.SelectBox)
            {
                var child_bounds = new Rectangle(
                    0,
                    0,
                    width - ((number_of_icons) * (icon_width + 10)),
                    icon_height);
                child.Layout(child_bounds);
            }
            else
            {
                // Example: width 300, height 36, two icons. The select box gets 300 - 2*46 = 208,
                // icon 0 starts at 300 - 72 - 10 = 218 and icon 1 at 300 - 36 = 264, with 10
                // between them.
                var child_bounds = new Rectangle(
                    width - ((number_of_icons - i) * (icon_width)) - ((number_of_icons - i -1 ) * (10)),
                    0,
                    (icon_width),
                    icon_height);
                child.Layout(child_bounds);
                i++;
            }
        }
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
        // Returns a fixed request regardless of constraints, so the real width comes from the
        // parent layout.
        return new SizeRequest(new Size(50, AppStyle.BaseElementHeight));
    }
}

}
