using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set by a page's own validation rules. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class ValidationScope
    {
        public const string SCOPE = "ValidationScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsEnabled = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsEnabledScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsValid = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsValidScopedProperty);
        public static readonly IndexPropertyDictionarySetter<Validatability> IsValidatable = new IndexPropertyDictionarySetter<Validatability>(SCOPE, ViewProperties.IsValidatableScopedProperty);

        public static NullableBool GetIsValid(BindableObject bindable) => IsValid.GetValue(bindable);
    }
}
