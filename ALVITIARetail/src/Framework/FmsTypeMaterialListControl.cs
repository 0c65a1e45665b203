/*
 * Lets a user build a counted list of type materials by typing or scanning EAN barcodes, and
 * stores it in the survey answers as JSON that maps material id to count.
 * FmsTypeMaterialListControl wraps a TypeMaterialListControl in a frame and forwards load, save
 * and value reads to it, so Initialize must run first. TypeMaterialListControl keeps one entry per
 * added unit in _data. Every add, remove or load redraws the visible grid from that list, grouping
 * entries by id into one row with a count and buttons to add, remove or delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.ViewModels;
using ALVITIA.Network.Http;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Barcode;
using ALVITIA.Retail;
using static ALVITIA.Forms.BluetoothExtensions;

namespace ALVITIA.Framework
{
    public class FmsTypeMaterialListControl : FmsControl
    {
        private FmsSurveyActionModel fms_survey_action;

        private TypeMaterialListControl type_material_list;
        
        private string param_1;

        public FmsTypeMaterialListControl(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();
            this.fms_survey_action = fms_survey_action;
            // This server id is used for every id lookup the list makes, both when loading and on
            // the typed "test" path.
            type_material_list = new TypeMaterialListControl(_window_context, fms_survey_action.server_id);
            Frame frame = new Frame
            {
                Content = new StackLayout
                {
                    Children = { type_material_list },
                },
            };
            _addView(frame, false);
        }
        
        public override Task LoadAsync(ActionDataJson actionData)
        {
            param_1 = _data.Id;
            // With a missing key the list stays as it is; entries decoded from a stored string are
            // appended to it.
            if (actionData.mValues.TryGetValue(_data.Id, out string json))
            {
                type_material_list.LoadJson(json);
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            // Written on every save, including when the list is empty, replacing any earlier value
            // under this id.
            actionData.mValues[_data.Id] = type_material_list.SaveJson();
            return Task.CompletedTask;
        }

        /// <summary>
        /// One id string per unit, so an id added three times appears three times.
        /// </summary>
        public override string[] Values => type_material_list.GetValues();
    }

    /// <summary>
    /// Grid with a barcode row on top (label, entry, scan button) and a data grid beneath it. _data
    /// holds one model per unit added and is the only source the data grid is drawn from.
    /// </summary>
    public sealed class TypeMaterialListControl : Grid
    {
        private readonly IWindowContext _window_context;
        private readonly ServerIdentifier _server_id;
        public Wrapper _wrapper => _window_context.Wrapper;

        private readonly TextControl _label1;
        private readonly TextEditControl _barcode_entry;
        private readonly IconButton _barcode_button;
        private readonly Grid _data_grid;
        /// <summary>
        /// Repeated entries stand for counts: the same model appears once per unit.
        /// </summary>
        private readonly List<ListTypeMaterialModel> _data = new List<ListTypeMaterialModel>();

        
        public TypeMaterialListControl(IWindowContext window_context, ServerIdentifier server_id)
        {
            _window_context = window_context;
            _server_id = server_id;

            // Auto, Star, Auto gives the entry whatever width the label and scan button leave. The
            // first row is fixed at 48 and the data grid fills the rest.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star});
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition { Height = 48 });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            ColumnSpacing = 10;
            RowSpacing = 10;

            _label1 = new TextControl(_window_context)
            {
                Text = "Barcodes:",
            };
            Grid.SetColumn(_label1, 0);
            Grid.SetRow(_label1, 0);

            _barcode_entry = new TextEditControl(_window_context);
            // Each text change tries an exact EAN match with no feedback, so a partial, unmatched
            // code stays in the entry while typing continues.
            _barcode_entry.TextChanged += (s, e) =>
            {
                _tryAddFromEntry(failsilently: false);
            };
            // Completing the entry gives sound feedback for a match or a miss and clears an
            // unmatched code.
            _barcode_entry.Completed += (s, e) =>
            {
                _tryAddFromEntry(failsilently: true);
            };
            Grid.SetColumn(_barcode_entry, 1);
            Grid.SetRow(_barcode_entry, 0);

            _barcode_button = new IconButton(_window_context, true)
            {
                SizeRequest = (Device.Idiom == TargetIdiom.Tablet) ? 36 : 28,
                WidthRequest = (Device.Idiom == TargetIdiom.Tablet) ? 56 : 48,
                FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_ALIGN_LEFT_BLACK,
                BackgroundColorNormal = Color.White,
                ClickedCommand = new Command(() =>
                {
                    _onScanBarcode();
                }),
            };
            Grid.SetColumn(_barcode_button, 2);
            Grid.SetRow(_barcode_button, 0);

            // Row 1, spanning all three columns, so the list runs the full width under the barcode
            // row.
            _data_grid = new Grid();
            Grid.SetColumn(_data_grid, 0);
            Grid.SetColumnSpan(_data_grid, 3);
            Grid.SetRow(_data_grid, 1);

            Children.Add(_label1);
            Children.Add(_barcode_entry);
            Children.Add(_barcode_button);
            Children.Add(_data_grid);

            _initDataGrid();
        }

        /// <summary>
        /// One display row per material id. Count is how many entries share the id, and Order is
        /// the index in _data of the last of them.
        /// </summary>
        private class TypeMaterialRow
        {
            public ListTypeMaterialModel TypeMaterial;
            public int Order;
            public int Count;
        }

        private void _tryAddFromEntry(bool failsilently)
        {
            string barcodeEntryValue = _barcode_entry.Text ?? string.Empty;
            var type_material = _wrapper.Get<ListTypeMaterialService>().GetRow(tm => tm.type_material_ean == barcodeEntryValue);
            // When no EAN matches and the text ends in "test", the text is passed through
            // ToNumericOnly and ToLong and used as a row id for a direct lookup. On this path
            // failsilently is forced on, so a hit plays the success sound and a miss plays the
            // failure sound and clears the entry.
            if (type_material == null && barcodeEntryValue.EndsWith("test"))
            {
                RowIdentifier barcode_as_id = (RowIdentifier)barcodeEntryValue.ToNumericOnly().ToLong();
                type_material = _wrapper.Get<ListTypeMaterialService>().GetById(_server_id, barcode_as_id);
                failsilently = true;
            }
            if (type_material != null)
            {
                // Clearing after a match readies the entry for the next barcode.
                _barcode_entry.Text = "";
                _data.Add(type_material);
                _updateDataGrid();
                if (failsilently)
                    _playSuccess();
            }
            else if (failsilently)
            {
                _playFailure();
                _barcode_entry.Text = "";
            }
        }

        private void _onScanBarcode()
        {
            // The scanner is limited to EAN-13 and EAN-8. Unlike typed input, an unknown code also
            // opens a message box naming it. Any exception while handling the result is shown and
            // logged, not thrown out of the callback.
            BarcodeScannerDialog.OpenScanner(_window_context, result =>
            {
                try
                {
                    string code = result?.Text ?? string.Empty;

                    var type_material = _wrapper.Get<ListTypeMaterialService>().GetRow(tm => tm.type_material_ean == code);
                    if (type_material != null)
                    {
                        _barcode_entry.Text = "";
                        _data.Add(type_material);
                        _updateDataGrid();
                        _playSuccess();
                    }
                    else
                    {
                        Dialogs.OpenMessageBox(_window_context, "#list_type_material with ean {0} could not be found".Translate().Replace("{0}", code));
                        _barcode_entry.Text = "";
                        _playFailure();
                    }
                }
                catch (Exception e)
                {
                    Dialogs.OpenMessageBox(_window_context, e);
                    Log.Error(e);
                }
            }, true, BarcodeFormat.EAN_13, BarcodeFormat.EAN_8);
        }

        /// <summary>
        /// Sound errors are only logged as warnings, so a sound problem does not interrupt adding
        /// an entry.
        /// </summary>
        private void _playSuccess()
        {
            try
            {
                if (HasSounds())
                {
                    AudioPlayer.Play(_wrapper, AssetsSyvonex.SOUND_SUCCESS);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }
        private void _playFailure()
        {
            try
            {
                if (HasSounds())
                {
                    AudioPlayer.Play(_wrapper, AssetsSyvonex.SOUND_FAILURE);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }

        /// <summary>
        /// Returns one id per entry in _data, in the order they were added, not grouped.
        /// </summary>
        internal string[] GetValues()
        {
            return _data.Select(e => e.id.ToString()).ToArray();
        }

        internal void LoadJson(string json)
        {
            // Expects an object mapping material id to count, as SaveJson writes it. Ids that do
            // not resolve are skipped, and each count is capped at 1000 entries. For {"7": 3}, the
            // model for id 7 is appended three times.
            var type_materials = json.FromJson<Dictionary<long, int>>(true);
            if (type_materials != null)
            {
                foreach ((long type_material_id, int count) in type_materials)
                {
                    ListTypeMaterialModel type_material = _wrapper.Get<ListTypeMaterialService>().GetById(_server_id, type_material_id);
                    if (type_material != null)
                    {
                        for (int i = 0; i < count && i < 1000; i++)
                        {
                            _data.Add(type_material);
                        }
                    }
                }
            }
            // Redrawn even when decoding yields nothing, so the grid matches _data.
            _updateDataGrid();
        }

        internal string SaveJson()
        {
            // Collapses the per-unit list into counts: entries [A, B, A] give {A: 2, B: 1}.
            var type_materials = new Dictionary<RowIdentifier, int>();
            foreach (var type_material in _data)
            {
                if (type_materials.TryGetValue(type_material.id, out int count))
                {
                    type_materials[type_material.id] = (count + 1);
                }
                else
                {
                    type_materials[type_material.id] = (1);
                }
            }
            return type_materials.ToJson(pretty_print_for_debug: true);
        }

        

        private void _initDataGrid()
        {
            // Five columns: the title takes the spare width, then remove, count, add and delete,
            // each sized to its content.
            _data_grid.ColumnSpacing = (Device.Idiom == TargetIdiom.Tablet) ? 10 : 5;
            _data_grid.RowSpacing = 5;
            _data_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _data_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _data_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _data_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _data_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            ForceLayout();
        }

        private void _updateDataGrid()
        {
            // Buttons and rows are larger on tablets.
            int button_size = (Device.Idiom == TargetIdiom.Tablet) ? 36 : 28;
            int grid_height = (Device.Idiom == TargetIdiom.Tablet) ? 42 : 32;
            
            // The whole grid is discarded and rebuilt on each change, so every button closure
            // refers to the row state it was drawn from.
            _data_grid.RowDefinitions.Clear();
            _data_grid.Children.Clear();

            List<TypeMaterialRow> type_materials = new List<TypeMaterialRow>();

            int order = 0;
            // Groups by id with a linear search per entry. Order ends as the index of the id's
            // last occurrence.
            foreach (var type_material in _data)
            {
                var row = type_materials.FirstOrDefault(r => r.TypeMaterial.id == type_material.id);
                if (row == null)
                {
                    row = new TypeMaterialRow { TypeMaterial = type_material, Count = 0 };
                    type_materials.Add(row);
                }
                row.Count++;
                row.Order = order;
                order++;
            }

            // Puts the most recently added id first. For _data [A, B, A], A has order 2 and count
            // 2, and B has order 1 and count 1, so A's row comes before B's. order is then reused
            // as the grid row index.
            type_materials = type_materials.OrderByDescending(r => r.Order).ToList();
            order = 0;
            foreach (var row in type_materials)
            {
                var label_1 = new TextControl(_window_context)
                {
                    Text = row.TypeMaterial.type_material_title,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                Grid.SetRow(label_1, order);
                Grid.SetColumn(label_1, 0);

                var label_2 = new TextControl(_window_context)
                {
                    Text = row.Count.ToString(),
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                Grid.SetRow(label_2, order);
                Grid.SetColumn(label_2, 2);

                var btn_add = new IconButton(_window_context, true)
                {
                    SizeRequest = button_size,
                    FontIcon = AssetsSyvonex.FONT_ICON_ADD_BLACK,
                    BackgroundColorNormal = Color.White,
                    ClickedCommand = new Command(() =>
                    {
                        // Appends another copy of this row's model, which also moves the row to
                        // the top on redraw.
                        _data.Add(row.TypeMaterial);
                        _updateDataGrid();
                    }),
                };
                Grid.SetRow(btn_add, order);
                Grid.SetColumn(btn_add, 3);

                var btn_remove = new IconButton(_window_context, true)
                {
                    SizeRequest = button_size,
                    FontIcon = AssetsSyvonex.FONT_ICON_REMOVE_BLACK,
                    BackgroundColorNormal = Color.White,
                    ClickedCommand = new Command(() =>
                    {
                        // Removes the first entry in _data equal to this row's model, lowering its
                        // count by one. At count 1 the row disappears.
                        _data.Remove(row.TypeMaterial);
                        _updateDataGrid();
                    }),
                };
                Grid.SetRow(btn_remove, order);
                Grid.SetColumn(btn_remove, 1);

                var btn_delete = new IconButton(_window_context, true)
                {
                    SizeRequest = button_size,
                    FontIcon = AssetsSyvonex.FONT_ICON_DELETE_RED,
                    BackgroundColorNormal = Color.White,
                    ClickedCommand = new Command(() =>
                    {
                        // Deleting every unit of this id waits for confirmation, and only a
                        // positive answer removes them.
                        var parameters = new ConfirmDialogParameters(_window_context)
                        {
                            Title = "#delete",
                            Message = "#do you want to delete entry",
                            ButtonConfirm = "#yes",
                            ButtonCancel = "#no",
                            HandleResult = res =>
                            {
                                if (res)
                                {
                                    _data.RemoveAll(e => e.id == row.TypeMaterial.id);
                                    _updateDataGrid();
                                }
                            },
                        };
                        Dialogs.OpenConfirmDialog(parameters);
                    }),
                };
                Grid.SetRow(btn_delete, order);
                Grid.SetColumn(btn_delete, 4);

                _data_grid.RowDefinitions.Add(new RowDefinition { Height = grid_height });
                _data_grid.Children.Add(label_1);
                _data_grid.Children.Add(btn_add);
                _data_grid.Children.Add(btn_remove);
                _data_grid.Children.Add(label_2);
                _data_grid.Children.Add(btn_delete);

                order++;
            }

            ForceLayout();
        }
    }
}
