using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A select flow over TModel in steps (States, e.g. division, group, type): each step offers
    /// the options FilterOptions gives for the choices made so far (Values, keyed by state name);
    /// after the last step GetSelection finds the model and HandleFinalModelSelectedAsync acts on
    /// it. A search offers models directly. CustomFinalOptions, where a subclass shows them, end
    /// the flow at once like a search hit.
    /// </summary>
    public abstract class SelectOptions<TModel> where TModel : class
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        protected SelectOptions(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
        }

        protected Wrapper Wrapper => _wrapper;

        /// <summary>
        /// The page that shows the flow (set by SelectPage); a flow opened as a dialog closes it when done.
        /// </summary>
        protected BasePageControl _page { get; private set; }

        internal void SetPage(BasePageControl page) => _page = page;

        public abstract SelectState[] States { get; }

        public ImmutableArray<Option> CustomFinalOptions { get; set; } = ImmutableArray<Option>.Empty;

        /// <summary>
        /// Index of the step whose options are offered now.
        /// </summary>
        public int StateIndex { get; private set; }

        public SelectState CurrentState => StateIndex < States.Length ? States[StateIndex] : null;

        public IReadOnlyDictionary<string, string> Values => _values;

        protected abstract ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values);

        protected abstract TModel GetSelection(Dictionary<string, string> values);

        public abstract Task HandleFinalModelSelectedAsync(TModel model);

        public virtual Task<IEnumerable<Option>> Search(string search_text) => Task.FromResult(Enumerable.Empty<Option>());

        public virtual Task HandleSearchResultSelectedAsync(Option option) => Task.CompletedTask;

        protected SearchOptions GetSearchOptions() => default;

        public ImmutableArray<Option> GetCurrentOptions()
        {
            var state = CurrentState;
            return state == null ? ImmutableArray<Option>.Empty : FilterOptions(state, _values);
        }

        /// <summary>
        /// Takes the option as the choice of the current step and moves on, past steps that offer
        /// nothing for the choices so far (their choice stays missing: null, e.g. no sub-division);
        /// after the last step the selected model is handed on. True when the flow has ended.
        /// </summary>
        public async Task<bool> SelectAsync(Option option)
        {
            if (CustomFinalOptions.Contains(option))
            {
                await HandleSearchResultSelectedAsync(option);
                return true;
            }
            var state = CurrentState;
            if (state == null)
            {
                return true;
            }
            // a choice of none (key "0" or empty: no division, no category) is a missing choice
            _values[state.Name] = ((string)option.Key).NullIfZero();
            StateIndex++;
            while (StateIndex < States.Length && GetCurrentOptions().IsEmpty)
            {
                _values[CurrentState.Name] = null;
                StateIndex++;
            }
            if (StateIndex < States.Length)
            {
                return false;
            }
            var model = GetSelection(_values);
            if (model == null)
            {
                Log.Warning($"Select flow: no {typeof(TModel).Name} for {string.Join(", ", _values.Select(v => v.Key + "=" + v.Value))}");
                Back();
                return false;
            }
            await HandleFinalModelSelectedAsync(model);
            return true;
        }

        /// <summary>
        /// Goes one step back (over the steps passed without options) and forgets that step's
        /// choice. False at the first step.
        /// </summary>
        public bool Back()
        {
            if (StateIndex == 0)
            {
                return false;
            }
            do
            {
                StateIndex--;
                _values.Remove(States[StateIndex].Name);
            }
            while (StateIndex > 0 && GetCurrentOptions().IsEmpty);
            return true;
        }
    }
}
