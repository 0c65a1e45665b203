using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values a page or dialog declares for its views (e.g. a button shown only when it has a text). Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class DeclarationScope
    {
        public const string SCOPE = "DeclarationScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsEnabled = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsEnabledScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsValid = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsValidScopedProperty);
        public static readonly IndexPropertyDictionarySetter<Validatability> IsValidatable = new IndexPropertyDictionarySetter<Validatability>(SCOPE, ViewProperties.IsValidatableScopedProperty);

        public static void SetIsValidatable(BindableObject bindable, Validatability value) => IsValidatable.SetValue(bindable, value);

        /// <summary>
        /// Shows or hides a view in this scope (the same as IsVisible[view] = value).
        /// </summary>
        public static void SetIsVisible(this BindableObject bindable, bool value) => IsVisible[bindable] = value;

        /// <summary>
        /// Enables or disables a view in this scope (the same as IsEnabled[view] = value).
        /// </summary>
        public static void SetIsEnabled(this BindableObject bindable, bool value) => IsEnabled[bindable] = value;
    }
}
