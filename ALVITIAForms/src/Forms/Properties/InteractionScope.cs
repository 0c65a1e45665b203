using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set in answer to what the user does. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class InteractionScope
    {
        public const string SCOPE = "InteractionScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsEnabled = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsEnabledScopedProperty);
    }
}
