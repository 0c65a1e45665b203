/*
 * Shows the comments attached to one database row as header and text cell pairs inserted into the
 * surrounding table, and when editable adds an editor with show and send buttons below them.
 * LoadReferenceRowThreaded stores the row and column, queries the comments on a background task
 * and hands the result to the main thread, which clears the rendered flag and calls
 * RenderIfNecessary. Each render removes every cell this control added before and rebuilds them
 * from the _comments dictionary, so repeated renders don't duplicate rows. A comment is saved as
 * soon as it is submitted, and SaveAsync writes any loaded comment model still marked dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class CommentControl : ResponsiveCell
    {
        /// <summary>
        /// Cleared after each load and set once a render has run, so RenderIfNecessary does nothing
        /// more until the next load.
        /// </summary>
        bool _is_rendered;

        /// <summary>
        /// Editor cell that new comment rows are inserted before; while it is null, rows go before
        /// this control itself.
        /// </summary>
        ResponsiveCell _first_control_cell;

        /// <summary>
        /// Every cell this control has placed in Table, so a rerender removes exactly those and
        /// nothing else.
        /// </summary>
        readonly List<ResponsiveCell> _cells = new List<ResponsiveCell>();

        /// <summary>
        /// Keyed by comment id as text, so one id never appears twice; each load replaces the whole
        /// set.
        /// </summary>
        readonly Dictionary<string, IComment> _comments = new Dictionary<string, IComment>();

        ALVITIA.DatabaseSchema.Model _reference_row;

        string _entity_column;

        public bool IsEditable { get; set; } = true;

        public CommentControl(IWindowContext window_context) : base(window_context) { }

        public string Placeholder {
            get {
                return TextProperties.GetPlaceholder(this);
            }
            set {
                TextProperties.SetPlaceholder(this, value);
            }
        }

        ServerIdentifier _getServerId()
        {
            // Falls back from the row's server to the default server for ping, then to a fixed
            // identifier when neither is available.
            return _reference_row?.server_id ?? _wrapper.Get<ServerService>().GetDefaultServerForPing()?.ServerId ?? (ServerIdentifier)1;
        }

        string _getTableName()
        {
            if (_reference_row != null) {
                return Tables.GetTableName(_reference_row.GetType());
            }
            // Without a reference row the table name is empty and the entity id below is zero, and
            // a load queries with those values.
            return string.Empty;
        }

        RowIdentifier _getEntityId()
        {
            return _reference_row?.id ?? RowIdentifier.Zero;
        }

        string _getEntityColumn()
        {
            return _entity_column ?? string.Empty;
        }


        public void SetIsEditableFromXaml(bool value)
        {
            IsEditable = value;
        }

        public void SetPlaceholderFromXaml(string value)
        {
            Placeholder = value;
        }

        public void LoadReferenceRowThreaded(ALVITIA.DatabaseSchema.Model value, string entity_column)
        {
            _reference_row = value;
            _entity_column = entity_column;
            // Both keys are read on the calling thread before the task starts, so the query uses
            // the row passed in here.
            var table_name = _getTableName();
            var entity_id = _getEntityId();

            Tasks.Forget(Task.Run(async () => {
                // The descending order is not kept, because _render sorts the comments by date
                // ascending.
                var comments = await CommentModel.SelectAll("WHERE entity_table = ? AND entity_id = ? ORDER BY date DESC", table_name, entity_id).ToListAsync();
                // The dictionary and the cells are only changed on the main thread.
                Device.BeginInvokeOnMainThread(() => {
                    _comments.Clear();
                    foreach (var c in comments) {
                        _comments[c.id.ToString()] = c;
                    }
                    _is_rendered = false;
                    RenderIfNecessary();
                });
            }));
        }

        void _insertCellBefore(ResponsiveCell c, ResponsiveCell otherCell)
        {
            // Each call places c directly before the anchor, so successive inserts keep the order
            // of the calls.
            Table.InsertBefore(c, otherCell ?? this);
            _cells.Add(c);
        }            
        

        void _insertCellAfter(ResponsiveCell[] a, ResponsiveCell otherCell)
        {
            // Each cell goes after the one inserted before it, keeping the array's order after the
            // anchor.
            var next = otherCell ?? this;
            foreach (var c in a) {
                Table.InsertAfter(c, next);
                next = c;
            }
            _cells.AddRange(a);
        }

        void _removeCells()
        {
            foreach (var c in _cells) {
                Table.Children.Remove(c);
            }
            _cells.Clear();
        }

        void _render()
        {
            try {
                // Reset so the existing comment rows, which are rendered before the editor exists,
                // are anchored to this control.
                _first_control_cell = null;
                _removeCells();
                // Oldest first, each placed before this control, so the newest comment ends up
                // just above it.
                foreach (var comment in _comments.Values.OrderBy(c => c.date)) {
                    _insertCommentRow(comment);
                }
                // The editor starts hidden with only the show button visible; the local functions
                // below share is_editor_shown.
                if (IsEditable) {
                    var is_editor_shown = false;
                    TextEditMultilineControl editor_comment;
                    TextButton button_submit_comment;
                    TextButton button_show_comment;
                    void _updateVisibility()
                    {
                        // While the editor is open, the submit button is marked invalid and the
                        // editor takes part in validation; when it is closed, the show button
                        // returns and the editor is left out of validation.
                        if (is_editor_shown) {
                            DeclarationScope.IsValid[button_submit_comment] = false;
                            DeclarationScope.IsVisible[button_show_comment] = false;
                            DeclarationScope.IsVisible[new BindableObject[] { button_submit_comment, editor_comment }] = true;
                            DeclarationScope.IsValidatable[editor_comment] = Validatability.Validatable;
                        } else {
                            DeclarationScope.IsValid[button_submit_comment] = true;
                            DeclarationScope.IsVisible[button_show_comment] = true;
                            DeclarationScope.IsVisible[new BindableObject[] { button_submit_comment, editor_comment }] = false;
                            DeclarationScope.IsValidatable[editor_comment] = Validatability.None;
                        }
                    }
                    async void _submitCommentAsync()
                    {
                        // The editor is hidden and cleared before saving, and blank text only
                        // closes it without creating a comment.
                        is_editor_shown = false;
                        _updateVisibility();
                        var comment_text = editor_comment.Text.NullIfEmpty()?.UppercaseFirst();
                        editor_comment.Text = string.Empty;
                        if (comment_text != null) {
                            var new_comment = CommentModel.CreateNew(_wrapper, _getServerId(), _getTableName(), _getEntityId(), _getEntityColumn());
                            new_comment.comment_text = comment_text;
                            // Added before the save, so SaveAsync on this control also covers it;
                            // its row is inserted only after the save finishes, directly above the
                            // editor and below the rows rendered earlier.
                            _comments[new_comment.id.ToString()] = new_comment;
                            await new_comment.SaveAsync();
                            _insertCommentRow(new_comment);
                        }
                    }
                    void _allowEditCommand()
                    {
                        is_editor_shown = true;
                        _updateVisibility();
                    }
                    editor_comment = new TextEditMultilineControl(_window_context) { HeightRequest = 125, HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = Placeholder?.NullIfEmpty() ?? "#comment placeholder".Translate() };
                    button_submit_comment = new TextButton(_window_context) { ColorType = ColorType.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, Text = "#comment button add send".Translate() };
                    button_show_comment = new TextButton(_window_context) { ColorType = ColorType.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, Text = "#comment button add show".Translate() };
                    is_editor_shown = false;
                    button_submit_comment.ClickedCommand = new Command(_submitCommentAsync);
                    button_show_comment.ClickedCommand = new Command(_allowEditCommand);
                    // The editor spans the full width, and each button row is a 50-wide empty
                    // header cell plus a 50-wide button cell.
                    _first_control_cell = new ResponsiveCell(_window_context) { Content = editor_comment, S = 100, M = 100, L = 100 };
                    var button_comment_cell = new ResponsiveHeaderCell(_window_context) { Clear = true, S = 50, M = 50, L = 50 };
                    var button_show_cell = new ResponsiveHeaderCell(_window_context) { Clear = true, S = 50, M = 50, L = 50 };
                    _insertCellAfter(new ResponsiveCell[]
                    {
                        _first_control_cell,
                        button_comment_cell, new ResponsiveCell(_window_context) { Content = button_submit_comment, S = 50, M = 50, L = 50 },
                        button_show_cell, new ResponsiveCell(_window_context) { Content = button_show_comment, S = 50, M = 50, L = 50 },
                    }, this);
                    // Each header cell follows its button's visibility, so a hidden button leaves
                    // no empty half-row.
                    BindingProperties.SetMaster(button_comment_cell, button_submit_comment, MasterSlaveRelationshipType.IsVisible);
                    BindingProperties.SetMaster(button_show_cell, button_show_comment, MasterSlaveRelationshipType.IsVisible);
                    _updateVisibility();
                }
            } catch (Exception e) {
                Log.ReportToUser(e);
            }
        }

        void _insertCommentRow(IComment comment)
        {
            // Header and text share one row: 45 + 55 at S, 40 + 60 at M.
            var cell_header = new ResponsiveHeaderCell(_window_context) { Text = comment.GetHeaderCellText(), IsMeasureContentAllowed = true, S=45, M=40 };
            _insertCellBefore(cell_header, _first_control_cell);
            var text_control = new TextControl(_window_context) { HorizontalOptions = LayoutOptions.FillAndExpand, Text = (comment.text ?? string.Empty).Trim().UppercaseFirst(), LineBreakMode = LineBreakMode.WordWrap };
            // Disabled so the comment text is shown read-only.
            DeclarationScope.IsEnabled[text_control] = false;
            var cell_content = new ResponsiveDataCell(_window_context) {
                Content = text_control, 
                IsMeasureContentAllowed = true,
                S = 55, M = 60
            };
            _insertCellBefore(cell_content, _first_control_cell);
        }

        public async Task SaveAsync()
        {
            // Only CommentModel instances that report IsDirty are saved, one after another; other
            // IComment types are skipped.
            foreach (var comment in _comments.Values.OfType<CommentModel>()) {
                if (comment.IsDirty) {
                    await comment.SaveAsync();
                }
            }
        }

        public override double GetSimplifiedMeasureWidth(bool allow_measure)
        {
            // The control itself is only a tiny marker in the table, and its visible content lives
            // in the sibling cells it inserts.
            return 10;
        }

        public override double GetSimplifiedMeasureHeight(double width, double default_height, bool allow_measure)
        {
            return 1;
        }

        public override void RenderIfNecessary()
        {
            // Rendering needs both a table to insert into and a reference row; until both exist
            // the control stays unrendered.
            if ((!_is_rendered) && (Table != null) && (_reference_row != null)) {
                _render();
                _is_rendered = true;
            }
        }
    }
}
