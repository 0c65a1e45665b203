/*
 * Reads and writes form field values on an IFormEntity as strings, with timestamp helpers built on
 * top. Each public call first runs EnsureCache, then routes on field_in_database. Database fields
 * go through the column found by GetColumn and the entity's property store; other fields use the
 * entity's virtual field store. Setters mark the field changed after writing, and reads give an
 * empty string instead of null.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public static class FormEntityExtensions
    {
        /// <summary>
        /// The value is stored as seconds in text form; for example, "60" reads back as one minute
        /// after the Unix epoch.
        /// </summary>
        public static UnixTimestamp GetTimestamp(this IFormEntity entity, IField field)
        {
            return UnixTimestamp.FromUnixTimeSeconds(GetString(entity, field).ToLong());
        }

        public static void SetTimestamp(this IFormEntity entity, IField field, UnixTimestamp value)
        {
            // Writes the seconds as text, the same form GetTimestamp parses back.
            SetString(entity, field, value.UnixTimeSeconds.ToString());
        }

        /// <summary>
        /// Returns an empty string when the lookup fails, so a missing value and an empty one look
        /// alike; TryGetString tells them apart.
        /// </summary>
        public static string GetString(this IFormEntity entity, IField field)
        {
            entity.EnsureCache();
            if (field.field_in_database)
            {
                if (_tryGetStringReal(entity, field, out var ret))
                {
                    return ret;
                }
            }
            else
            {
                if (_tryGetStringVirtual(entity, field, out var ret))
                {
                    return ret;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false when the virtual field is unset or the database column is missing; the out
        /// value is then empty.
        /// </summary>
        public static bool TryGetString(this IFormEntity entity, IField field, out string out_ret)
        {
            entity.EnsureCache();
            if (field.field_in_database)
            {
                return _tryGetStringReal(entity, field, out out_ret);

            }
            return _tryGetStringVirtual(entity, field, out out_ret);
        }

        public static void SetString(this IFormEntity entity, IField field, string value)
        {
            entity.EnsureCache();
            if (field.field_in_database)
            {
                _setStringReal(entity, field, value);
            }
            else
            {
                _setStringVirtual(entity, field, value);
            }
        }

        private static bool _tryGetStringVirtual(IFormEntity entity, IField field, out string out_ret)
        {
            if (entity.GetVirtualField(field, out var ret))
            {
                out_ret = ret;
                return true;
            }
            out_ret = string.Empty;
            return false;
        }

        private static void _setStringVirtual(IFormEntity entity, IField field, string value)
        {
            entity.SetVirtualField(field, value);
            // The field is marked changed only after the new value is stored.
            entity.MarkFieldChanged(field);
        }

        private static bool _tryGetStringReal(IFormEntity entity, IField field, out string out_ret)
        {
            var column = entity.GetColumn(field);
            if (column == null)
            {
                // Logs the entity type and the field name, then reports not found with an empty
                // value.
                Log.Fatal("Field of " + entity.GetType().Name + " missing in app: " + field.field_name);
                out_ret = string.Empty;
                return false;
            }
            // A null stored value becomes an empty string but still counts as found, so the method
            // returns true.
            out_ret = entity.GetPropertyValue<string>(column.PropertyName) ?? string.Empty;
            return true;
        }


        private static void _setStringReal(IFormEntity entity, IField field, string value)
        {
            var column = entity.GetColumn(field);
            if (column == null)
            {
                Log.Fatal("Field of " + entity.GetType().Name + " missing in app: " + field.field_name);
                // When the column is missing, nothing is stored and the field is not marked
                // changed.
                return;
            }
            entity.SetPropertyValue<string>(column.PropertyName, value);
            entity.MarkFieldChanged(field);
        }
    }
}
