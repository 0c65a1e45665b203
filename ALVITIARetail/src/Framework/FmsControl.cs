/*
 * Base for survey controls built from JSON item data. A subclass's Initialize adds its views
 * through _addView, LoadAsync and SaveAsync move its answer in and out of an ActionDataJson, and
 * user edits call ValueChanged to run the shared ValueChangedCommand. Views are kept in the order
 * they are added, so a header added first appears above the input. Children and SelfAndChildren
 * let container controls expose nested controls, and the ISerializableControl members identify
 * each control by its data Id for saving and restoring state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public abstract class FmsControl : ISerializableControl
    {
        protected readonly IWindowContext _window_context;
        protected FmsJsonData _data;
        protected int _depth;

        protected readonly SerializableState _serializable_state = new SerializableState();
        protected readonly AtomicArray<View> _views = new AtomicArray<View>();

        public FmsControl[] AllControls = new FmsControl[0];

        protected FmsControl(IWindowContext window_context, FmsJsonData data, int depth)
        {
            _window_context = window_context;
            _data = data;
            _depth = depth;
        }

        protected Wrapper _wrapper => _window_context.Wrapper;

        public abstract void Initialize(FmsSurveyActionModel fms_survey_action);

        public ImmutableArray<View> Views => _views.ImmutableArray;
        public virtual FmsControl[] Children => new FmsControl[0];
        /// <summary>
        /// Walks the tree depth-first in pre-order: a control A with child B, which has child C,
        /// yields A, B, C.
        /// </summary>
        public virtual IEnumerable<FmsControl> SelfAndChildren => new FmsControl[] { this }.Concat(Children.SelectMany(c => c.SelfAndChildren));

        public AsyncCommand<ValidationReason> ValueChangedCommand { get; set; }
        /// <summary>
        /// Starts the command without awaiting it; use ValueChangedAsync when the caller must wait.
        /// Both need ValueChangedCommand to be set first.
        /// </summary>
        protected void ValueChanged(ValidationReason reason) =>
            ValueChangedCommand.ExecuteAsync(reason).Forget();
        protected async Task ValueChangedAsync(ValidationReason reason) =>
            await ValueChangedCommand.ExecuteAsync(reason);

        protected void _tryAddHeader()
        {
            if (!string.IsNullOrWhiteSpace(_data.Header))
            {
                var labelHeader = new TextControl(_window_context)
                {
                    Text = _data.Header,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.WordWrap
                };

                _addView(labelHeader);
            }
        }

        /// <summary>
        /// Uses the same styling as the header but takes its text from Label; whitespace-only text
        /// adds nothing.
        /// </summary>
        protected void _tryAddLabel()
        {
            if (!string.IsNullOrWhiteSpace(_data.Label))
            {
                var label = new TextControl(_window_context)
                {
                    Text = _data.Label,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.WordWrap
                };

                _addView(label);
            }
        }

        /// <summary>
        /// Null views are ignored; fill_horizontally stretches the view across the control.
        /// </summary>
        protected void _addView(View view, bool validated = false, bool fill_horizontally = false)
        {
            if (view == null)
            {
                return;
            }

            if (fill_horizontally)
            {
                view.HorizontalOptions = LayoutOptions.FillAndExpand;
            }

            if (validated)
            {
                // The view is marked Required when IsRequired is any nonzero value, and otherwise
                // only Enabled. It is then wrapped in a ValidatableElementLayout, and the wrapper
                // is what gets listed.
                view.SetIsValidatableScoped("Data.IsRequired", _data.IsRequired != 0 ? Validatability.Required : Validatability.Enabled);

                _views.Add(new ValidatableElementLayout(_window_context)
                {
                    Content = view
                });
            }
            else
            {
                _views.Add(view);
            }
        }

        /// <summary>
        /// Controls that do not override this always pass validation.
        /// </summary>
        public virtual bool PerformValidation() => true;

        /// <summary>
        /// A control with no views counts as not visible.
        /// </summary>
        public virtual bool IsVisible => Views.Any(v => v.IsVisible);
        public FmsJsonData Data => _data;

        public abstract Task LoadAsync(ActionDataJson actionData);
        public abstract Task SaveAsync(ActionDataJson actionData);
        public abstract string[] Values { get; }

        string ISerializableControl.GetSerializableName()
        {
            return _data.Id;
        }
        /// <summary>
        /// Forwards to the protected virtual so that subclasses can supply children without
        /// reimplementing the interface; the base yields none.
        /// </summary>
        IEnumerable<object> ISerializableControl.GetSerializableChildren()
        {
            foreach (var x in _getSerializableChildren())
            {
                yield return x;
            }
        }
        protected virtual IEnumerable<object> _getSerializableChildren()
        {
            yield break;
        }

        SerializableState ISerializableControl.GetSerializableState()
        {
            return _serializable_state;
        }
        /// <summary>
        /// Delegates to _restoreSerializedState, which does nothing unless a subclass overrides it.
        /// </summary>
        Task ISerializableControl.RestoreSerializedStateAsync(SerializedState state)
        {
            return _restoreSerializedState(state);
        }
        protected virtual Task _restoreSerializedState(SerializedState state)
        {
            return Task.CompletedTask;
        }
    }
}
