/*
 * A Xamarin.Forms stack layout that shows one FMS survey as a form, lets the user save it, save
 * and complete it, or leave it, and keeps its state across serialization. The constructor only
 * stores its inputs and builds the three footer buttons. The form itself is built once the control
 * has appeared: an FmsParser is created from the survey, its views are placed between a header
 * frame and the buttons, and its data is loaded. Disappearing drops the parser and clears all
 * children, so each appearance rebuilds the form. Saves go through the parser and then raise
 * AfterModelSaved with the returned model.
 */
namespace ALVITIA.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading.Tasks;

    using ALVITIA.Forms;
    using ALVITIA.Models;
    using ALVITIA.Standard;

    using Xamarin.Forms;

    /// <summary>
    /// A control for survey action.
    /// </summary>
    public sealed class FmsSurveyActionControl : StackLayout, IControlWithNavigationEvents, ISerializableControl
    {
        // *************************************** Properties ***************************************

        /// <summary>
        /// Returns true if control was already initialized.
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Returns count how many times <see cref="OnAppearing"/> was invoked.
        /// </summary>
        public int TimesAppearing { get; set; }

        /// <summary>
        /// Returns count how many times <see cref="OnAppeared"/> was invoked.
        /// </summary>
        public int TimesAppeared { get; set; }

        /// <summary>
        /// Returns count how many times <see cref="OnDisappearing"/> was invoked.
        /// </summary>
        public int TimesDisappearing { get; set; }

        /// <summary>
        /// Returns count how many times <see cref="OnDisappeared"/> was invoked.
        /// </summary>
        public int TimesDisappeared { get; set; }
        /// <summary>
        /// The window progress token for saving FMS.
        /// </summary>
        public static readonly WindowProgressToken TokenSaveFms = (WindowProgressToken)48357387438948394L;

        /// <summary>
        /// Returns FMS survey action model.
        /// </summary>
        public FmsSurveyActionModel FmsSurveyAction => _fms_survey_action;


        // *************************************** State ****************************************

        /// <summary>
        /// Contains saved state.
        /// </summary>
        private readonly SerializableState _serializable_state = new SerializableState();

        // *************************************** State ****************************************

        /// <summary>
        /// The functions that is executed after model was saved.
        /// </summary>
        public Func<FmsSurveyActionModel, Task> AfterModelSaved = _ => Task.CompletedTask;

        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly FmsSurveyModel _fms_survey;
        private readonly ShopModel? _shop;
        /// <summary>
        /// Never null, because the constructor substitutes an empty dictionary when no reference
        /// data is given.
        /// </summary>
        private readonly ImmutableDictionary<string, object> _reference_data;

        private readonly ValidationSubmitTextButton _button_save_completed;
        private readonly TextButton _button_save;
        private readonly TextButton _button_cancel;
        /// <summary>
        /// May be null for a survey opened without an action; the parser constructor takes this
        /// field by ref and may assign it, and restoring serialized state can replace it too.
        /// </summary>
        private FmsSurveyActionModel? _fms_survey_action;
        /// <summary>
        /// Non-null only between a successful load and the next unload; saving and listing
        /// serializable children both check for null and then do nothing or yield nothing.
        /// </summary>
        private FmsParser? _fms_parser;
        /// <summary>
        /// While true, HandleBackButtonPressed reports a back press as handled and opens the cancel
        /// sheet instead; the sheet sets it false only for the duration of its own
        /// NavigateBackAsync call.
        /// </summary>
        private bool _block_back_button = true;

        // ********************************* Constructors *****************************************

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public FmsSurveyActionControl(IWindowContext window_context, FmsSurveyModel fms_survey, FmsSurveyActionModel? fms_survey_action, ShopModel? shop, IReadOnlyDictionary<string, object>? reference_data = null)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _fms_survey = fms_survey;
            _fms_survey_action = fms_survey_action;
            // The action model can supply the shop when none is passed; both may still be null,
            // and the header then leaves out the shop lines.
            _shop = shop ?? fms_survey_action?.GetShop();
            // Copies the caller's dictionary into an immutable one, or uses Empty, so the parser
            // never receives null.
            _reference_data = (reference_data != null ? reference_data.ToImmutableDictionary() : null) ?? ImmutableDictionary<string, object>.Empty;

            BackgroundColor = AppStyle.FmsBackgroundColor;
            this.Padding = new Thickness(10, 10, 10, 10);
            this.Spacing = 20;

            AppStyle.SetHasAutoBottomPadding(this, true);

            // The buttons are created once and kept in fields; unloading clears Children but not
            // these fields, so each load re-adds the same instances. Save and send is also the one
            // button handed to the parser.
            _button_save_completed = new ValidationSubmitTextButton(_window_context) { Text = "#save and send".Translate(), HeightRequest = 48,
                ClickedCommand = new Command(_showSaveCompletedDialog) };
            _button_save = new TextButton(_window_context) { Text = "#save".Translate(), HeightRequest = 48, ClickedCommand = new Command(_showSaveDialog) };
            _button_cancel = new TextButton(_window_context) { Text = "#cancel".Translate(), HeightRequest = 48, ClickedCommand = new Command(() => _showCancelDialog()) };
        }

        // ****************************** IControlWithNavigationEvents ******************************

        async Task IControlWithNavigationEvents.WhenAppearedAsync()
        {
            // The parser is created here rather than in the constructor, so Children stays empty
            // until the control has appeared.
            await _loadParserAsync();
        }

        async Task IControlWithNavigationEvents.WhenDisappearingAsync()
        {
            // Unloading when the page starts to disappear detaches the parser event and empties
            // Children, so the next appearance does not add a second header, form and footer.
            await _unloadParserAsync();
        }


        private async Task _loadParserAsync()
        {
            // Blank survey data cannot be parsed: the user is told, a mail is sent with the survey
            // id, the local survey table is reset, its cache is rebuilt, and the app goes to the
            // sync page without creating a parser.
            if(string.IsNullOrWhiteSpace(_fms_survey.GetFmsSurveyData()))
            {
                Dialogs.OpenMessageBox(_window_context, "Dieser Fragebogen hat keine Daten. Sie werden zur Synchronisierung weitergeleitet.");
                "Der Fragebogen {0} hat keine Daten.".Mail(_fms_survey.id);

                var db = _wrapper.Get<FmsSurveyService>().GetDatabaseConnection();
                db.ResetTable(typeof(FmsSurveyModel));
                // The cache is reset and then updated only after the table reset, so it reflects
                // the table's new state rather than its old rows.
                TableCacheService.ResetCache(db, typeof(FmsSurveyModel));
                TableCacheService.UpdateCache(db, typeof(FmsSurveyModel));
                _window_context.GetNavigation().NavigateTo(SyncPage.Get(_window_context));
                
                // Leaves _fms_parser null, so saving and child serialization do nothing for this
                // survey.
                return;
            }
                
            
            // Because the action is passed by ref, the field may hold a different model after this
            // call; the footer visibility and the state saving both read the field later.
            _fms_parser = new FmsParser(_window_context, _fms_survey, ref _fms_survey_action, _shop, _reference_data, _serializable_state, new[] { _button_save_completed }.ToImmutableArray());

            // ParseAsync must finish before Views is read. The resulting order in Children is
            // header frame, survey views, then the three buttons.
            await _fms_parser.ParseAsync();

            _addHeader();
            foreach(var v in _fms_parser.Views)
            {
                Children.Add(v);
            }
            _addFooter();

            // Invalidating once after all children are added makes the stack recompute its size
            // for the new content.
            InvalidateLayout();
            InvalidateMeasure();

            // Subscribed after the views are in place and before LoadAsync, so checks raised while
            // loading reach the handler; _unloadParserAsync removes the subscription.
            _fms_parser.HandleRequiredFieldsChecked += _handleRequiredFieldsChecked;

            await _fms_parser.LoadAsync();
        }

        private async Task _unloadParserAsync()
        {
            // Without a parser, only Children is cleared, which also removes the header and
            // footer.
            if(_fms_parser != null)
            {
                _fms_parser.HandleRequiredFieldsChecked -= _handleRequiredFieldsChecked;
                // Dropping the reference turns _saveAsync and GetSerializableChildren into no-ops
                // until the next load.
                _fms_parser = null;
            }

            Children.Clear();
        }


        // ****************************** IInitializableControl ******************************

        /// <inheritdoc />
        public Task WhenInitializingAsync()
        {
            // No work at initialization; the form is built in WhenAppearedAsync.
            return Task.CompletedTask;
        }


        /// <inheritdoc />
        public Task WhenAppearingAsync()
        {
            // No work before appearing; loading waits for WhenAppearedAsync.
            return Task.CompletedTask;
        }


        /// <inheritdoc />
        public Task WhenDisappearedAsync()
        {
            // No work after disappearing; unloading already happened in WhenDisappearingAsync.
            return Task.CompletedTask;
        }


        private void _addHeader()
        {
            var ft = new FormattedString();

            // Name

            if(_fms_survey != null)
            {
                // The survey name is bold and followed by a blank line; when NullIfEmpty yields
                // null, the survey's JSON is shown instead.
                ft.Spans.Add(
                    new Span
                    {
                        Text = (_fms_survey.fms_survey_name?.NullIfEmpty() ?? this._fms_survey.ToJson()) + $"\n \n",
                        FontAttributes = FontAttributes.Bold,
                    });
            }

            // The shop id and label are added only when a shop was given or came from the action
            // model.
            if(_shop != null)
            {
                ft.Spans.Add(new Span { Text = "#shop_ext_id1 label: ".Translate(), FontAttributes = FontAttributes.Bold });
                ft.Spans.Add(new Span { Text = $"{_shop.shop_ext_id1}\n" });

                ft.Spans.Add(new Span { Text = "#shop: ".Translate(), FontAttributes = FontAttributes.Bold });
                ft.Spans.Add(new Span { Text = _shop.ToLabelLong() });
            }

            Children.Add(
                new FrameControl(_window_context) { Content = new FormattedTextControl(_window_context) { FormattedText = ft, LineBreakMode = LineBreakMode.WordWrap }, 
                    BackgroundColor = Color.FromHex("#9ae1ff"), BorderColor = AppStyle.FmsOutlineColor, Padding = 15 });
        }


        private void _addFooter()
        {
            // All three buttons are added on every load and then hidden through visibility flags;
            // the cancel button's visibility is not set here, so it stays visible.
            Children.Add(_button_save_completed);
            Children.Add(_button_save);
            Children.Add(_button_cancel);

            // Save and send is visible only when the survey flag is 0 and the action is absent or
            // not completed. For example, flag 0 with is_completed 1 hides it, so a completed
            // action shows neither save button.
            ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_button_save_completed] = _fms_survey.fms_survey_hide_btn_savesend == 0u && (_fms_survey_action == null || _fms_survey_action.fms_survey_action_is_completed != 1u);
            ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_button_save] = _fms_survey.fms_survey_hide_btn_save == 0u && (_fms_survey_action == null || _fms_survey_action.fms_survey_action_is_completed != 1u);
        }


        /// <summary>
        /// Receives the parser's required-fields result but does nothing with it.
        /// </summary>
        private void _handleRequiredFieldsChecked(bool value)
        {
        }


        /// <summary>
        /// Returns true if back button press was handled.
        /// </summary>
        public bool HandleBackButtonPressed()
        {
            // Returning true consumes the back press, and the cancel sheet then decides whether to
            // leave.
            if(_block_back_button)
            {
                _showCancelDialog();

                return true;
            }

            // The press passes through only while the sheet's own back navigation is running.
            return false;
        }


        /// <summary>
        /// completed is true for save and send and null for the plain save paths; it is passed
        /// unchanged to the parser.
        /// </summary>
        private async Task _saveAsync(bool? completed)
        {
            // No parser means nothing was loaded, either because the survey data was blank or
            // because the control was unloaded, so there is nothing to save.
            if(_fms_parser == null)
                return;

            var fms_survey_action = await _fms_parser.SaveAsync(completed);

            // A null result from the parser skips the callback; the default callback just returns
            // a completed task.
            if(fms_survey_action != null)
            {
                // Notify the page that model was saved
                await this.AfterModelSaved(fms_survey_action);
            }
        }


        private void _showSaveCompletedDialog()
        {
            Dialogs.OpenConfirmDialog(
                new ConfirmDialogParameters(_window_context)
                {
                    Title = "FMS",
                    Message = "#fms do you want to complete survey now it cannot be edited later",
                    ButtonConfirm = "#yes",
                    ButtonCancel = "#no",
                    HandleResult = async (res) =>
                    {
                        try
                        {
                            // The progress token starts before the answer is checked, so a No
                            // answer also starts it briefly; the finally block stops it on every
                            // path.
                            _window_context.GetWindowProgressHandler().Start(TokenSaveFms);

                            if(res)
                            {
                                // Navigation back follows only a finished save; an exception skips
                                // it, is logged and shown, and the user stays on the form.
                                await _saveAsync(true);
                                await _window_context.GetNavigation().NavigateBackAsync();
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Fatal(ex);
                            Dialogs.OpenMessageBox(_window_context, ex);
                        }
                        finally
                        {
                            _window_context.GetWindowProgressHandler().Stop(TokenSaveFms);
                        }
                    }
                });
        }


        /// <summary>
        /// Same flow as the save and send dialog, except that null instead of true is passed as
        /// completed.
        /// </summary>
        private void _showSaveDialog()
        {
            Dialogs.OpenConfirmDialog(
                new ConfirmDialogParameters(_window_context)
                {
                    Title = "FMS",
                    Message = "#fms do you want to save survey",
                    ButtonConfirm = "#yes",
                    ButtonCancel = "#no",
                    HandleResult = async (res) =>
                    {
                        try
                        {
                            _window_context.GetWindowProgressHandler().Start(TokenSaveFms);

                            if(res)
                            {
                                await _saveAsync(null);
                                await _window_context.GetNavigation().NavigateBackAsync();
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Fatal(ex);
                            Dialogs.OpenMessageBox(_window_context, ex);
                        }
                        finally
                        {
                            _window_context.GetWindowProgressHandler().Stop(TokenSaveFms);
                        }
                    }
                });
        }


        private void _showCancelDialog()
        {
            // The labels are translated once and kept in locals because the chosen text is
            // compared against these same strings.
            var text_save_and_close = "#fms save and close".Translate();
            var text_do_not_save_and_close = "#fms do not save and close".Translate();
            var text_save_and_do_not_close = "#fms save and do not close".Translate();
            var text_do_not_save_and_do_not_close = "#fms do not save and do not close".Translate();

            // When the survey hides the save button, both save options become null and are
            // filtered out, leaving only the option to close without saving; the label for neither
            // saving nor closing is never offered.
            Dialogs.OpenActionSheet(
                new ActionSheetParameters(_window_context)
                {
                    Title = "#fms do you want to leave survey without saving".Translate(),
                    Buttons =
                    (new[]
                    {
                        _fms_survey.fms_survey_hide_btn_save == 0u ? text_save_and_close : null,
                        text_do_not_save_and_close,
                        _fms_survey.fms_survey_hide_btn_save == 0u ? text_save_and_do_not_close : null,
                    }).Where(b => b != null).ToImmutableArray(),
                    HandleResult = async (user_selection) =>
                    {
                        // A null selection or the literal "Cancel" does nothing; text that matches
                        // none of the labels also falls through.
                        if(user_selection != null && user_selection != "Cancel")
                        {
                            if(user_selection == text_save_and_close)
                            {
                                // Closes even if the parser returned no model; an exception from
                                // the save escapes before the flag is cleared or navigation
                                // starts.
                                await _saveAsync(null);

                                // The flag is restored after navigation so that back presses are
                                // intercepted again if the control stays or is shown again.
                                _block_back_button = false;
                                await _window_context.GetNavigation().NavigateBackAsync();
                                _block_back_button = true;
                            }
                            else if(user_selection == text_do_not_save_and_close)
                            {
                                _block_back_button = false;
                                await _window_context.GetNavigation().NavigateBackAsync();
                                _block_back_button = true;
                            }
                            else if(user_selection == text_save_and_do_not_close)
                            {
                                // Saves and keeps the form open; the back-button flag is left
                                // unchanged.
                                await _saveAsync(null);
                            }
                            else if(user_selection == text_do_not_save_and_do_not_close)
                            {
                            }
                        }
                    }
                });
        }


        string ISerializableControl.GetSerializableName()
        {
            // Gives no name; the null-forgiving operator only satisfies the non-nullable return
            // type.
            return null!;
        }


        IEnumerable<object> ISerializableControl.GetSerializableChildren()
        {
            // Yields the parser's FMS controls, or nothing when no parser is loaded, so a blank or
            // unloaded survey serializes no children.
            foreach(var control in _fms_parser?.AllFmsControls ?? Enumerable.Empty<FmsControl>())
            {
                yield return control;
            }
        }


        ALVITIA.Forms.SerializableState ISerializableControl.GetSerializableState()
        {
            // The action is stored only once it is saved locally; otherwise the returned object
            // keeps whatever was set earlier, including by the parser, which was given this same
            // state object.
            if(_fms_survey_action != null && _fms_survey_action.IsSavedLocally)
            {
                _serializable_state.SetModel("fms_survey_action", _fms_survey_action);
            }

            return _serializable_state;
        }


        async Task ISerializableControl.RestoreSerializedStateAsync(ALVITIA.Forms.SerializedState state)
        {
            // Restore FmsSurveyActionModel

            var saved_fms_survey_action = state.GetModel<FmsSurveyActionModel, FmsSurveyActionService>("fms_survey_action", _window_context);

            // The parser is rebuilt only when the stored model exists and differs from the current
            // one by !=; otherwise the current parser is kept.
            if(saved_fms_survey_action != null && saved_fms_survey_action != _fms_survey_action)
            {
                (@"Restore fms_survey_action '{0}' over '{1}'".Format(saved_fms_survey_action, _fms_survey_action)).Information();

                // Reset the parser

                await _unloadParserAsync();

                // Assigned between unload and load so that the new parser receives the restored
                // model through its ref parameter.
                _fms_survey_action = saved_fms_survey_action;
                
                // With blank survey data this goes to the sync page and leaves no parser, so the
                // parser restore step below is skipped.
                await _loadParserAsync();
            }
            else
            {
                (@"Do not restore fms_survey_action '{0}' over '{1}'".Format(saved_fms_survey_action, _fms_survey_action)).Information();
            }

            // Restore FMS state

            if(_fms_parser != null)
                await _fms_parser.RestoreSerializedStateAsync(state);
        }
        
        
    }
}
