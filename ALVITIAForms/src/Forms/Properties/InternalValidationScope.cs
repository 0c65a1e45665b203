using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Values set by ViewValidation from the views' visibility, enabled and validation functions. Each scope keeps its own entry in the views' scoped dictionaries
    /// (ViewProperties.*ScopedProperty), so scopes never overwrite each other.
    /// </summary>
    public static class InternalValidationScope
    {
        public const string SCOPE = "InternalValidationScope";

        public static readonly IndexPropertyDictionarySetter_NullableBool IsVisible = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsVisibleScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsEnabled = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsEnabledScopedProperty);
        public static readonly IndexPropertyDictionarySetter_NullableBool IsValid = new IndexPropertyDictionarySetter_NullableBool(SCOPE, ViewProperties.IsValidScopedProperty);

        public static NullableBool GetIsVisible(BindableObject bindable) => IsVisible.GetValue(bindable);

        public static void SetIsVisible(BindableObject bindable, NullableBool value) => IsVisible.SetValue(bindable, value);

        public static NullableBool GetIsEnabled(BindableObject bindable) => IsEnabled.GetValue(bindable);

        public static void SetIsEnabled(BindableObject bindable, NullableBool value) => IsEnabled.SetValue(bindable, value);

        public static NullableBool GetIsValid(BindableObject bindable) => IsValid.GetValue(bindable);

        public static void SetIsValid(BindableObject bindable, NullableBool value) => IsValid.SetValue(bindable, value);
    }
}
