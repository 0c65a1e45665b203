/*
 * Keeps the registry of expression hooks, keyed by unique name, and returns the hooks that match a
 * set of path checks. Hooks arrive through AddHook, either directly or from a background task
 * started by AddHookFunc, and only hooks whose body source lists the "app" code module are kept.
 * The first GetHooks call loads the "hooks" script once through the hook execution service's
 * context, and EnsureInitialized makes that load run again. The registry is an immutable
 * dictionary that writers swap under a lock, so readers enumerate a snapshot.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionHookService : BaseService
    {
        /// <summary>
        /// Checked outside the lock and again inside it, so the script load runs once.
        /// </summary>
        bool _is_initialized;

        /// <summary>
        /// Static, so loads in every instance of the service are serialised on this one object.
        /// </summary>
        static readonly object _is_initialized_lock = new object();

        readonly object _hooks_lock = new object();

        public ImmutableDictionary<Identifier, ExpressionHook> Hooks { get; private set; } = ImmutableDictionary<Identifier, ExpressionHook>.Empty;

        /// <summary>
        /// Runs the hook factory on the thread pool without waiting, so the hook appears in Hooks
        /// only after that task completes.
        /// </summary>
        public void AddHookFunc(Func<Task<ExpressionHook>> hook_func)
        {
            Tasks.Forget(Task.Run(async () =>
            {
                var hook = await hook_func();

                this.AddHook(hook);
            }));
        }

        public void AddHook(ExpressionHook hook)
        {
            if (hook == null)
            {
                return;
            }

            // CodeModules counts as empty when default, so a hook without modules is dropped just
            // like one without "app".
            if (!hook.BodyExpression.Source.CodeModules.EmptyIfDefault().Contains("app"))
            {
                return;
            }

            // Hooks register from tasks of their own (AddHookFunc): one at a time, so none is lost.
            lock (_hooks_lock)
            {
                // A later hook with the same UniqueName replaces the earlier one.
                this.Hooks = this.Hooks.SetItem(hook.UniqueName, hook);
            }
        }

        /// <summary>
        /// True when at least one hook matches; the matches are returned through out_values either
        /// way.
        /// </summary>
        public bool TryGetHooks(out ImmutableArray<ExpressionHook> out_values, params (Identifier path, Func<Identifier, bool> check)[] checks)
        {
            return (out_values = this.GetHooks(checks)).Length > 0;
        }

        /// <summary>
        /// Loads the hooks script on first use, then keeps each registered hook whose MatchesConfig
        /// accepts the given checks. Any exception is logged as fatal, and the hooks matched so far
        /// are returned instead of the exception being thrown.
        /// </summary>
        public ImmutableArray<ExpressionHook> GetHooks(params (Identifier path, Func<Identifier, bool> check)[] checks)
        {
            var ret_values = ImmutableArray<ExpressionHook>.Empty;

            try
            {
                this._Initialize();

                // Enumerates the current Hooks snapshot, so hooks added during the loop are not
                // seen in this call.
                foreach (var hook in this.Hooks.Values)
                {
                    if (hook.MatchesConfig(checks))
                    {
                        ret_values = ret_values.Add(hook);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
            }

            return ret_values;
        }

        void _Initialize()
        {
            if (!_is_initialized)
            {
                lock (_is_initialized_lock)
                {
                    if (!_is_initialized)
                    {
                        // The flag is set only after the load returns, so a load that throws is
                        // tried again on the next call.
                        this._wrapper.Get<IExpressionHookExecutionService>().GetContextForHook().LoadScriptIfNotLoaded((ScriptName)"hooks");

                        _is_initialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the hooks script again (at the start and in the sync's "Refresh rules" step), so
        /// hooks that a sync brought are registered.
        /// </summary>
        public void EnsureInitialized()
        {
            // Holding the lock across the reset and the reload keeps other callers from loading
            // while the flag is false. _Initialize takes the same lock again, which a C# lock
            // allows on the thread that already holds it.
            lock (_is_initialized_lock)
            {
                _is_initialized = false;
                this._Initialize();
            }
        }
    }
}
