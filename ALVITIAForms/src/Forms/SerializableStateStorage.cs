using System;
using System.Collections.Immutable;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
    public static class SerializableStateStorage
    {
        public static readonly Object _lock = new Object();

        /// <summary>
        /// Keeps a ring of 11 snapshot slots (0 to 10). Example: the stored index is 10, so the
        /// next save wraps to slot 0, overwriting the oldest snapshot.
        /// </summary>
        public static void Save(Wrapper wrapper, SerializedState state)
        {
            var str = SerializedState.ToJsonObject(state).ToJson();
            if (wrapper.Settings().Get(FormsSettings.SerializedStateDebug))
                Log.Information(str);

            // Slot write and index update share the lock, so RetrieveLatest never reads an index
            // whose slot is not yet written.
            lock (_lock)
            {
                int index = wrapper.Settings().Get(FormsSettings.SerializedStateIndex);
                index++;
                if (index > 10)
                    index = 0;

                // The data is written before the index, so the index only ever points at a slot
                // that is already filled.
                wrapper.Settings().Set(FormsSettings.SerializedStateData(index), str);
                wrapper.Settings().Set(FormsSettings.SerializedStateIndex, index);
            }
        }
        public static SerializedState RetrieveLatest(Wrapper wrapper)
        {
            lock (_lock)
            {
                int index = wrapper.Settings().Get(FormsSettings.SerializedStateIndex);
                var str = wrapper.Settings().Get(FormsSettings.SerializedStateData(index));

                // Any slot that is empty or fails to parse gives a null JSON object, which is
                // passed on to FromJsonObject unchanged.
                return SerializedState.FromJsonObject(str.Value?.FromJson<ALVITIA.Forms.SerializedStateJson>());
            }
        }

    }
}
