/*
 * Two dropdown survey fields. FmsSpinner offers the field's fixed string values, while
 * FmsSpinnerShop lists model rows belonging to the survey action's shop and can offer a "new"
 * entry that creates a row through a caller's callback and then selects it. Both must be
 * initialized before loading. On save they write the selected key under the field Id only when
 * something is chosen, on load they restore it, and they are valid only while the selection is not
 * the empty option.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Linq;
using System;

namespace ALVITIA.Framework {
    public class FmsSpinner : FmsControl {
        /// <summary>
        /// Built in Initialize; every later member reads it, so calling them earlier would fail.
        /// </summary>
        SelectBox dropdown;

        public FmsSpinner(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        public override void Initialize(FmsSurveyActionModel fms_survey_action) {
            _tryAddHeader();
            _tryAddLabel();

            dropdown = new SelectBox(_window_context) {
                Title = _data.Header ?? string.Empty,
                Source = OptionSource.Create(() => {
                    // The empty option comes first so the box can show no choice, and each value
                    // string becomes its own option.
                    return new Option[] { Option.EmptyOption }.Concat(_data.Values.Select(Option.FromString));
                })
            };

            // Any selection change forwards its reason to ValueChangedAsync, which keeps
            // validation current.
            dropdown.SetTriggerValidationFunction(async (control, reason) => {
                await ValueChangedAsync(reason);
            });

            _addView(dropdown, fill_horizontally: true);
        }

        public override Task LoadAsync(ActionDataJson actionData) {
            // A missing key leaves the selection unchanged, while a blank or whitespace value
            // resets it to the empty option.
            if (actionData.mValues.ContainsKey(_data.Id)) {
                if (string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]) == false) {
                    dropdown.SelectedOption = Option.FromString(actionData.mValues[_data.Id]);
                } else {
                    dropdown.SelectedOption = Option.EmptyOption;
                }
            }

            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData) {
            // When nothing is selected, no write is made, so any value already stored under the Id
            // is kept.
            if (dropdown.SelectedOption.IsEmpty == false) {
                actionData.mValues[_data.Id] = (string)dropdown.SelectedOption.Key;
            }

            return Task.CompletedTask;
        }

        public override bool PerformValidation() {
            var valid = dropdown.SelectedOption.IsEmpty == false;
            ValidationScope.IsValid[dropdown] = valid;
            return valid;
        }

        /// <summary>
        /// Returns the key's Value even when the empty option is selected.
        /// </summary>
        public override string[] Values => new string[] { dropdown.SelectedOption.Key.Value };
    }

    public class FmsSpinnerShop<T> : FmsControl where T : Model, IShopReference {
        readonly AbstractService<T> _service;
        /// <summary>
        /// Invoked with the row that matches the newly picked key.
        /// </summary>
        readonly Func<T, Task> _on_selected;
        /// <summary>
        /// Receives a callback that it must call with the created model to select it.
        /// </summary>
        readonly Func<Func<T, Task>, Task> _on_new;
        SelectBox dropdown;

        public FmsSpinnerShop(IWindowContext window_context,
            FmsJsonData data,
            AbstractService<T> service,
            int depth,
            Func<T, Task> on_selected = null,
            Func<Func<T, Task>, Task> on_new = null) : base(window_context, data, depth) {
            _service = service;
            _on_selected = on_selected;
            _on_new = on_new;
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action) {
            _tryAddHeader();
            _tryAddLabel();
            dropdown = new SelectBox(_window_context) {
                Title = _data.Header ?? string.Empty
            };

            var server_id = fms_survey_action.server_id;
            var shop_id = fms_survey_action.shop_id;
            // Cleared while the new-entry callback sets the selection itself, so the
            // option-selected handler returns early then, instead of invoking _on_selected, and
            // the callback raises ValueChanged once on its own.
            bool autoedit_enabled = true;

            if (_on_new != null) {
                dropdown.NewEntryText = "#new " + Tables.GetTableName(typeof(T));
                dropdown.NewSelectedCommand = new Command<OptionSelectedEventArgs>(e => {
                    _on_new?.Invoke(async model_created => {
                        autoedit_enabled = false;
                        dropdown.SelectedOption = model_created.ToOptionLong();
                        // The source is rebuilt so the newly created row appears in the list.
                        dropdown.Source = OptionSource.Create(() => _shopService());
                        ValueChanged(ValidationReason.Changed);
                        autoedit_enabled = true;
                        await Task.CompletedTask;
                    }).Forget();
                });
            }

            dropdown.Source = OptionSource.Create(() => _shopService());
            dropdown.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => {
                if (autoedit_enabled == false) {
                    return;
                }

                ValueChanged(ValidationReason.Changed);

                // The picked key is looked up under the action's server id, and _on_selected runs
                // fire-and-forget only when a row is found.
                var first_by_key = _service.GetById(fms_survey_action.server_id, (RowIdentifier)e.NewOptionKey);
                if (first_by_key != null) {
                    _on_selected?.Invoke(first_by_key).Forget();
                }
            });
#pragma warning disable RS0030 // Do not used banned APIs
            dropdown.NothingSelectedCommand = new Command<OptionSelectedEventArgs>(e => {
                ValueChanged(ValidationReason.Changed);
            });
#pragma warning restore RS0030 // Do not used banned APIs

            _addView(dropdown, fill_horizontally: true);

            // Captures server_id and shop_id as they were at Initialize. A non-generic source
            // returns its rows directly; otherwise rows are filtered by shop and then by server,
            // except when the server id is 0. For example, with server id 0 every row of the shop
            // is listed, whatever its server.
            IEnumerable<Option> _shopService() {
                IReadOnlyList<Model> all;
                if (_service is INonGenericOptionCollectionSource non_generic == true) {
                    all = non_generic.GetNonGenericRows(server_id, shop_id);
                } else {
                    all = _service.GetBy(row => row.shop_id == shop_id);
                    if (fms_survey_action.server_id != 0) {
                        all = all.Where(row => row.server_id == server_id).ToArray();
                    }
                }

                // The empty option is placed ahead of the rows so that no selection remains
                // possible.
                return all.Select(Table.ToOptionLong).Prepend(Option.EmptyOption);
            }
        }

        public override Task LoadAsync(ActionDataJson actionData) {
            if (actionData.mValues.ContainsKey(_data.Id)) {
                if (string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]) == false) {
                    // The stored text is parsed to a long and looked up with server id 0, unlike
                    // the selection handler, which passes the action's server id.
                    dropdown.SelectedOption = Table.ToOptionLong(_service.GetById(0, actionData.mValues[_data.Id].ToLong()));
                } else {
                    dropdown.SelectedOption = Option.EmptyOption;
                }
            }

            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData) {
            if (dropdown.SelectedOption.IsEmpty == false) {
                // The key is cast to string for storage, and it is only written when a row is
                // chosen.
                actionData.mValues[_data.Id] = (string)dropdown.SelectedOption.Key;
            }

            return Task.CompletedTask;
        }

        public override bool PerformValidation() {
            var valid = dropdown.SelectedOption.IsEmpty == false;
            ValidationScope.IsValid[dropdown] = valid;
            return valid;
        }

        /// <summary>
        /// Falls back to an empty string if the key's ToString returns null.
        /// </summary>
        public override string[] Values => new string[] { dropdown.SelectedOption.Key.ToString() ?? string.Empty };
    }
}
