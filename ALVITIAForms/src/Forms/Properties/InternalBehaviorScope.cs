using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set by the controls' own behaviour. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class InternalBehaviorScope
    {
        public const string SCOPE = "InternalBehaviorScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
    }
}
