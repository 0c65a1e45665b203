/*
 * Defines the attached bindable properties that Xamarin.Forms views carry for validation,
 * visibility, enabled state, measuring, grouping and a link back to their page, with a static
 * getter and setter for each. The plain properties hold one value or one delegate each. The four
 * scoped properties each hold an immutable dictionary from a scope string to that scope's vote,
 * and each write swaps in a new dictionary so the registered change handler runs. The Disposable
 * helpers give a caller a uniquely keyed scope and pair an action that writes its vote with one
 * that resets it to Unknown. Only the debug-mode flag is static state, read once from settings and
 * then cached.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms.Validation.Special;
using ALVITIA.Standard;

using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// View properties.
    /// </summary>
    public static class ViewProperties
    {
        #region Properties
        /// <summary>
        /// Defaults to true, so any view that never sets this flag reads true. It is registered on
        /// ViewProperties, so it can be attached to any BindableObject.
        /// </summary>
        public static readonly BindableProperty TriggersValidationOnChangeProperty =
            BindableProperty.Create(
                "TriggersValidationOnChange",
                typeof(bool),
                typeof(ViewProperties),
                true,
                BindingMode.OneWay);

        public static bool GetTriggersValidationOnChange(BindableObject bindable)
        {
            return (bool)bindable.GetValue(TriggersValidationOnChangeProperty);
        }

        public static void SetTriggersValidationOnChange(this BindableObject bindable, bool value)
        {
            bindable.SetValue(TriggersValidationOnChangeProperty, value);
        }

        /// <summary>
        /// Defaults to true, like TriggersValidationOnChange, so element validation is on unless a
        /// view turns it off.
        /// </summary>
        public static readonly BindableProperty SupportsElementValidationProperty =
        BindableProperty.Create(
            "SupportsElementValidation",
            typeof(bool),
            typeof(ViewProperties),
            true,
            BindingMode.OneWay);

        public static bool GetSupportsElementValidation(BindableObject bindable)
        {
            return (bool)bindable.GetValue(SupportsElementValidationProperty);
        }

        public static void SetSupportsElementValidation(this BindableObject bindable, bool value)
        {
            bindable.SetValue(SupportsElementValidationProperty, value);
        }

        /// <summary>
        /// Defaults to null, so GetMeasureFunction returns null until a delegate is set and callers
        /// must check before invoking it.
        /// </summary>
        public static readonly BindableProperty MeasureFunctionProperty =
            BindableProperty.Create(
                "MeasureFunction",
                typeof(MeasureFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static MeasureFunctionDelegate GetMeasureFunction(BindableObject bindable)
        {
            return (MeasureFunctionDelegate)bindable.GetValue(MeasureFunctionProperty);
        }

        public static void SetMeasureFunction(BindableObject bindable, MeasureFunctionDelegate value)
        {
            bindable.SetValue(MeasureFunctionProperty, value);
        }

        /// <summary>
        /// Stores a delegate and defaults to null, so an unset view has no trigger function and
        /// callers must check before calling.
        /// </summary>
        public static readonly BindableProperty TriggerValidationFunctionProperty =
            BindableProperty.Create(
                "TriggerValidationFunction",
                typeof(TriggerValidationFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static TriggerValidationFunctionDelegate GetTriggerValidationFunction(BindableObject bindable)
        {
            return (TriggerValidationFunctionDelegate)bindable.GetValue(TriggerValidationFunctionProperty);
        }

        public static void SetTriggerValidationFunction(this BindableObject bindable, TriggerValidationFunctionDelegate value)
        {
            bindable.SetValue(TriggerValidationFunctionProperty, value);
        }

        /// <summary>
        /// Defaults to the shared empty set, which can be shared across views because an immutable
        /// set is never changed in place.
        /// </summary>
        public static readonly BindableProperty GroupsProperty = BindableProperty.Create(
            "Groups",
            typeof(ImmutableHashSet<SettingsKey>),
            typeof(ViewProperties),
            ImmutableHashSet<SettingsKey>.Empty,
            BindingMode.OneWay);

        public static ImmutableHashSet<SettingsKey> GetGroups(BindableObject bindable)
        {
            return (ImmutableHashSet<SettingsKey>)bindable.GetValue(GroupsProperty);
        }

        /// <summary>
        /// Writes back a new set and does not edit the old one. If a null array is passed, it is
        /// treated as empty.
        /// </summary>
        public static void AddGroups(
            BindableObject bindable,
            params SettingsKey[] values)
        {
            // Union ignores keys that are already present, so adding A and B to {A} gives {A, B},
            // and adding A again leaves {A, B}.
            bindable.SetValue(GroupsProperty, GetGroups(bindable).Union(values ?? Enumerable.Empty<SettingsKey>()));
        }

        /// <summary>
        /// Mirrors AddGroups, and a null array removes nothing.
        /// </summary>
        public static void RemoveGroups(
            BindableObject bindable,
            params SettingsKey[] values)
        {
            // Except drops only keys that are present, so removing B and C from {A, B} gives {A},
            // and C is ignored.
            bindable.SetValue(GroupsProperty, GetGroups(bindable).Except(values ?? Enumerable.Empty<SettingsKey>()));
        }

        /// <summary>
        /// Holds the page behind a WeakReference, so the attached value does not by itself keep the
        /// page alive.
        /// </summary>
        public static readonly BindableProperty WeakPageProperty = BindableProperty.Create(
            "WeakPage",
            typeof(WeakReference<BasePageControl>),
            typeof(ViewProperties),
            null,
            BindingMode.OneWay);

        public static WeakReference<BasePageControl> GetWeakPage(BindableObject bindable)
        {
            return (WeakReference<BasePageControl>)bindable.GetValue(WeakPageProperty);
        }

        public static void SetWeakPage(BindableObject bindable, WeakReference<BasePageControl> value)
        {
            bindable.SetValue(WeakPageProperty, value);
        }

        /// <summary>
        /// Defaults to Validatability.None for views that never set it.
        /// </summary>
        public static readonly BindableProperty IsValidatableProperty =
            BindableProperty.Create(
                "IsValidatable",
                typeof(Validatability),
                typeof(ViewProperties),
                Validatability.None,
                BindingMode.OneWay);

        public static Validatability GetIsValidatable(BindableObject bindable)
        {
            return (Validatability)bindable.GetValue(IsValidatableProperty);
        }

        public static void SetIsValidatable(BindableObject bindable, Validatability value)
        {
            bindable.SetValue(IsValidatableProperty, value);
        }

        /// <summary>
        /// Defaults to true, so a view that has not been validated reads as valid.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create("IsValid", typeof(bool), typeof(ViewProperties), true, BindingMode.OneWay);

        public static bool GetIsValid(this BindableObject bindable)
        {
            return (bool)bindable.GetValue(IsValidProperty);
        }

        public static void SetIsValid(BindableObject bindable, bool value)
        {
            bindable.SetValue(IsValidProperty, value);
        }

        /// <summary>
        /// Defaults to RenderState.Normal.
        /// </summary>
        public static readonly BindableProperty RenderStateProperty =
            BindableProperty.Create(
                "RenderState",
                typeof(RenderState),
                typeof(ViewProperties),
                RenderState.Normal,
                BindingMode.OneWay);

        public static RenderState GetRenderState(BindableObject bindable)
        {
            return (RenderState)bindable.GetValue(RenderStateProperty);
        }

        public static void SetRenderState(BindableObject bindable, RenderState value)
        {
            bindable.SetValue(RenderStateProperty, value);
        }

        /// <summary>
        /// Defaults to null, so a view with no visibility function returns null from the getter.
        /// </summary>
        public static readonly BindableProperty VisibilityFunctionProperty =
            BindableProperty.Create(
                "VisibilityFunction",
                typeof(VisibilityFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static VisibilityFunctionDelegate GetVisibilityFunction(BindableObject bindable)
        {
            return (VisibilityFunctionDelegate)bindable.GetValue(VisibilityFunctionProperty);
        }

        public static void SetVisibilityFunction(this BindableObject bindable, VisibilityFunctionDelegate value)
        {
            bindable.SetValue(VisibilityFunctionProperty, value);
        }

        /// <summary>
        /// Defaults to null, so callers must check before invoking the enabled function.
        /// </summary>
        public static readonly BindableProperty EnabledFunctionProperty =
            BindableProperty.Create(
                "EnabledFunction",
                typeof(EnabledFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static EnabledFunctionDelegate GetEnabledFunction(BindableObject bindable)
        {
            return (EnabledFunctionDelegate)bindable.GetValue(EnabledFunctionProperty);
        }

        public static void SetEnabledFunction(BindableObject bindable, EnabledFunctionDelegate value)
        {
            bindable.SetValue(EnabledFunctionProperty, value);
        }

        /// <summary>
        /// Defaults to null, so a view with no validation function returns null from the getter.
        /// </summary>
        public static readonly BindableProperty ValidationFunctionProperty =
            BindableProperty.Create(
                "ValidationFunction",
                typeof(ValidationFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static ValidationFunctionDelegate GetValidationFunction(BindableObject bindable)
        {
            return (ValidationFunctionDelegate)bindable.GetValue(ValidationFunctionProperty);
        }

        public static void SetValidationFunction(this BindableObject bindable, ValidationFunctionDelegate value)
        {
            bindable.SetValue(ValidationFunctionProperty, value);
        }

        /// <summary>
        /// Defaults to null, like the other function properties.
        /// </summary>
        public static readonly BindableProperty PreValidationFunctionProperty =
            BindableProperty.Create(
                "PreValidationFunction",
                typeof(PreValidationFunctionDelegate),
                typeof(ViewProperties),
                null,
                BindingMode.OneWay);

        public static PreValidationFunctionDelegate GetPreValidationFunction(BindableObject bindable)
        {
            return (PreValidationFunctionDelegate)bindable.GetValue(PreValidationFunctionProperty);
        }

        public static void SetPreValidationFunction(this BindableObject bindable, PreValidationFunctionDelegate value)
        {
            bindable.SetValue(PreValidationFunctionProperty, value);
        }

        /// <summary>
        /// Each key is a scope and each value is that scope's vote. The property starts as an empty
        /// dictionary, and any change runs ViewPropertiesEvents.OnAnyScopedPropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsVisibleScopedProperty = BindableProperty.Create(
            "IsVisibleScoped",
            typeof(ImmutableDictionary<string, NullableBool>),
            typeof(ViewProperties),
            ImmutableDictionary<string, NullableBool>.Empty,
            BindingMode.OneWay,
            propertyChanged: ViewPropertiesEvents.OnAnyScopedPropertyChanged);

        public static ImmutableDictionary<string, NullableBool> GetIsVisibleScoped(BindableObject bindable)
        {
            return (ImmutableDictionary<string, NullableBool>)bindable.GetValue(IsVisibleScopedProperty);
        }

        /// <summary>
        /// Replaces the whole dictionary. The single-scope overloads below all finish here.
        /// </summary>
        public static void SetIsVisibleScoped(BindableObject bindable, ImmutableDictionary<string, NullableBool> value)
        {
            bindable.SetValue(IsVisibleScopedProperty, value);
        }

        /// <summary>
        /// Changes one scope's vote and keeps the votes of every other scope.
        /// </summary>
        public static void SetIsVisibleScoped(this BindableObject bindable, string scope, NullableBool value)
        {
            // SetItem adds the key or replaces its value. For example, {"load": False} with scope
            // "load" set to True becomes {"load": True}. The new dictionary is then written back
            // through the setter.
            SetIsVisibleScoped(bindable, GetIsVisibleScoped(bindable).SetItem(scope, value));
        }

        public static void SetIsVisibleScoped(this BindableObject bindable, string scope, bool? value)
        {
            // Maps null to Unknown, true to True and false to False before storing the value under
            // the scope.
            SetIsVisibleScoped(bindable, GetIsVisibleScoped(bindable).SetItem(scope, value.HasValue ? (value.Value ? NullableBool.True : NullableBool.False) : NullableBool.Unknown));
        }

        /// <summary>
        /// Gives each call its own dictionary key, so two holders that pass the same scope cannot
        /// overwrite each other's votes.
        /// </summary>
        public static ScopedExecution SetIsVisibleDisposable(BindableObject bindable, string scope, bool value)
        {
            // Appends a random number, so the scope "busy" might become "busy-disposable-"
            // followed by that number. Only a repeated random value would reuse a key.
            scope += $"-disposable-{_random.NextLong()}";

            // ScopedExecution gets two actions. The first writes this key's vote and the second
            // sets it back to Unknown.
            return new ScopedExecution(
                () =>
                    {
                        SetIsVisibleScoped(bindable, scope, value);
                    },
                () =>
                    {
                        // The reset stores Unknown under the key rather than removing it, so the
                        // key stays in the dictionary.
                        SetIsVisibleScoped(bindable, scope, NullableBool.Unknown);
                    });
        }

        /// <summary>
        /// Uses the same scoped dictionary, empty default and change handler as IsVisibleScoped,
        /// but for the enabled state.
        /// </summary>
        public static readonly BindableProperty IsEnabledScopedProperty = BindableProperty.Create(
            "IsEnabledScoped",
            typeof(ImmutableDictionary<string, NullableBool>),
            typeof(ViewProperties),
            ImmutableDictionary<string, NullableBool>.Empty,
            BindingMode.OneWay,
            propertyChanged: ViewPropertiesEvents.OnAnyScopedPropertyChanged);

        public static ImmutableDictionary<string, NullableBool> GetIsEnabledScoped(BindableObject bindable)
        {
            return (ImmutableDictionary<string, NullableBool>)bindable.GetValue(IsEnabledScopedProperty);
        }

        public static void SetIsEnabledScoped(BindableObject bindable, ImmutableDictionary<string, NullableBool> value)
        {
            bindable.SetValue(IsEnabledScopedProperty, value);
        }

        /// <summary>
        /// Replaces or adds only this scope's entry and leaves other scopes' votes in place.
        /// </summary>
        public static void SetIsEnabledScoped(this BindableObject bindable, string scope, NullableBool value)
        {
            SetIsEnabledScoped(bindable, GetIsEnabledScoped(bindable).SetItem(scope, value));
        }

        public static void SetIsEnabledScoped(this BindableObject bindable, string scope, bool? value)
        {
            // Maps null to Unknown, true to True and false to False, as in the visibility
            // overload.
            SetIsEnabledScoped(bindable, GetIsEnabledScoped(bindable).SetItem(scope, value.HasValue ? (value.Value ? NullableBool.True : NullableBool.False) : NullableBool.Unknown));
        }

        /// <summary>
        /// The calling method's own vote on the enabled state (its name is the scope).
        /// </summary>
        public static void SetIsEnabledScoped(this BindableObject bindable, bool value, [System.Runtime.CompilerServices.CallerMemberName] string scope = "")
        {
            // The cast picks the string, bool? overload directly, so the calling member's name
            // becomes the scope. A call from OnAppearing stores the vote under "OnAppearing".
            SetIsEnabledScoped(bindable, scope, (bool?)value);
        }

        /// <summary>
        /// Builds a random-suffixed scope the same way as SetIsVisibleDisposable, and can be called
        /// as an extension on the bindable.
        /// </summary>
        public static ScopedExecution SetIsEnabledDisposable(this BindableObject bindable, string scope, bool value)
        {
            // The suffix keeps this handle's key apart from other handles that passed the same
            // scope.
            scope += $"-disposable-{_random.NextLong()}";

            return new ScopedExecution(
                () =>
                    {
                        SetIsEnabledScoped(bindable, scope, value);
                    },
                () =>
                    {
                        // The reset writes Unknown under the suffixed key and leaves that key in
                        // place.
                        SetIsEnabledScoped(bindable, scope, NullableBool.Unknown);
                    });
        }

        /// <summary>
        /// Uses the same scoped dictionary pattern for validity, and changes also run
        /// OnAnyScopedPropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsValidScopedProperty = BindableProperty.Create(
            "IsValidScoped",
            typeof(ImmutableDictionary<string, NullableBool>),
            typeof(ViewProperties),
            ImmutableDictionary<string, NullableBool>.Empty,
            BindingMode.OneWay,
            propertyChanged: ViewPropertiesEvents.OnAnyScopedPropertyChanged);

        public static ImmutableDictionary<string, NullableBool> GetIsValidScoped(BindableObject bindable)
        {
            return (ImmutableDictionary<string, NullableBool>)bindable.GetValue(IsValidScopedProperty);
        }

        public static void SetIsValidScoped(BindableObject bindable, ImmutableDictionary<string, NullableBool> value)
        {
            bindable.SetValue(IsValidScopedProperty, value);
        }

        /// <summary>
        /// This NullableBool overload is not an extension method, unlike the bool? overload, so it
        /// must be called as a static method.
        /// </summary>
        public static void SetIsValidScoped(BindableObject bindable, string scope, NullableBool value)
        {
            SetIsValidScoped(bindable, GetIsValidScoped(bindable).SetItem(scope, value));
        }

        public static void SetIsValidScoped(this BindableObject bindable, string scope, bool? value)
        {
            // Maps null to Unknown, true to True and false to False, as in the other scoped bool?
            // overloads.
            SetIsValidScoped(bindable, GetIsValidScoped(bindable).SetItem(scope, value.HasValue ? (value.Value ? NullableBool.True : NullableBool.False) : NullableBool.Unknown));
        }

        /// <summary>
        /// Follows the same pattern as the other Disposable helpers, using a random-suffixed scope,
        /// a vote action and a reset to Unknown.
        /// </summary>
        public static ScopedExecution SetGetIsValidDisposable(BindableObject bindable, string scope, bool value)
        {
            scope += $"-disposable-{_random.NextLong()}";

            return new ScopedExecution(
                () =>
                    {
                        // Passes a plain bool, which resolves to one of the SetIsValidScoped
                        // overloads with the suffixed scope.
                        SetIsValidScoped(bindable, scope, value);
                    },
                () =>
                    {
                        SetIsValidScoped(bindable, scope, NullableBool.Unknown);
                    });
        }

        /// <summary>
        /// Stores Validatability values rather than NullableBool, so there is no bool? overload,
        /// and writes still run the shared change handler.
        /// </summary>
        public static readonly BindableProperty IsValidatableScopedProperty = BindableProperty.Create(
            "IsValidatableScoped",
            typeof(ImmutableDictionary<string, Validatability>),
            typeof(ViewProperties),
            ImmutableDictionary<string, Validatability>.Empty,
            BindingMode.OneWay,
            propertyChanged: ViewPropertiesEvents.OnAnyScopedPropertyChanged);

        public static ImmutableDictionary<string, Validatability> GetIsValidatableScoped(BindableObject bindable)
        {
            return (ImmutableDictionary<string, Validatability>)bindable.GetValue(IsValidatableScopedProperty);
        }

        public static void SetIsValidatableScoped(BindableObject bindable, ImmutableDictionary<string, Validatability> value)
        {
            bindable.SetValue(IsValidatableScopedProperty, value);
        }

        /// <summary>
        /// Sets one scope's Validatability and keeps the entries of every other scope.
        /// </summary>
        public static void SetIsValidatableScoped(this BindableObject bindable, string scope, Validatability value)
        {
            SetIsValidatableScoped(bindable, GetIsValidatableScoped(bindable).SetItem(scope, value));
        }
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Extract the page from the bindable object.
        /// </summary>
        /// <param name="bindable">
        /// Bindable.
        /// </param>
        /// <returns>
        /// Page, or null.
        /// </returns>
        public static BasePageControl GetPage(this BindableObject bindable)
        {
            // Returns null if no page was ever stored on this bindable.
            var weakPageRef = GetWeakPage(bindable);

            // TryGetTarget fails once the page has been collected, so the method also returns null
            // then, even though the WeakReference is still attached.
            if (weakPageRef != null && weakPageRef.TryGetTarget(out var page))
            {
                return page;
            }

            return null;
        }
        #endregion

        #region Static Properties

        /// <summary>
        /// A single Random shared by all three Disposable helpers to build unique scope suffixes.
        /// </summary>
        private static Random _random = new Random();
        /// <summary>
        /// Starts as null, which means the setting has not been read yet.
        /// </summary>
        private static bool? _isDebugModeEnabled = null;
        /// <summary>
        /// Reads the DebugModeView setting on the first access and caches it, so later changes to
        /// the setting are not seen by this property.
        /// </summary>
        public static bool IsDebugModeEnabled => _isDebugModeEnabled ?? (_isDebugModeEnabled = (bool)Wrappers.LatestInstance.Settings().Get(FormsSettings.DebugModeView)).Value;
        #endregion
    }
}
