namespace ALVITIA.Forms
{
    public static class SerializableControlExtensions
    {
        /// <summary>
        /// Prefers the control's own serializable name, then a non-empty StyleId; null when both
        /// are missing or empty.
        /// </summary>
        public static string GetSerializableName(this object view)
        {
            if (view is ISerializableControl si && si.GetSerializableName() is string name1 && name1.NullIfEmpty() is string name2)
                return name2;

            if (view is Xamarin.Forms.Element el && el.StyleId is string name3 && name3.NullIfEmpty() is string name4)
                return name4;

            return null!;
        }
    }
}
