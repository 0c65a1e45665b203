using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set by RestrictionProperties. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class InternalRestrictionScope
    {
        public const string SCOPE = "InternalRestrictionScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
    }
}
