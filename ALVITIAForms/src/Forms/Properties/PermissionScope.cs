using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set by PermissionsHandler from the user's permissions. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class PermissionScope
    {
        public const string SCOPE = "PermissionScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsEnabled = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsEnabledScopedProperty);
        public static readonly IndexPropertyDictionarySetter<Validatability> IsValidatable = new IndexPropertyDictionarySetter<Validatability>(SCOPE, ViewProperties.IsValidatableScopedProperty);
    }
}
