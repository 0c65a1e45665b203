/*
 * Shows a PDF's pages as a vertical, scrollable stack of images, with a signature pad and Cancel,
 * Clear and OK buttons below them, and stores the drawn signature as a queued file linked to a
 * request. Create checks that the PDF path is set and that the file exists before it builds the
 * page. After the page has appeared, the PDF is split and each page image comes back through
 * AddPage. The drawing surface turns scrolling on and off through a static event, which the page
 * subscribes to only while it is on screen. OK saves the drawing and queues the image for the
 * default server; once a file row comes back, it returns to the start page with a toast.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using static ALVITIA.Framework.PdfHelper;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    internal class SmtSignScrollPage : BasePageControl, ISplitListener {

        /// <summary>
        /// Only stores the inputs and builds the layout. The PDF file itself is not read until the
        /// page has appeared.
        /// </summary>
        public SmtSignScrollPage(IWindowContext window_context, SmtRequestModel smt_request, string file_pdf_path) : base(window_context, "Signature") {
            _smt_request = smt_request;
            _file_pdf_path = file_pdf_path;
            
            HasMenuIcon = false;
            HasTimeIcon = false;

            var width = _window_context.GetWindowBounds().Width;
            var height = _window_context.GetWindowBounds().Height;

            // The width subtracts 20 to make up for the 10-unit margin on each side of the outer
            // StackLayout.
            drawingImage = new SmtImageWithTouch() {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 300,
                WidthRequest = width - 20,
            };

            Log.Information("page size: {0}x{1}", width, height);

            // layoutPages starts with exactly three children: the label row, the framed pad and
            // the button row. AddPage relies on that count to put page images above them.
            layoutPages = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Children = {
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new TextControl(window_context) { Text = "Signature:", TextColorNormal = Xamarin.Forms.Color.Black, FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand },
                        },
                    } ,
                    new Frame {
                        Content = drawingImage,
                        HasShadow = true,
                        BorderColor = Color.Black,
                        Padding = new Thickness(0)
                    },
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new TextButton(window_context) { Text = "Cancel", ClickedCommand = new Command(() => _handleCancelClicked()), HeightRequest = 36 },
                            new TextButton(window_context) { Text = "Clear", ClickedCommand = new Command(() => { SmtImageWithTouch.Clear(); }), HeightRequest = 36 },
                            new TextControl(window_context) { Text = "", TextColorNormal = Xamarin.Forms.Color.Black, FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand },
                            new TextButton(window_context) { Text = "OK", ClickedCommand = new Command(() => Tasks.Forget(_handleOkClickedAsync())), HeightRequest = 36 },
                        },
                    },
                },
            };
            
            // The scroll view holds the pages and the pad together. SetScrollingEnabled can make
            // it input-transparent, so strokes drawn on the pad do not scroll the view.
            scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 0, Content = layoutPages };

            Content = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 10,
                Children = {
                    scrollView,
                },
            };
        }

        #region Public
        /// <summary>
        /// Yields a page only for a non-empty path to an existing file. An empty path, a missing
        /// file or an exception from the constructor each lead to a message box, page_out set to
        /// null and a false result.
        /// </summary>
        public static bool Create(IWindowContext window_context, SmtRequestModel smt_request, string file_pdf_path, out SmtSignScrollPage page_out) {
            try {
                if (!string.IsNullOrEmpty(file_pdf_path)) {
                    if (File.Exists(file_pdf_path)) {
                        Log.Debug("file_pdf_path: " + file_pdf_path + " (exists: " + (File.Exists(file_pdf_path) ? "yes" : "no") + ")");
                        page_out = new SmtSignScrollPage(window_context, smt_request, file_pdf_path);
                        return true;
                    }
                    else
                        Dialogs.OpenMessageBox(window_context, "Die PDF-Datei wurde nicht auf dem Gerät gefunden.");
                }
                else
                    Dialogs.OpenMessageBox(window_context, "Die PDF-Datei wurde nicht in der Datenbank gefunden.");
            }
            catch (Exception exc) {
                Dialogs.OpenMessageBox(window_context, exc);
            }
            page_out = null;
            return false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs fire-and-forget from the OK button, so any exception is caught and logged here
        /// instead of reaching the caller.
        /// </summary>
        private async Task _handleOkClickedAsync() {
            try {
                // Save is a static delegate on SmtImageWithTouch and is null-checked before it is
                // called. An empty or whitespace path from it is handled as a failed save.
                if (SmtImageWithTouch.Save != null) {
                    string pathFileImage = SmtImageWithTouch.Save();

                    if (!string.IsNullOrWhiteSpace(pathFileImage)) {
                        Server server = _wrapper.Get<ServerService>().GetDefaultServerForPing();
                        // Tags the queued file as a delivery-note signature and links it to the
                        // request by storing the request id in file_param_3.
                        Action<FileModel> setValues = (file) => {
                            file.file_base = "SMT";
                            file.file_group = "SIGNATURE";
                            file.file_param_1 = "DELIVERY-NOTE";
                            file.file_param_3 = (long)_smt_request.id;
                        };
                        // The completion callback hands navigation and the toast to the main
                        // thread. A null file_row leaves the user on this page and shows nothing.
                        await QueueFileHandler.Get(_window_context, server.ServerId).InsertAssetAsync(new PhotoFile() { FullPath = pathFileImage }, (file) => setValues(file as FileModel), async (file_row) => {
                            if (file_row != null) {
                                await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () => {
                                    await _window_context.GetNavigation().NavigateToAsync(SmtStartPage.GetInstance(_window_context), NavigationFlags.CleanNavigation);

                                    Dialogs.OpenToastDialog(new ToastDialogParameters(_window_context) {
                                        Type = ToastType.Info,
                                        Title = "Unterschrift",
                                        Message = $"Die Unterschrift wurde gespeichert.",
                                        Duration = TimeSpan.FromSeconds(1),
                                    });
                                });
                            }
                        });
                    }
                    else {
                        Log.Error("Fehler! Die Datei konnte nicht abgespeichert werden.");
                        Dialogs.OpenMessageBox(_window_context, "Fehler! Die Datei konnte nicht abgespeichert werden.");
                    }
                }
                else {
                    Log.Error($"Fehler! Die Save-Methode der Klasse ImageWithTouch hat den Wert null.");
                    Dialogs.OpenMessageBox(_window_context, "Fehler! Die Save-Methode der Klasse ImageWithTouch hat den Wert null.");
                }
            }
            catch (Exception exc) {
                Log.Error("{0}", exc);
            }
        }
        /// <summary>
        /// Cancel and the hardware back button both just go back one step without saving anything.
        /// </summary>
        private void _handleCancelClicked() => _window_context.GetNavigation().NavigateBack();
        #endregion

        #region Overrides
        /// <summary>
        /// Splitting starts only after the page has appeared and is posted to the main thread. This
        /// page is passed as the ISplitListener, so the page images arrive through AddPage. A split
        /// error is logged and shown in a message box.
        /// </summary>
        protected override void WhenAppeared() {
            Device.BeginInvokeOnMainThread(async () => {
                try {
                    await PdfHelper.Instance.Split(_wrapper, _file_pdf_path, this);
                }
                catch (Exception exc) {
                    Log.Error(exc);
                    Dialogs.OpenMessageBox(_window_context, exc);
                }
            });
            base.WhenAppeared();
        }
        /// <summary>
        /// Subscribing on appearing and unsubscribing on disappearing stops the static event from
        /// holding this page once it is off screen. It also avoids a duplicate handler when the
        /// page appears again.
        /// </summary>
        protected override void WhenAppearing() {
            SmtImageWithTouch.SetScrollingEnabled += SetScrollingEnabled;
            base.WhenAppearing();
        }
        protected override void WhenDisappearing() {
            SmtImageWithTouch.SetScrollingEnabled -= SetScrollingEnabled;
            base.WhenDisappearing();
        }

        /// <summary>
        /// Passing false makes the scroll view ignore touches while the user draws.
        /// </summary>
        protected void SetScrollingEnabled(bool enabled) => scrollView.InputTransparent = !enabled;
        /// <summary>
        /// Returning true marks the back press as handled. The navigation is posted to the main
        /// thread and goes through the same path as Cancel.
        /// </summary>
        protected override bool _handleBackButtonPressed() {
            Device.BeginInvokeOnMainThread(() => { _handleCancelClicked(); });
            return true;
        }
        #endregion

        #region ISplitListener
        void ISplitListener.AddPage(PdfPage page) {
            Log.Debug("page: {0}", page.ToJson(true, true, true));

            var width = _window_context.GetWindowBounds().Width;
            var height = _window_context.GetWindowBounds().Height;

            // The height keeps the page's aspect ratio at the full window width. For example, a
            // 400-wide window and a 595 by 842 page give 400 * 842 / 595, about 566.
            var image = new CachedImageControl(_window_context) {
                Resource = new FileImageResource(page.FullPath),
                Aspect = Aspect.AspectFit,
                WidthRequest = width,  // width of the view
                HeightRequest = width * page.Height / page.Width,
                ErrorPlaceholderResource = (ImageResource)AssetsSyvonex.IMAGE_MISSING,
                LoadingPlaceholderResource = (ImageResource)AssetsSyvonex.IMAGE_MISSING,
                DownsampleToViewSize = true,
                RetryCount = 0,
                RetryDelay = 250,
                BitmapOptimizations = false
            };

            // Inserting at Count - 3 places each image just above the three fixed rows. The first
            // page goes to index 0 and the second to index 1, so pages keep their arrival order.
            // Math.Max keeps the index from going negative.
            layoutPages.Children.Insert(Math.Max(0, layoutPages.Children.Count - 3), image);
        }
        #endregion
        
        #region Members
        private readonly SmtRequestModel _smt_request;
        private readonly string _file_pdf_path;

        private readonly SmtImageWithTouch drawingImage;
        private readonly ScrollView scrollView;
        private readonly StackLayout layoutPages;
        #endregion

    } // CLASS

} // NAMESPACE
