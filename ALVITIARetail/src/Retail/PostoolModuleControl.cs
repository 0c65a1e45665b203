/*
 * Renders the slots of one postool module as a vertical stack of two-row grids, one per slot. The
 * number of grids is the larger of the module's expected slot count and the number of saved plus
 * unsaved postools attached to it. Each row compares the postool in its slot with the type the
 * module expects, shows an OK, expected, actual or error status, and lets the user type or scan a
 * serial. Edits and button clicks never change the lists held here: they queue additions or
 * removals on the parent PostoolModulesControl and then call its Update with synchronous false.
 * Every rebuild is posted to the main thread, and the custom layout stacks the grids, invalidating
 * once per rebuild instead of once per added child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using ALVITIA;
using ALVITIA.AppEnvironment;
using ALVITIA.Barcode;
using ALVITIA.Barcode.Views;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.ORM;
using ALVITIA.Standard;
using Xamarin.Forms;
using Tasks = ALVITIA.Standard.Tasks;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A layout whose children are the per-slot grids built by the parameterised _update;
    /// LayoutChildren and OnMeasure treat them as a simple vertical list.
    /// </summary>
    public sealed class PostoolModuleControl
    : Layout<View>
    {
        /// <summary>
        /// Height of the serial editor, matching the 28-unit row definitions used in each slot
        /// grid.
        /// </summary>
        private static readonly double _row_height = 28.0;
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly PostoolModulesControl _parent_control;
        private readonly PostoolModel _parent_postool;
        /// <summary>
        /// The module whose slots are drawn; may be null, in which case no slots are expected and
        /// only attached postools produce rows.
        /// </summary>
        private readonly ListTypePostoolModuleModel _type_postool_module;
        /// <summary>
        /// Saved postools of this module; together with the unsaved list they fill the rows in
        /// order, saved ones first.
        /// </summary>
        private readonly IReadOnlyList<PostoolModel> _postools_of_module;
        private readonly IReadOnlyList<UnsavedModulePostool> _unsaved_postools_of_module;
        /// <summary>
        /// Only its count is read, to decide whether a postool shown without a module type is
        /// marked as unexpected.
        /// </summary>
        private readonly IReadOnlyList<ListTypePostoolModuleModel> _type_postool_modules;
        private readonly IReadOnlyList<PostoolModel> _postools_of_modules;
        private readonly IReadOnlyList<UnsavedModulePostool> _unsaved_postools_of_modules;

        /// <summary>
        /// The constructor only stores its arguments and starts the first rebuild; Update later
        /// re-renders from these same list references, so it shows only changes made to those
        /// lists' contents.
        /// </summary>
        public PostoolModuleControl(IWindowContext window_context, PostoolModulesControl parent_control, PostoolModel parent_postool, ListTypePostoolModuleModel type_postool_module, IReadOnlyList<PostoolModel> postools_of_module, IReadOnlyList<UnsavedModulePostool> unsaved_postools_of_module, IReadOnlyList<ListTypePostoolModuleModel> type_postool_modules, IReadOnlyList<PostoolModel> postools_of_modules, IReadOnlyList<UnsavedModulePostool> unsaved_postools_of_modules)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _parent_control = parent_control;
            _parent_postool = parent_postool;
            _type_postool_module = type_postool_module;
            _postools_of_module = postools_of_module;
            _unsaved_postools_of_module = unsaved_postools_of_module;
            _type_postool_modules = type_postool_modules;
            _postools_of_modules = postools_of_modules;
            _unsaved_postools_of_modules = unsaved_postools_of_modules;
            // Even with synchronous true the rebuild is handed to BeginInvokeOnMainThread, so the
            // children may not exist yet when the constructor returns.
            _update(synchronous: true);
        }

        public void Update(bool synchronous)
        {
            _update(synchronous: synchronous);
        }

        /// <summary>
        /// Chooses how the rebuild is scheduled. With synchronous false it first starts a
        /// thread-pool task whose result is discarded through Tasks.Forget, so the caller returns
        /// at once. The rebuild itself still runs on the main thread. Either way the grid table is
        /// recalculated right after the children are rebuilt.
        /// </summary>
        private void _update(bool synchronous)
        {
            void update_on_main_thread()
            {
                MainThread.Of(_wrapper).BeginInvokeOnMainThread((Action)(() =>
                {
                    _update(_parent_postool, _type_postool_module, _postools_of_module, _unsaved_postools_of_module, _type_postool_modules, _postools_of_modules, _unsaved_postools_of_modules);
                    // Runs after the children are replaced so the grid-table helper sees the new
                    // rows.
                    GridTableExtensions.RecalculateGridTable(this);
                }));
            }

            if (!synchronous)
            {
                Tasks.Forget(Task.Run((Action)(() =>
                {
                    update_on_main_thread();
                })));
            }
            else
            {
                update_on_main_thread();
            }
        }

        /// <summary>
        /// Rebuilds every slot row from scratch. The parameters mirror the fields and are passed
        /// explicitly by the scheduling overload.
        /// </summary>
        private void _update(PostoolModel parent_postool, ListTypePostoolModuleModel type_postool_module, IReadOnlyList<PostoolModel> postools_of_module, IReadOnlyList<UnsavedModulePostool> unsaved_postools_of_module, IReadOnlyList<ListTypePostoolModuleModel> type_postool_modules, IReadOnlyList<PostoolModel> postools_of_modules, IReadOnlyList<UnsavedModulePostool> unsaved_postools_of_modules)
        {
            // Removing children does not trigger a layout pass here, because
            // ShouldInvalidateOnChildRemoved returns false; the single InvalidateLayout at the end
            // covers the whole rebuild.
            Children.Clear();
            var some_type_postool_modules_exists = type_postool_modules.Count() != 0;
            // With no module type the expected count is 0, so every row comes from an attached
            // postool and counts as beyond the expected slots.
            var type_postool_module_amount = type_postool_module?.type_postool_module_amount ?? 0u;
            // Saved and unsaved postools are joined as objects, saved ones first, and each row
            // recovers its kind with the two as-casts below.
            var postools_and_unsaveds = postools_of_module.Select(o => (object)o).Concat(unsaved_postools_of_module.Select(o => (object)o)).ToArray();
            // Example: an expected amount of 2 with one saved and two unsaved postools gives 3
            // rows. Row 0 is the saved one, rows 1 and 2 are unsaved, and row 2 lies beyond the
            // expected slots.
            var amount = (int)Math.Max(type_postool_module_amount, postools_and_unsaveds.Length);
            for (var i = 0; i < amount; i++)
            {
                // Rows past the attached postools are empty slots, which fall through to the final
                // else branch below.
                var postool_or_unsaved = i < postools_and_unsaveds.Length ? postools_and_unsaveds[i] : null;
                var postool_actual = postool_or_unsaved as PostoolModel;
                var unsaved_postool_actual = postool_or_unsaved as UnsavedModulePostool;
                // False for rows beyond the module's expected amount; such rows can show an
                // "actual" status but never "OK".
                var postool_type_exists = i < type_postool_module_amount;
                // The expected type depends only on the module, so it is the same for every row.
                var type_postool_expected = type_postool_module?.GetChildListTypePostool();
                var type_postool_actual = postool_actual?.GetListTypePostool();
                var unsaved_type_postool_actual = unsaved_postool_actual?.GetListTypePostool();
                // Set by the status branches below; the edit button invokes it only when a branch
                // assigned an action.
                Action handle_button = null;
                var button_should_be_visible = true;
                var entry_is_valid = true;

                // Captures this row's own variables, since they are declared inside the loop. A
                // saved postool is queued for removal, while an unsaved one just has its pending
                // addition withdrawn. The locals are nulled so a following _addAsUnsavedPostool
                // starts from an empty slot.
                void _removePostool()
                {
                    if(postool_actual != null)
                    {
                        _parent_control.AddAsUnsavedRemovedModule(postool_actual);
                        postool_actual = null;
                    }
                    if(unsaved_postool_actual != null)
                    {
                        _parent_control.RemoveAsUnsavedAddedModule(unsaved_postool_actual);
                        unsaved_postool_actual = null;
                    }
                }

                void _addAsUnsavedPostool(string serial)
                {
                    // Without an expected type (no module type, or a module type without a child
                    // type) the module is queued with type_postool_id 0, and its row then reports
                    // the missing type.
                    var unsaved_postool = new UnsavedModulePostool(_wrapper, server_id: parent_postool.server_id, serial: serial, 
                        type_postool_id: type_postool_expected?.id ?? 0, type_postool_module: type_postool_module);
                    // The new entry is queued on the parent and also stored in this row's local,
                    // so a second edit to the same text is recognised as unchanged.
                    _parent_control.AddAsUnsavedAddedModule(value: unsaved_postool);
                    unsaved_postool_actual = unsaved_postool;
                }

                // With a single row the label is the module order alone, otherwise order and
                // one-based row index. Example: order 3 and two rows give "3.1: " and "3.2: ". A
                // null module with one row formats to an empty string, so no label is shown.
                var grid_serial_icon = new TextControl(_window_context)
                {
                    Text = (amount == 1 ? string.Format("{0}", type_postool_module?.type_postool_module_order) : string.Format("{0}.{1}", type_postool_module?.type_postool_module_order, i + 1)) is var module_number && !string.IsNullOrEmpty(value: module_number) ? module_number + ": " : string.Empty,
                }.With(view => {
                    Grid.SetRow(view, 0);
                    Grid.SetColumn(view, 0);
                });
                var grid_headline_status = new TextControl(_window_context).With(view => {
                    Grid.SetRow(view, 0);
                    Grid.SetColumn(view, 1);
                });
                var grid_headline_text = new TextControl(_window_context).With(view => {
                    view.LineBreakMode = LineBreakMode.WordWrap;
                    Grid.SetRow(view, 0);
                    Grid.SetColumn(view, 2);
                });
                // Text is assigned before TextChangedCommand in this initializer, so the initial
                // serial is set before any command is attached.
                var grid_edit_serial = new SerialTextEditControl(_window_context) {
                    HasNfcButton = false,
                    HeightRequest = _row_height,
                    Text = unsaved_postool_actual?.serial ?? postool_actual?.postool_serial ?? String.Empty,
                    TextChangedCommand = new Command<TextChangedEventArgs>(execute: e => {
                        // Order of checks: an empty text removes whatever is in the slot. Text
                        // equal to the saved or unsaved serial is ignored. Any other text replaces
                        // the slot's entry only if the expected type accepts the serial, or if
                        // there is no expected type.
                        try {
                            var new_value = e.NewTextValue;
                            if(!string.IsNullOrEmpty(value: new_value))
                            {
                                if(postool_actual?.postool_serial != new_value)
                                {
                                    if(unsaved_postool_actual?.serial != new_value)
                                    {
                                        if(type_postool_expected?.IsSerialValid(value: new_value) ?? true)
                                        {
                                            _removePostool();
                                            _addAsUnsavedPostool(serial: new_value);
                                        }
                                        else
                                            Dialogs.OpenMessageBox(windowContext: _window_context, message: "#error serial is not valid".Translate() + "\n\n" + new_value);
                                    }
                                }
                            }
                            else
                            {
                                _removePostool();
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Fatal(ex);
                            Dialogs.OpenMessageBox(windowContext: _window_context, message: $"{ex}");
                        }
                        // Runs after every text change, including ignored, rejected or failed
                        // ones, so the parent refreshes and this control is redrawn from its
                        // state.
                        _parent_control.Update(synchronous: false);
                    }),
                }.With(view => {
                    Grid.SetRow(view, 1);
                    Grid.SetColumn(view, 2);
                });
                // Initial icon: black when the slot is within the expected amount and its actual
                // type equals the expected one (unsaved entry checked first), otherwise orange.
                // The status branches below may replace it with red, black or orange.
                var grid_button_edit = new IconButton(_window_context, true) {
                    FontIcon = i < type_postool_module_amount && unsaved_postool_actual != null && type_postool_expected == unsaved_type_postool_actual ? AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK :
                               i < type_postool_module_amount && postool_actual != null && type_postool_expected == type_postool_actual ? AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK :
                               AssetsSyvonex.FONT_ICON_DEVICES_OTHER_ORANGE,
                    SizeRequest = AppStyleBase.BaseElementHeight - 4, FontSize = AppStyleBase.BaseElementHeight - 12,
                    HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start,
                    Transparency = ControlTransparency.Transparency0,
                    ClickedCommand = new Command(execute: () => {
                        try
                        {
                            // Rows with no assigned action do nothing on click, apart from the
                            // refresh below.
                            handle_button?.Invoke();
                        }
                        catch(Exception ex)
                        {
                            Log.Fatal(ex);
                            Dialogs.OpenMessageBox(windowContext: _window_context, message: $"{ex}");
                        }
                        // Runs even if the action threw, after the error has been logged and
                        // shown.
                        _parent_control.Update(synchronous: false);
                    }),
                }.With(view => {
                    Grid.SetRow(view, 0);
                    Grid.SetColumn(view, 3);
                });
                // Branches are checked in order. Rows where a postool and its type do not match up
                // report an error first. Then come unsaved entries, then saved postools, and
                // finally empty slots. A row holds at most one postool, so only one of the saved
                // or unsaved branches can apply.
                if(postool_actual != null && type_postool_actual == null)
                {
                    grid_headline_status.Text = "Error: ";
                    grid_headline_text.Text = $"the existing postool {postool_actual?.id} is missing a valid type_postool";
                    grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                }
                else if(postool_actual == null && type_postool_actual != null)
                {
                    grid_headline_status.Text = "Error: ";
                    grid_headline_text.Text = $"the existing type_postool {type_postool_actual?.id} is missing a valid postool";
                    grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                }
                else if(unsaved_postool_actual != null && unsaved_type_postool_actual == null)
                {
                    grid_headline_status.Text = "Error: ";
                    grid_headline_text.Text = "the unsaved postool (for serial '" + unsaved_postool_actual?.serial + "') is missing a valid type_postool";
                    grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                }
                else if(unsaved_postool_actual == null && unsaved_type_postool_actual != null)
                {
                    grid_headline_status.Text = "Error: ";
                    grid_headline_text.Text = $"the type_postool {unsaved_type_postool_actual?.id} of the unsaved postool is missing a valid unsaved postool";
                    grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                }
                else if(unsaved_postool_actual != null && unsaved_type_postool_actual != null)
                {
                    button_should_be_visible = false;
                    if(_type_postool_module != null && type_postool_expected == null)
                    {
                        grid_headline_status.Text = "Error: ";
                        grid_headline_text.Text = $"no expected type_postool in module {_type_postool_module?.id}";
                        grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                    }
                    else if(_type_postool_module != null && type_postool_expected != null)
                    {
                        if(unsaved_type_postool_actual == type_postool_expected)
                        {
                            if(postool_type_exists)
                            {
                                grid_headline_status.Text = "OK: ";
                                grid_headline_text.Text = (unsaved_type_postool_actual ?? type_postool_expected).ToLabelShort();
                            }
                            else
                            {
                                // An unsaved entry of the right type beyond the expected amount is
                                // shown as an extra device and its serial entry is marked invalid.
                                grid_headline_status.Text = "#postool module actual: ".Translate();
                                grid_headline_text.Text = unsaved_type_postool_actual.ToLabelShort();
                                entry_is_valid = false;
                            }
                        }
                        else
                        {
                            // A wrong type gets no red icon here; the icon stays orange from the
                            // initial check, though the button is hidden.
                            grid_headline_status.Text = "Error: ";
                            grid_headline_text.Text = "#postool module wrong type: ".Translate() + "\n" + unsaved_type_postool_actual.ToLabelShort() + "\n" + type_postool_expected.ToLabelShort();
                        }
                    }
                    else
                    {
                        // Without a module type, an entry counts as valid only when no module
                        // types exist at all. If other module types exist, it is marked invalid as
                        // unexpected.
                        grid_headline_status.Text = some_type_postool_modules_exists ? "#postool module actual: " : "#postool module actual but none expected: ";
                        grid_headline_text.Text = unsaved_type_postool_actual.ToLabelShort();
                        entry_is_valid = !some_type_postool_modules_exists;
                    }
                }
                else if(postool_actual != null && type_postool_actual != null)
                {
                    // Saved postools get the same status rules as unsaved ones. In addition, every
                    // non-error case, and a wrong type, opens the postool read-only in the edit
                    // page.
                    if(_type_postool_module != null && type_postool_expected == null)
                    {
                        grid_headline_status.Text = "Error: ";
                        grid_headline_text.Text = $"no expected type_postool in module {_type_postool_module?.id}";
                        grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                    }
                    else if(_type_postool_module != null && type_postool_expected != null)
                    {
                        if(type_postool_actual == type_postool_expected)
                        {
                            if(postool_type_exists)
                            {
                                grid_headline_status.Text = "OK: ";
                                grid_headline_text.Text = (type_postool_actual ?? type_postool_expected).ToLabelShort();
                                // Set explicitly here so a correct, in-range saved postool shows
                                // black regardless of the initial icon choice.
                                grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK;
                                handle_button = () => _window_context.GetNavigation().NavigateTo(new PostoolEditPage(_window_context, EditPageMode.Edit, postool: postool_actual, save_directly: true, readonly_mode: true));
                            }
                            else
                            {
                                grid_headline_status.Text = "#postool module actual: ".Translate();
                                grid_headline_text.Text = type_postool_actual.ToLabelShort();
                                grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_ORANGE;
                                handle_button = () => _window_context.GetNavigation().NavigateTo(new PostoolEditPage(_window_context, EditPageMode.Edit, postool: postool_actual, save_directly: true, readonly_mode: true));
                            }
                        }
                        else
                        {
                            grid_headline_status.Text = "Error: ";
                            grid_headline_text.Text = "#postool module wrong type: ".Translate() + "\n" + type_postool_actual.ToLabelShort() + "\n" + type_postool_expected.ToLabelShort();
                            grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                            handle_button = () => _window_context.GetNavigation().NavigateTo(new PostoolEditPage(_window_context, EditPageMode.Edit, postool: postool_actual, save_directly: true, readonly_mode: true));
                        }
                    }
                    else
                    {
                        grid_headline_status.Text = some_type_postool_modules_exists ? "#postool module actual: " : "#postool module actual but none expected: ";
                        grid_headline_text.Text = type_postool_actual.ToLabelShort();
                        // Orange flags an unexpected device when module types exist; black means
                        // nothing was expected, so the device is accepted.
                        grid_button_edit.FontIcon = some_type_postool_modules_exists ? AssetsSyvonex.FONT_ICON_DEVICES_OTHER_ORANGE : AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK;
                        handle_button = () => _window_context.GetNavigation().NavigateTo(new PostoolEditPage(_window_context, EditPageMode.Edit, postool: postool_actual, save_directly: true, readonly_mode: true));
                    }
                }
                else
                {
                    // Empty slot: shows what type the module expects in this position.
                    grid_headline_status.Text = "#postool module expected: ".Translate();
                    grid_headline_text.Text = type_postool_expected.ToLabelShort();
                    // Only parents with an id below Model.OFFSET_QUEUE_ID_TRANSLATE let the slot
                    // be filled, with the button opening the barcode scanner on this row's serial
                    // field. For other parents the slot is marked invalid and the button is
                    // hidden.
                    if(parent_postool.id < Model.OFFSET_QUEUE_ID_TRANSLATE)
                    {
                        grid_button_edit.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_ORANGE;
                        handle_button = () => grid_edit_serial.SendOpenBarcode();
                    }
                    else
                    {
                        entry_is_valid = false;
                        button_should_be_visible = false;
                    }
                }
                // The flags are set through scoped properties under fixed keys, after every branch
                // has had its chance to change them.
                ViewProperties.SetIsVisibleScoped(grid_button_edit, "button_should_be_visible", button_should_be_visible ? NullableBool.True : NullableBool.False);
                ViewProperties.SetIsValidScoped(grid_edit_serial, "entry_is_valid", entry_is_valid ? NullableBool.True : NullableBool.False);
                // Height 61 equals two 28-unit rows plus the 5-unit row spacing. Row 0 holds
                // number, status, text and button; row 1 puts the serial editor under the text
                // column.
                Children.Add(new Grid {
                    HeightRequest = 25+36,
                    RowSpacing = 5,
                    ColumnSpacing = 0,
                    RowDefinitions = {new RowDefinition {Height = 28}, new RowDefinition {Height = 28}},
                    ColumnDefinitions = {new ColumnDefinition {Width = 28}, new ColumnDefinition {Width = 56}, new ColumnDefinition {Width = GridLength.Star}, new ColumnDefinition {Width = 48}},
                    Children = {grid_serial_icon, grid_headline_status, grid_headline_text, grid_button_edit, grid_edit_serial},
                });
            }
            // One invalidation for the whole rebuild, since adding or removing children does not
            // invalidate on its own.
            InvalidateLayout();
        }

        /// <summary>
        /// Stacks the children top to bottom at the full width, each one 5 units below the
        /// previous. A child's HeightRequest is used when it is positive; otherwise its measured
        /// height is used. Example: three 61-unit grids are placed at y offsets 0, 66 and 132.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var y_pos = 0.0;
            foreach(var view in Children)
            {
                var measured_size = new Size(width: width, view.HeightRequest);
                if(measured_size.Height <= 0.0)
                    measured_size = new Size(width: measured_size.Width, height: view.Measure(width, height).Request.Height);
                view.Layout(bounds: new Rectangle(x: x, y: y + y_pos, width: measured_size.Width, height: measured_size.Height));
                y_pos += measured_size.Height + 5.0;
            }
        }

        /// <summary>
        /// Sums the same heights as LayoutChildren plus 5 per child, including after the last:
        /// three 61-unit grids request a height of 198. The width request is fixed at 1000 whatever
        /// the constraint.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var total_height = 0.0;
            foreach(var view in Children)
            {
                var view_height = view.HeightRequest;
                if(view_height <= 0.0)
                    view_height = view.Measure(widthConstraint, heightConstraint).Request.Height;
                total_height += view_height + 0.0 + 5.0;
            }
            return new SizeRequest(request: new Size(width: 1000.0, height: total_height));
        }

        /// <summary>
        /// Returning false here and in ShouldInvalidateOnChildRemoved keeps _update from triggering
        /// a layout pass for each grid; it calls InvalidateLayout once at the end instead.
        /// </summary>
        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return false;
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return false;
        }
    }
}
