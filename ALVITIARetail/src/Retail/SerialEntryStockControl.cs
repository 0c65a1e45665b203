/*
 * Shows stock location, article and, for some articles, software details for the serial number
 * typed into a linked SerialTextEditControl. Changing LinkedWith moves the PropertyChanged
 * subscription from the old editor to the new one. Each Text change either starts a background
 * lookup or clears and hides the control. Every lookup and clear bumps _lookupGeneration, and a
 * result is applied on the main thread only if its generation is still current, so a slower, older
 * lookup cannot overwrite a newer one. The control stays hidden until a lookup result is applied.
 */
using ALVITIA.Framework;
using CustomExtensions;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class SerialEntryStockControl : FormattedTextControl
    {
        /// <summary>
        /// Incremented atomically by each lookup and each clear; a finished lookup compares its
        /// captured value against it before applying its result.
        /// </summary>
        private int _lookupGeneration;

        public SerialEntryStockControl(IWindowContext window_context) : base(window_context)
        {
            this.LineBreakMode = LineBreakMode.WordWrap;
            this.VerticalTextAlignment = TextAlignment.Start;
            LayoutScope.IsVisible[this] = false;
        }

        /// <summary>
        /// Unsubscribing the old editor means only the currently linked editor drives lookups.
        /// </summary>
        void OnLinkedWithChanged(SerialTextEditControl oldValue, SerialTextEditControl newValue)
        {
            if (oldValue != null)
                oldValue.PropertyChanged -= Entry_PropertyChanged;
            if (newValue != null)
                newValue.PropertyChanged += Entry_PropertyChanged;
        }
        public SerialTextEditControl LinkedWith
        {
            get { return (SerialTextEditControl)GetValue(LinkedWithProperty); }
            set { SetValue(LinkedWithProperty, value); }
        }
        public void SetLinkedWithFromXaml(SerialTextEditControl value)
        {
            LinkedWith = value;
        }
        public static readonly BindableProperty LinkedWithProperty = BindableProperty.Create(
            "LinkedWith",
            typeof(SerialTextEditControl),
            typeof(SerialEntryStockControl),
            null,
            BindingMode.OneWay,
            null, (bindable, oldValue, newValue) =>
            {
                ((SerialEntryStockControl)bindable).OnLinkedWithChanged((SerialTextEditControl)oldValue, (SerialTextEditControl)newValue);
            });

        private void Entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                // Reads the text from LinkedWith rather than from the sender.
                var serial = LinkedWith.Text;
                if (!string.IsNullOrWhiteSpace(serial))
                {
                    TriggerLookup(serial);
                }
                else
                {
                    // Bumping the counter voids any pending lookup, so its result cannot reappear
                    // after this clear.
                    System.Threading.Interlocked.Increment(ref _lookupGeneration);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        FormattedText = new FormattedString();
                        LayoutScope.IsVisible[this] = false;
                    });
                }
            }
        }

        public void TriggerLookup(string serial)
        {
            // Captures this lookup's generation, e.g. lookups for "A" then "AB" get 1 and 2; if
            // "A" finishes last, 1 ≠ 2 and its result is dropped.
            int generation = System.Threading.Interlocked.Increment(ref _lookupGeneration);
            // The service queries run on a worker thread; all changes to the displayed text are
            // posted back to the main thread.
            Tasks.Forget(Task.Run(() =>
            {
                try
                {
                    FormattedString fs = new FormattedString();
                    // An empty serial yields an empty string that is still applied and made
                    // visible.
                    if (!string.IsNullOrEmpty(serial))
                    {
                        var stock_serial = Wrapper.Get<StockSerialService>().GetBySerial(serial);
                        var stock = stock_serial?.GetStock();
                        var stock_article = stock_serial?.GetStockArticle();

                        if (stock_serial != null)
                        {
                            fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = "#ort: ".Translate(), FontAttributes = FontAttributes.Bold });
                            fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = ($"{stock?.stock_name}\r\n") });

                            fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = "#artikel: ".Translate(), FontAttributes = FontAttributes.Bold });
                            fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = ($"{stock_article?.stock_article_name}\r\n") });

                            // The software line appears only when the article's ext table is the
                            // ListTypeProduct table; property1 of the serial row is then used as
                            // the software id.
                            if (stock_article?.stock_article_ext_table == Tables.GetTableName(typeof(ListTypeProductModel)))
                            {
                                ListTypeProductSoftwareModel soft = Wrapper.Get<ListTypeProductSoftwareService>().GetById(stock_serial.server_id, stock_serial.stock_serial_property1_id);
                                if (soft != null)
                                {
                                    fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = "#type_product_software_id: ".Translate(), FontAttributes = FontAttributes.Bold });
                                    fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = $"{soft.ToLabelLong()}\r\n" });
                                }
                            }


                        }
                        else
                        {
                            // The translated template receives the serial in place of {0}.
                            fs.Spans.Add(new Span { FontSize = AppStyle.DefaultFontSize, Text = string.Format("#serial number {0} is not known.".Translate(), serial) });
                        }

                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Drops the result if any lookup or clear has run since this one started.
                        if (System.Threading.Volatile.Read(ref _lookupGeneration) != generation)
                            return;
                        FormattedText = fs;
                        LayoutScope.IsVisible[this] = true;
                    });
                }
                catch (System.Exception Exp)
                {
                    // On failure, nothing is posted, so the previous text and visibility remain.
                    Log.Error(Exp);
                }
            }));
        }
    }
}
