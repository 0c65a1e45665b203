/*
 * Edits a string held as a TextCharacterList in which selection-source and selection-target marker
 * nodes sit among character nodes, between a start node and a stop node. Keys, typed text and
 * mouse input move those markers or insert and remove character nodes. Each edit then goes through
 * SendTextChanged, which records undo history and, when configured, writes the text back to the
 * element. Input only marks the layout stale, and Draw rebuilds it before drawing. Clipboard and
 * mouse actions are queued as hooks that run at the start of the next Draw, where the text's
 * on-screen location is known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Standard.Chains;
using ALVITIA.Utilities;
using Xamarin.Forms;

namespace ALVITIA.Skia.Text
{
    public sealed class TextEditor
    {
        #region _

        private readonly TextRenderingContext _text_context;
        private readonly SkiaCursorPulseAnimation _pulse_animation;
        private readonly TextPaint _paint_text;
        private readonly LineBreakMode _line_break_mode;
        private readonly ITextEditorRenderer _renderer;
        private readonly ITextEditorTextAdapter _element;
        /// <summary>
        /// Choose whether edits reach the element on every change, only when editing finishes, or
        /// both; history is saved in either case.
        /// </summary>
        private readonly bool _should_send_text_when_changed;
        private readonly bool _should_send_text_when_finished;
        /// <summary>
        /// Undo and redo stacks of whole plain-text snapshots; _handleHistorySave never pushes a
        /// snapshot equal to the current top.
        /// </summary>
        private readonly Stack<string> _history_back = new Stack<string>();
        private readonly Stack<string> _history_forward = new Stack<string>();

        /// <summary>
        /// Passed to the draw constraints together with the pulse intensity, so the layout knows
        /// whether to draw the editing state.
        /// </summary>
        private bool _is_editing;
        private bool _layout_is_invalidated;

        private TextCharacterList _text_characters;
        private TextLayout _text_layout;

        /// <summary>
        /// One-shot hooks run by Draw before and after the layout draws. Draw swaps each hook for
        /// Events.Empty, so a handler added meanwhile waits for the following draw.
        /// </summary>
        private TextEditorDrawHook _before_next_drawcall = Events.Empty;
        private TextEditorDrawHook _after_next_drawcall = Events.Empty;

        /// <summary>
        /// Supplies the shift state for selection extension and the ctrl state for shortcuts.
        /// </summary>
        private readonly SkiaTextInput _textinput = new SkiaTextInput();
        /// <summary>
        /// Lets a quick second left press select all instead of placing the caret.
        /// </summary>
        private readonly DoubleClickRecognizer _doubleclick_recognizer = new DoubleClickRecognizer();

        public Wrapper Wrapper => _renderer.Wrapper;

        #endregion

        #region ctor

        public TextEditor(ITextEditorRenderer renderer, ITextEditorTextAdapter element, TextPaint paint_text, LineBreakMode line_break_mode, bool should_send_text_when_changed, bool should_send_text_when_finished)
        {
            _text_context = new TextRenderingContext();
            _pulse_animation = new SkiaCursorPulseAnimation();

            _paint_text = paint_text;
            _line_break_mode = line_break_mode;

            _renderer = renderer;
            _element = element;

            _should_send_text_when_changed = should_send_text_when_changed;
            _should_send_text_when_finished = should_send_text_when_finished;

            // _text_characters is still null here, so _ensureText always builds the list and a
            // first layout, and _text_layout is set once construction ends.
            _ensureText(element.GetTextByEditor());
        }

        #endregion

        /// <summary>
        /// Rebuilds only when the element's text differs from the editor's; otherwise the current
        /// list and selection stay as they are.
        /// </summary>
        public void SendForceUpdateTextFromElement()
        {
            _ensureText(_element.GetTextByEditor());
        }

        public void SendElementPropertyChanged(string propertyName)
        {
            // Every other property name is ignored.
            if (propertyName == "Text")
                _ensureText(_element.GetTextByEditor());
        }

        private void _invalidateLayout()
        {
            _layout_is_invalidated = true;
        }

        private void _updateLayout()
        {
            // HandleUpdated runs first so the list is current when CreateLayout reads it.
            _text_characters.HandleUpdated();

            var size = _renderer.GetTextSize();

            // Wrapping modes align text to the top, while any other mode centres its single line
            // vertically. Width and height are truncated to int, e.g. 120.9 becomes 120.
            _text_layout = _text_context.CreateLayout(_text_characters, _paint_text, new TextLayoutConstraints(
                _line_break_mode, TextAlignment.Start, _line_break_mode.IsAny(LineBreakMode.WordWrap, LineBreakMode.CharacterWrap) ? TextAlignment.Start : TextAlignment.Center, (int)size.Width, (int)size.Height, true, true)
            );
        }

        internal void EnsureSize(DrawSize size)
        {
            // Compares after truncation, so sizes of 100.2 and 100.8 both match a 100-wide layout
            // and cause no rebuild. The rebuild itself reads its size from _renderer.GetTextSize,
            // not from this argument.
            if (_text_layout == null || _text_layout.Constraints.Width != (int)size.Width || _text_layout.Constraints.Height != (int)size.Height)
                _updateLayout();
        }

        internal DrawSize GetContentSize()
        {
            // Valid at any time after construction, because the constructor always builds a
            // layout.
            return _text_layout.ContentSize;
        }

        private void _ensureText(string s)
        {
            // Skips the rebuild when paint and text already match, which keeps the selection
            // markers where they are.
            if (_text_characters == null || !_text_characters.MatchesPlainText(_paint_text, s))
            {
                _text_characters = TextCharacterList.FromPlainText(_text_context, _paint_text, s);
                _updateLayout();
            }
        }

        public void Draw(ICanvas canvas, DrawRect bounds_view, DrawPoint location_text)
        {
            // Rebuilding here rather than in each handler means a burst of keys between two draws
            // costs one layout.
            if (_layout_is_invalidated)
            {
                _updateLayout();
                _layout_is_invalidated = false;
            }

            // Exchange hands back the queued hook and leaves Empty in its place, so each queued
            // action runs once. It runs before the layout draws, so cut, paste or caret placement
            // done inside it appear in this same frame.
            Interlocked.Exchange(ref _before_next_drawcall, Events.Empty)?.Invoke(canvas, bounds_view, location_text);
            _text_layout.Draw(canvas, location_text, new TextDrawConstraints(_is_editing, _pulse_animation.PulseIntensity));
            Interlocked.Exchange(ref _after_next_drawcall, Events.Empty)?.Invoke(canvas, bounds_view, location_text);
        }

        public void StartEditing()
        {
            // Stopping before starting restarts the pulse if editing was already active; each
            // pulse change asks the renderer to redraw.
            _pulse_animation.Stop();
            _pulse_animation.Start();
            _pulse_animation.PulseChangedCommand = new Command(() => { _renderer.SendScheduleSkiaInvalidation(); });

            _is_editing = true;
        }

        public void StopEditing()
        {
            _is_editing = false;

            SendTextFinished();

            _pulse_animation.Stop();
        }

        public void SendTextFinished()
        {
            // Folds the latest edits into the list, then snapshots its plain text for undo,
            // whatever the send flags say.
            _text_characters.HandleUpdated();
            _handleHistorySave();

            if (_should_send_text_when_finished)
            {
                // Writes to the element only when its text differs, but always raises the finished
                // event while this mode is on.
                if (!_text_characters.MatchesPlainText(_paint_text, _element.GetTextByEditor()))
                    _element.SetTextByEditor(_text_characters.PlainText);
                _element.SendTextFinished();
            }
        }

        public void SendTextChanged()
        {
            // Called after every edit; per-change counterpart of SendTextFinished, gated by its
            // own flag.
            _text_characters.HandleUpdated();
            _handleHistorySave();

            if (_should_send_text_when_changed)
            {
                if (!_text_characters.MatchesPlainText(_paint_text, _element.GetTextByEditor()))
                    _element.SetTextByEditor(_text_characters.PlainText);
                _element.SendTextChanged();
            }
        }

        #region Keyboard

        public bool HandleKeyDown(SkiaKey key)
        {
            // Restarts the pulse stopwatch on every key press, whether or not the key is handled
            // below.
            _pulse_animation.RestartStopwatch();

#region Keyboard - Modifiers

            // Modifier keys only update _textinput. The empty body ends the chain, so they never
            // reach the character branch, and they still count as handled.
            if (_textinput.HandleKeyDown(key))
            {
            }

            #endregion
#region Keyboard - Deletion

            else if (key == SkiaKey.Back)
            {
                // Backspace with no character nodes between source and target removes the nearest
                // character before the source, skipping marker and other non-character nodes, e.g.
                // 'ab|c' becomes 'a|c'. With a selection, its characters are removed instead.
                var (selection_source, selection_target, _) = _text_characters.GetSelection();
                if (selection_source.CountUpTo(selection_target, n => n is TextNodeCharacter) == 0)
                {
                    var node = selection_source.Previous();
                    while (node is TextNodeCharacter == false && node != null)
                        node = node.Previous();
                    node?.Remove();
                }
                else
                {
                    selection_source.RemoveUpTo(selection_target, n => n is TextNodeCharacter);
                }

                SendTextChanged();
            }
            else if (key == SkiaKey.Delete)
            {
                // Delete mirrors Backspace but looks forward from the source, e.g. 'ab|c' becomes
                // 'ab|'.
                var (selection_source, selection_target, _) = _text_characters.GetSelection();
                if (selection_source.CountUpTo(selection_target, n => n is TextNodeCharacter) == 0)
                {
                    var node = selection_source.Next();
                    while (node is TextNodeCharacter == false && node != null)
                        node = node.Next();
                    node?.Remove();
                }
                else
                {
                    selection_source.RemoveUpTo(selection_target, n => n is TextNodeCharacter);
                }

                SendTextChanged();
            }

#endregion
#region Keyboard - Manipulate Location - Forward & Backward

            else if (key == SkiaKey.Right)
            {
                // With shift, only the target steps, which grows or shrinks the selection. Without
                // shift, the source steps one character and the target collapses onto it.
                if (_textinput.is_shift)
                    _moveSelectionTarget(+1);
                else
                    _moveSelectionSource(+1);
            }
            else if (key == SkiaKey.Left)
            {
                if (_textinput.is_shift)
                    _moveSelectionTarget(-1);
                else
                    _moveSelectionSource(-1);
            }

#endregion
#region Keyboard - Manipulate Location - Begin & End

            else if (key == SkiaKey.Up || key == SkiaKey.Home)
            {
                // Up and Home both jump to the start, and Down and End to the end; there is no
                // line-by-line movement.
                if (_textinput.is_shift)
                    _moveSelectionTarget(EditorPosition.Begin);
                else
                    _moveSelectionSource(EditorPosition.Begin);
            }
            else if (key == SkiaKey.Down || key == SkiaKey.End)
            {
                if (_textinput.is_shift)
                    _moveSelectionTarget(EditorPosition.End);
                else
                    _moveSelectionSource(EditorPosition.End);
            }

#endregion
#region Keyboard - ctrl/alt/altgr - <Letter>

            else if (_textinput.is_ctrl && key == SkiaKey.A)
            {
                // Moves the source to the start without taking the target along, then moves the
                // target to the end, so every character is selected.
                _moveSelectionSource(EditorPosition.Begin, false);
                _moveSelectionTarget(EditorPosition.End);
            }
            else if (_textinput.is_ctrl && key == SkiaKey.X)
            {
                // Cut, copy and paste are deferred to the next draw; cut and paste then save history
                // and notify the element like other edits.
                _before_next_drawcall += (canvas, bounds_view, location_text) =>
                {
                    // The selection is read at draw time, so it reflects any caret moves made
                    // after the key press. The selected characters are removed and the selection's
                    // text goes to the clipboard.
                    var (selection_source, selection_target, selection_text) = _text_characters.GetSelection();
                    selection_source.RemoveUpTo(selection_target, n => n is TextNodeCharacter);
                    Wrapper.Get<IClipboardService>().SetClipboardText(selection_text);
                    _updateLayout();
                    SendTextChanged();
                };
            }
            else if (_textinput.is_ctrl && key == SkiaKey.C)
            {
                _before_next_drawcall += (canvas, bounds_view, location_text) =>
                {
                    var (selection_source, selection_target, selection_text) = _text_characters.GetSelection();
                    // Copy changes no text, so it neither saves history nor notifies the element.
                    Wrapper.Get<IClipboardService>().SetClipboardText(selection_text);
                    _updateLayout();
                };
            }
            else if (_textinput.is_ctrl && key == SkiaKey.V)
            {
                _before_next_drawcall += (canvas, bounds_view, location_text) =>
                {
                    var (selection_source, selection_target, _) = _text_characters.GetSelection();
                    // Selected characters are removed first, so pasting replaces a selection.
                    selection_source.RemoveUpTo(selection_target, n => n is TextNodeCharacter);

                    foreach (var character in Wrapper.Get<IClipboardService>().GetClipboardText().ToCharArray())
                    {
                        TextNodeBase node = new TextNodeCharacter(new TextCharacter(character, _paint_text, _text_context, is_real: true));
                        // Each character goes directly before the source, so repeated Prepend
                        // keeps clipboard order: pasting 'xy' at 'a|b' gives 'axy|b'.
                        selection_source.Prepend(node);
                    }
                    _updateLayout();
                    SendTextChanged();
                };
            }
            else if (_textinput.is_ctrl && key == SkiaKey.Z)
            {
                // Undo and redo replace the whole list; the fall-through to _invalidateLayout
                // below rebuilds its layout.
                _handleHistoryBack();
            }
            else if (_textinput.is_ctrl && key == SkiaKey.Y)
            {
                _handleHistoryForward();
            }

#endregion
#region Keyboard - (did not map to character yet)

            else if (key == SkiaKey.Escape)
            {
                // Escape finishes the text and gives up focus in every line-break mode.
                SendTextFinished();
                _renderer.SendUnfocus();
            }

            else if (key == SkiaKey.Return && _line_break_mode.IsNone(LineBreakMode.CharacterWrap, LineBreakMode.WordWrap))
            {
                // In a non-wrapping editor, Return ends editing like Escape. With CharacterWrap or
                // WordWrap it falls through to ToChar and inserts a newline.
                SendTextFinished();
                _renderer.SendUnfocus();
            }

#endregion
#region Keyboard - Character

            else if (_textinput.ToChar(key, out var character))
            {
                // Only reached by keys not consumed above, so ctrl shortcuts are never typed as
                // characters.
                _handleCharacter(character);
                SendTextChanged();
            }
            else
            {
                // An unhandled key returns false without invalidating the layout.
                return false;
            }

#endregion
#region Keyboard - Finish up

            // Every handled key, including pure modifiers and caret moves, marks the layout stale.
            _invalidateLayout();

            if (TextRenderingConfig.DEBUG_EDITOR)
                Log.RemoveLater(_text_characters.Print());

            return true;

#endregion
        }


        /// <summary>
        /// Same selection steps as ctrl+A, for callers outside the keyboard path.
        /// </summary>
        public void SendSelectAll()
        {
            _moveSelectionSource(EditorPosition.Begin, false);
            _moveSelectionTarget(EditorPosition.End);
        }

        /// <summary>
        /// Collapses the selection at the start; SendSelectNothingEnd does the same at the end.
        /// </summary>
        public void SendSelectNothingBegin()
        {
            _moveSelectionSource(EditorPosition.Begin);
        }

        public void SendSelectNothingEnd()
        {
            _moveSelectionSource(EditorPosition.End);
        }

        public bool HandleKeyUp(SkiaKey key)
        {
            // The result is ignored, so every key-up reports handled.
            _textinput.HandleKeyUp(key);
            return true;
        }

        #endregion

        #region TextInput

        public bool HandleTextInput(string text)
        {
            Log.Debug("HandleTextInput: " + text);
            // Inserts every character before a single SendTextChanged, so a whole string becomes
            // one undo snapshot and one change notification.
            foreach (var character in text)
                _handleCharacter(character);
            SendTextChanged();
            return true;
        }

        public bool HandleCharacter(char c)
        {
            Log.Debug($"HandleCharacter: {c}");
            // Unlike HandleTextInput, this notifies once per character.
            var ret = _handleCharacter(c);
            SendTextChanged();
            return ret;
        }

        private bool _handleCharacter(char c)
        {
            TextNodeBase node = new TextNodeCharacter(new TextCharacter(c, _paint_text, _text_context, is_real: true));

            var (selection_source, selection_target, _) = _text_characters.GetSelection();

            // If there are any (real) characters between source and target, remove those.
            if (selection_source.CountUpTo(selection_target, n => n is TextNodeCharacter) != 0)
            {
                selection_source.RemoveUpTo(selection_target, n => n is TextNodeCharacter);
            }

            // Append the character to the source.
            selection_source.Append(node);


            // Find the selection source, remove it, and append it to the new character ...
            var new_selection_source = _text_characters.FindNode<TextNodeSelectionSource>();
            new_selection_source.Remove();


            // ... and do the same with the selection target.
            var new_selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();
            new_selection_target.Remove();

            // Appending the target first and the source second leaves the order node, source,
            // target: a collapsed selection right after the typed character, e.g. typing 'x' at
            // 'a|b' gives 'ax|b'.
            node.Append(new_selection_target);
            node.Append(new_selection_source);

            _invalidateLayout();
            // Returns true in every case, so HandleCharacter reports every character as handled.
            return true;
        }

        #endregion

        #region Mouse

        internal void HandleMouseLeftDown(DrawPoint p)
        {
            // A press the recognizer counts as a double click selects all and skips caret
            // placement.
            if (_doubleclick_recognizer.CheckIsDoubleClick())
            {
                _moveSelectionSource(EditorPosition.Begin, false);
                _moveSelectionTarget(EditorPosition.End);
                _invalidateLayout();
                return;
            }

            // Shift is read now because the hook runs at the next draw, when the key may already
            // be released.
            var was_shift = _textinput.is_shift;

            _before_next_drawcall += (canvas, bounds_view, location_text) =>
            {
                // The press point is turned into text coordinates here, because location_text is
                // only known at draw time.
                if (_findNodeUnderCursor(p - location_text, out var node, out var prefer_left_side))
                {
                    if (was_shift)
                    {
                        // A shift-click moves only the target, extending the selection from the
                        // existing source.
                        var selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();
                        selection_target.Remove();

                        if (prefer_left_side)
                            node.Prepend(selection_target);
                        else
                            node.Append(selection_target);
                    }
                    else
                    {
                        // A plain click places the source on the chosen side of the nearest
                        // character and then collapses the target onto it.
                        var new_selection_source = _text_characters.FindNode<TextNodeSelectionSource>();
                        new_selection_source.Remove();

                        if (prefer_left_side)
                            node.Prepend(new_selection_source);
                        else
                            node.Append(new_selection_source);


                        var new_selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();
                        new_selection_target.Remove();
                        new_selection_source.Append(new_selection_target);
                    }


                    // Rebuilt at once because the layout draw follows directly after this hook.
                    _updateLayout();


                    if (TextRenderingConfig.DEBUG_EDITOR)
                        Log.RemoveLater(_text_characters.Print());

                }
            };
        }

        /// <summary>
        /// Finds the character nearest the point among those whose vertical centre lies within 0.8
        /// line heights of it, and reports whether the point lies left of that centre. E.g. a line
        /// height of 20 gives a band of 16; a centre at (50,10) and a point at (45,12) qualify,
        /// with squared distance 25 + 4 = 29 and the left side preferred.
        /// </summary>
        private bool _findNodeUnderCursor(DrawPoint cursor_point, out TextNodeBase result_node, out bool result_prefer_left_side)
        {
            var font_height = _paint_text.GetLineHeight();
            var minimum_distance = double.MaxValue;
            var minimum_prefer_left_side = false;
            TextNodeBase minimum_node = null;

            foreach (var (index, node, character) in _text_characters.EnumerateCharacterNodes())
            {
                // Reads rectangles from the last layout, which is why callers use this from draw
                // hooks after the layout is current.
                var p = new DrawPoint(character.Layout.Rect.MidX, character.Layout.Rect.MidY);
                if (Math.Abs(p.Y - cursor_point.Y) < (font_height * 0.8))
                {
                    // Calculate the distance / vector from cursor to character.
                    var distance_sq = ((p.X - cursor_point.X) * (p.X - cursor_point.X)) + (p.Y - cursor_point.Y) * (p.Y - cursor_point.Y);
                    var prefer_left_side = cursor_point.X < p.X;

                    // Use the character as the minimal vector.
                    if (distance_sq < minimum_distance)
                    {
                        // The comparison is strict, so of two equally distant characters the first
                        // enumerated wins.
                        minimum_distance = distance_sq;
                        minimum_prefer_left_side = prefer_left_side;
                        minimum_node = node;
                    }
                }
            }

            if (minimum_node is null)
            {
                // This could happen e.g. when the input field is empty.
                // For this case, we'll get the last available node, or the start node.

                minimum_node = _text_characters.EnumerateCharacterNodes().Select(t => t.Item2).LastOrDefault() ?? _text_characters.NodeStart;
                // The fallback always attaches after the chosen node.
                minimum_prefer_left_side = false;
            }

            result_node = minimum_node;
            result_prefer_left_side = minimum_prefer_left_side;

            // False only when there is neither a character node nor a start node.
            return result_node != null;
        }

        /// <summary>
        /// Does nothing; the press handler already queued the caret placement.
        /// </summary>
        internal void HandleMouseLeftUp(DrawPoint p)
        {
        }

        #endregion

        #region Mouse - Drag & Drop

        /// <summary>
        /// Drag start, cancel and stop only report the event as handled; only moves change the
        /// selection.
        /// </summary>
        internal bool HandleMouseDragStart(DrawPoint p)
        {
            return true;
        }

        internal bool HandleMouseDragMove(SkiaDragEventArgs e)
        {
            // We queue the drag & drop move up for the next draw time, so that we're able to actually calculate the position on the localized control,
            // which won't work at the time when the user moves the pointer relative to the surface for the renderer.

            _before_next_drawcall += (canvas, bounds_view, location_text) =>
            {
                if (_findNodeUnderCursor(e.PointCurrent - location_text, out var node, out var prefer_left_side))
                {
                    // Only the target follows the pointer, so the source stays where the press put
                    // it and the drag selects the span between them.
                    var old_selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();
                    old_selection_target.Remove();

                    if (prefer_left_side)
                        node.Prepend(old_selection_target);
                    else
                        node.Append(old_selection_target);

                    _updateLayout();
                }
            };

            return true;
        }

        internal bool HandleMouseDragCancel(SkiaDragEventArgs e)
        {
            return true;
        }

        internal bool HandleMouseDragStop(SkiaDragEventArgs e)
        {
            return true;
        }

        #endregion

        private void _handleHistoryBack()
        {
            if (_history_back.Count == 0)
                return;

            var now = _text_characters.PlainText;
            var before = _history_back.Pop();
            // Skips snapshots equal to the current text, since the last save usually recorded it.
            // E.g. after typing 'a' then 'b' the stack holds a, ab; undo pops ab, finds it equal
            // to the current text, and pops a.
            while (before == now && _history_back.Count != 0)
                before = _history_back.Pop();

            // The current text goes onto the redo stack unless it is already on top.
            if (_history_forward.Count == 0 || _history_forward.Peek() != now)
                _history_forward.Push(now);

            // The list is rebuilt from plain text, so the selection is whatever FromPlainText sets
            // up, not the previous caret position.
            _text_characters = TextCharacterList.FromPlainText(_text_context, _paint_text, before);

            // SendTextChanged saves the restored text back onto the undo stack; the next undo skips
            // entries equal to the current text.
            SendTextChanged();
        }

        private void _handleHistoryForward()
        {
            if (_history_forward.Count == 0)
                return;

            var now = _text_characters.PlainText;
            var forward = _history_forward.Pop();

            // Mirrors undo: the current text is kept for undo unless it already sits on top.
            if (_history_back.Count == 0 || _history_back.Peek() != now)
                _history_back.Push(now);

            _text_characters = TextCharacterList.FromPlainText(_text_context, _paint_text, forward);

            SendTextChanged();
        }

        private void _handleHistorySave()
        {
            // Pushes the current text unless it equals the top, so repeated saves of the same text
            // leave one entry.
            var next = _text_characters.PlainText;
            if (_history_back.Count != 0)
            {
                var last = _history_back.Peek();
                if (next != last)
                    _history_back.Push(next);
            }
            else
            {
                _history_back.Push(next);
            }
        }

        #region SelectionService

        /// <summary>
        /// Steps the source |value| times over character nodes, using MoveBack for positive counts
        /// and MoveFront for negative ones. with_target then collapses the target onto the source.
        /// </summary>
        private void _moveSelectionSource(int value, bool with_target = true)
        {
            var selection_source = _text_characters.FindNode<TextNodeSelectionSource>();

            if (value == 0)
            {
                // What would be the purpose of having 0 here?
            }
            else
            {
                if (value > 0)
                {
                    for (var i = value; i > 0; i--)
                        selection_source.MoveBack(over_node => over_node is TextNodeCharacter);
                }
                else
                {
                    for (var i = value; i < 0; i++)
                        selection_source.MoveFront(over_node => over_node is TextNodeCharacter);
                }
            }

            if (with_target)
            {
                var selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();
                selection_target.Remove();
                selection_source.Append(selection_target);
            }
        }

        /// <summary>
        /// Same stepping for the target alone; the source stays put, so the two markers span a
        /// selection.
        /// </summary>
        private void _moveSelectionTarget(int value)
        {
            var selection_target = _text_characters.FindNode<TextNodeSelectionTarget>();

            if (value == 0)
            {
                // See _moveSelectionSource above.
            }
            else
            {
                if (value > 0)
                {
                    for (var i = value; i > 0; i--)
                        selection_target.MoveBack(over_node => over_node is TextNodeCharacter);
                }
                else
                {
                    for (var i = value; i < 0; i++)
                        selection_target.MoveFront(over_node => over_node is TextNodeCharacter);
                }
            }
        }

        /// <summary>
        /// Begin places the marker right after the start node; End and any other value place it
        /// right before the stop node.
        /// </summary>
        private void _moveSelectionSource(EditorPosition pos, bool with_target = true)
        {
            var source = _text_characters.FindNode<TextNodeSelectionSource>();
            source.Remove();

            switch (pos)
            {
                case EditorPosition.Begin:
                    _text_characters.FindNode<TextNodeStart>().Append(source);
                    break;
                case EditorPosition.End:
                default:
                    _text_characters.FindNode<TextNodeStop>().Prepend(source);
                    break;
            }

            if (with_target)
            {
                var target = _text_characters.FindNode<TextNodeSelectionTarget>();
                target.Remove();
                source.Append(target);
            }
        }

        /// <summary>
        /// The target counterpart of the positional source move, leaving the source where it is.
        /// </summary>
        private void _moveSelectionTarget(EditorPosition pos)
        {
            var target = _text_characters.FindNode<TextNodeSelectionTarget>();
            target.Remove();

            switch (pos)
            {
                case EditorPosition.Begin:
                    _text_characters.FindNode<TextNodeStart>().Append(target);
                    break;
                case EditorPosition.End:
                default:
                    _text_characters.FindNode<TextNodeStop>().Prepend(target);
                    break;
            }
        }

        #endregion
    }
}
