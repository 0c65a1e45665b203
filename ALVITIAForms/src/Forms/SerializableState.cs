using System.Collections.Generic;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
    public sealed class SerializableState : ISerializationState, IReadOnlySerializationState
    {
        /// <summary>
        /// Only the latest value per key is read back, through TryGetValue and GetValue.
        /// </summary>
        private readonly AtomicDictionary<string, string> _dict = new AtomicDictionary<string, string>();

        public SerializableState()
        {

        }

        internal IReadOnlyDictionary<string, string> InternalData => _dict;

        public void SetValue(SettingsKey key, SettingsValue value) => _dict.Add((string)key, (string)value);

        public bool TryGetValue(SettingsKey key, out SettingsValue value)
        {
            if (_dict.TryGetValue((string)key, out string str))
            {
                value = str;
                return true;
            }

            // On a miss the out value is an empty string, not null.
            value = "";
            return false;
        }
        public SettingsValue GetValue(SettingsKey key, SettingsValue default_value = default(SettingsValue)) => _dict.TryGetValue((string)key, out string str) ? str : default_value;
    }
}
