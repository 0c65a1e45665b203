/*
 * Periodically snapshots the state tree of the first root page control into storage, and restores
 * that tree from the latest snapshot. Start launches a background loop tagged with a generation
 * number, and Stop or a later Start bumps that number so older loops exit at their next check. The
 * loop saves only while processing is on and no restore is running, and it serializes on the main
 * thread. Both directions walk the tree recursively through ISerializableControl, and the
 * Independent methods do the same through a JSON string instead of storage.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using ALVITIA.Ostendit.AppFrame;
    using Newtonsoft.Json;
    using Xamarin.Forms;

    public class SerializedStateService : BaseService
    {
        protected static readonly object _thread_lock = new object();
        /// <summary>
        /// Generation of the newest loop; each loop keeps the value it started with and runs only
        /// while the two are equal.
        /// </summary>
        private long _thread_generation_latest;
        /// <summary>
        /// Set by StartProcessing and cleared by StopProcessing; while it is false the loop keeps
        /// ticking but saves nothing.
        /// </summary>
        private bool _is_thread_processing;
        /// <summary>
        /// Count of restores in progress, changed with Interlocked so that overlapping restores
        /// nest; the loop skips saving while it is above zero.
        /// </summary>
        private long _is_restoring;

        public void Start()
        {
            // Calling Start twice gives generations 1 and 2, so the first loop leaves at its next
            // check and only the loop holding 2 continues.
            long generation = Interlocked.Increment(ref _thread_generation_latest);
            Tasks.Forget(Task.Run(async () => await _internalThreadLoop(generation)));
        }

        public void Stop()
        {
            // Only bumps the generation, so a pass that is already past its checks still finishes
            // its save.
            Interlocked.Increment(ref _thread_generation_latest);
        }

        public void HandleResume()
        {
            // Exceptions are logged rather than rethrown, so they do not escape the resume
            // handler.
            try
            {
                this.Start();
            }
            catch (Exception en)
            {
                Log.Fatal($"SerializedState-related exception during OnResume event: {en}");
            }
        }

        public void HandlePause()
        {
            try
            {
                this.Stop();
            }
            catch (Exception en)
            {
                Log.Fatal($"SerializedState-related exception during OnPause event: {en}");
            }
        }

        public void StartProcessing()
        {
            _is_thread_processing = true;
        }

        public bool IsProcessing()
        {
            return _is_thread_processing;
        }

        public bool IsRestoring()
        {
            return _is_restoring > 0;
        }

        public void StopProcessing()
        {
            _is_thread_processing = false;
        }

        private async Task _internalThreadLoop(long generation)
        {
            // Nothing is saved in the first 3 seconds after Start, and a Stop within that time
            // ends the loop before any save.
            await Task.Delay(3 * 1000);
            while (generation == _thread_generation_latest)
            {
                if (_is_thread_processing && _is_restoring == 0)
                {
                    var root = RootPageControl.FirstInstance;
                    if (root != null)
                    {
                        // Blocks the loop until the main-thread save finishes, so saves from one
                        // loop never overlap.
                        MainThread.Of(_wrapper).WaitForInvokeOnMainThread(() =>
                        {
                            try
                            {
                                SerializedState serialized_root = _serialize(root);
                                SerializableStateStorage.Save(_wrapper, serialized_root);
                            }
                            catch (SerializationNotPossibleException en)
                            {
                                Log.Warning($"Serialized State: Serialization not possible: {en.Message}");
                            }
                            catch (Exception en)
                            {
                                Log.Fatal(en);
                            }
                        });
                    }
                }

                // Saves therefore happen roughly 3 s, 5 s and 7 s after Start, plus the time each
                // save takes.
                await Task.Delay(2 * 1000);
            }
        }

        public async Task RestoreRootStateAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // The counter is raised before any early return and lowered in finally, so
                    // periodic saving pauses for the whole restore and resumes on every exit path.
                    Interlocked.Increment(ref _is_restoring);
                    var root = RootPageControl.FirstInstance;
                    if (root == null)
                    {
                        return;
                    }

                    var state = SerializableStateStorage.RetrieveLatest(_wrapper);
                    if (state == null)
                    {
                        Log.Information("Serialized State: cannot restore, because there is no serialized state.");
                        return;
                    }

                    // A snapshot whose root name differs from the current root's serializable name
                    // is not applied.
                    if (state.Name != ((ISerializableControl)root).GetSerializableName())
                    {
                        Log.Fatal($"Serialized State: name of root state doesnt match: '{state.Name}'");
                        return;
                    }

                    Log.Information($"Serialized State: Restore: '{state.Name}' \n{state}");

                    await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => _deserializeAsync(root, state));
                }
                finally
                {
                    Interlocked.Decrement(ref _is_restoring);
                }
            });
        }

        private SerializedState _serialize(object control)
        {
            // Every control gets a node, but its own state is copied only when it implements
            // ISerializableControl.
            var serialized = new SerializedState(control);
            if (control is ISerializableControl iSerializableControl)
            {
                var serializableState = iSerializableControl.GetSerializableState();
                serialized.CopyFrom(serializableState);
            }

            foreach (var serializable_child in _getSerializableChildren(control))
            {
                if (serializable_child != null)
                {
                    SerializedState serialized_child = _serialize(serializable_child);
                    // A child whose subtree holds nothing is dropped, so the saved tree keeps only
                    // branches that contain some state.
                    if (serialized_child.ContainsAnything())
                    {
                        serialized.AddChild(serialized_child);
                    }
                }
            }

            return serialized;
        }

        private async Task _deserializeAsync(object control, SerializedState state)
        {
            Log.Information($"_deserializeAsync: begin: {control?.GetType().Name}, state name = {state.Name}, state type full name = {state.TypeFullName}");

            if (control is ISerializableControl ctlSavable)
            {
                await ctlSavable.RestoreSerializedStateAsync(state);
            }

            Log.Information($"_deserializeAsync: end: {control?.GetType().Name}, state name = {state.Name}, state type full name = {state.TypeFullName}");

            foreach (var child_control in _getSerializableChildren(control))
            {
                Log.Information($"_deserializeAsync: child_control: {child_control?.GetType().Name}");

                // This bare node serves only as the key for Matches against the stored children.
                var child_state = new SerializedState(child_control);

                // Every matching stored child is applied, not just the first, and a control with
                // no match is left unchanged.
                foreach (var child_state_candidate in state.Children)
                {
                    if (!child_state_candidate.Matches(child_state))
                    {
                        continue;
                    }

                    await _deserializeAsync(child_control, child_state_candidate);
                }
            }
        }

        private IEnumerable<object> _getSerializableChildren(object parent)
        {
            // A parent that does not implement the interface yields no children, so recursion
            // stops there.
            if (parent is ISerializableControl serializable)
            {
                foreach (var child in serializable.GetSerializableChildren())
                    yield return child;
            }
        }

        public string IndependentSerialization(object control)
        {
            try
            {
                var serialized = _serialize(control);
                return SerializedState.ToJsonObject(serialized).ToJson();
            }
            catch (SerializationNotPossibleException en)
            {
                Log.Warning($"Independent Serialization: Serialization not possible: {en.Message}");
                // Every failure returns null rather than throwing.
                return null;
            }
            catch (Exception en)
            {
                Log.Warning($"Independent Serialization: Serialization not possible: {en}");
                return null;
            }
        }

        public async Task IndependentDeserializationAsync(object control, string json)
        {
            try
            {
                var state = SerializedState.FromJsonObject(json?.FromJson<SerializedStateJson>());

                // This path leaves the restore counter unchanged, and every failure, including a
                // parse error, is logged as a warning and not rethrown.
                await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
                {
                    await _deserializeAsync(control, state);
                });
            }
            catch (SerializationNotPossibleException en)
            {
                Log.Warning($"Independent Serialization: Deserialization not possible: {en.Message}");
            }
            catch (Exception en)
            {
                Log.Warning($"Independent Serialization: Deserialization not possible: {en}");
            }
        }
    }
}
