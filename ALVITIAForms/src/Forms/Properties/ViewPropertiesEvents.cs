/*
 * Computes the effective visibility, enabled state, validatability, validity and render state of
 * Xamarin.Forms elements from sets of keyed "scoped" values and from the groups each element
 * belongs to. The public entry points hand an element to private compute methods, which fold its
 * scoped entries and groups into one value and write that value back to the element. Each compute
 * method then copies the result to the element's slaves as a per-master scoped entry and
 * recomputes each slave, so a change flows down master–slave chains. Render state is rebuilt after
 * each change to enabled state, validatability or validity.
 */
using ALVITIA.Assets;
using ALVITIA.AppEnvironment;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.Immutable;
using ALVITIA.Diagnostics;
using ALVITIA.Forms.Properties;
using ALVITIA.Forms.Forms.Properties;
using System.Linq;

namespace ALVITIA.Forms.Properties
{
    using ALVITIA.Forms.Exceptions;
    using ALVITIA.Logging;
    using ALVITIA.Ofm.Basic;
    using static Debug;

    public static class ViewPropertiesEvents
    {
        /// <summary>
        /// Recomputes only visibility and enabled state, the two values that depend on group
        /// membership. Objects that are not VisualElements are ignored.
        /// </summary>
        public static void SendGroupPropertiesChanged(this BindableObject bindable)
        {
            if (bindable is VisualElement e)
            {
                _computeIsVisible(e);
                _computeIsEnabled(e);
            }
        }
        /// <summary>
        /// The signature fits a BindableProperty property-changed callback. The old and new values
        /// are ignored and every derived property is recomputed from the stored scoped values.
        /// </summary>
        public static void OnAnyScopedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is VisualElement e)
            {
                _computeScopedProperties(e);
            }
        }
        public static void ComputeScopedProperties(VisualElement e)
        {
            _computeScopedProperties(e);
        }
        /// <summary>
        /// Validatability is computed before validity so that the check in _computeIsValid sees the
        /// fresh value. Each of the last three steps rebuilds the render state, so the final call
        /// leaves it matching all inputs.
        /// </summary>
        private static void _computeScopedProperties(VisualElement e)
        {
            _computeIsVisible(e);
            _computeIsEnabled(e);
            _computeIsValidatable(e);
            _computeIsValid(e);
        }
        /// <summary>
        /// An element is visible only if none of its scoped entries is False and all of its groups
        /// are visible; Unknown and True entries never hide it. For example, {"a" =&gt; True, "b"
        /// =&gt; Unknown} gives visible, and adding "c" =&gt; False gives hidden. An element with
        /// no entries and no groups is visible.
        /// </summary>
        private static void _computeIsVisible(VisualElement e)
        {
            bool isCurrentlyVisible = true;
            var valuesOfIsVisibleScoped = ViewProperties.GetIsVisibleScoped(e);
            foreach (var (_, value) in valuesOfIsVisibleScoped)
            {
                isCurrentlyVisible = isCurrentlyVisible && value != NullableBool.False;
            }
            // A missing group list counts as empty, so only the scoped entries decide.
            var groups = (IEnumerable<Group>)BindingProperties.GetGroups(e) ?? ImmutableArray<Group>.Empty;
            isCurrentlyVisible = isCurrentlyVisible && groups.All(g => g.IsVisible);

            // The element is assigned and the change logged only when the result differs from its
            // current IsVisible.
            if (e.IsVisible != isCurrentlyVisible)
            {
                e.IsVisible = isCurrentlyVisible;
                if (ViewProperties.IsDebugModeEnabled)
                {
                    Log.Debug($"[COMPUTE] Compute IsVisible for {e.GetType().Name} {e.StyleId}: {valuesOfIsVisibleScoped.Select(p => $"{p.Key} => {p.Value}").Join(", ")} && {groups.Select(g => $"{g.Name} => {g.IsVisible}").Join(", ")} => {isCurrentlyVisible}");
                }
            }

            // Slaves are updated even when this element's value did not change, so each slave's
            // replicated entry always reflects the master's latest result.
            var slaveDefinitions = BindingProperties.GetSlaves(e);
            foreach (var (slave, flags) in slaveDefinitions)
            {
                if ((flags & MasterSlaveRelationshipType.ReplicateVisible) != 0)
                {
                    // The key includes the master's Id, so each master owns exactly one entry per
                    // slave, and several masters combine by the same AND rule. The recursive call
                    // lets the change reach the slave's own slaves.
                    ViewProperties.SetIsVisibleScoped(slave, $"replicated-from-master_{e.Id}", isCurrentlyVisible ? NullableBool.True : NullableBool.False);
                    if (ViewProperties.IsDebugModeEnabled)
                    {
                        Log.Debug($"[MASTER-SLAVE] Copy IsVisible from {e.GetType().Name} {e.StyleId} to {slave.GetType().Name} {slave.StyleId}: value for slave = {isCurrentlyVisible}");
                    }
                    _computeIsVisible(slave);
                }
                else // clear replicated state
                {
                    // Setting the entry to Unknown removes the master's influence, because only
                    // False entries can hide the slave.
                    ViewProperties.SetIsVisibleScoped(slave, $"replicated-from-master_{e.Id}", NullableBool.Unknown);
                }
            }

            _checkDebugMode(e);
        }
        /// <summary>
        /// Works like _computeIsVisible but for IsEnabled and the ReplicateEnabled flag. It also
        /// rebuilds the render state, because a disabled element renders as Disabled whatever its
        /// validity.
        /// </summary>
        private static void _computeIsEnabled(VisualElement e)
        {
            bool isCurrentlyEnabled = true;
            var valuesOfIsEnabledScoped = ViewProperties.GetIsEnabledScoped(e);
            foreach (var (_, value) in valuesOfIsEnabledScoped)
            {
                isCurrentlyEnabled = isCurrentlyEnabled && value != NullableBool.False;
            }
            var groups = (IEnumerable<Group>)BindingProperties.GetGroups(e) ?? ImmutableArray<Group>.Empty;
            isCurrentlyEnabled = isCurrentlyEnabled && groups.All(g => g.IsEnabled);

            if (e.IsEnabled != isCurrentlyEnabled)
            {
                e.IsEnabled = isCurrentlyEnabled;
                if (ViewProperties.IsDebugModeEnabled)
                {
                    Log.Debug($"[COMPUTE] Compute IsEnabled for {e.GetType().Name} {e.StyleId}: {valuesOfIsEnabledScoped.Select(p => $"{p.Key} => {p.Value}").Join(", ")} && {groups.Select(g => $"{g.Name} => {g.IsEnabled}").Join(", ")} => {isCurrentlyEnabled}");
                }
            }

            _computeState(e);

            var slaveDefinitions = BindingProperties.GetSlaves(e);
            foreach (var (slave, flags) in slaveDefinitions)
            {
                if ((flags & MasterSlaveRelationshipType.ReplicateEnabled) != 0)
                {
                    ViewProperties.SetIsEnabledScoped(slave, $"replicated-from-master_{e.Id}", isCurrentlyEnabled ? NullableBool.True : NullableBool.False);
                    if (ViewProperties.IsDebugModeEnabled)
                    {
                        Log.Debug($"[MASTER-SLAVE] Copy IsEnabled from {e.GetType().Name} {e.StyleId} to {slave.GetType().Name} {slave.StyleId}: value for slave = {isCurrentlyEnabled}");
                    }
                    _computeIsEnabled(slave);
                }
                else // clear replicated state
                {
                    ViewProperties.SetIsEnabledScoped(slave, $"replicated-from-master_{e.Id}", NullableBool.Unknown);
                }
            }

            _checkDebugMode(e);
        }
        /// <summary>
        /// Takes the largest validatability among the scoped entries, using the enum's ordering,
        /// rather than an AND.
        /// </summary>
        private static void _computeIsValidatable(VisualElement e)
        {
            Validatability _max(IEnumerable<Validatability> values)
            {
                // Enumerable.Max throws on an empty sequence of a value type, so an element with
                // no entries yields None instead.
                if (values.Count() == 0) return Validatability.None;
                return values.Max();
            }
            var valuesOfIsValidatableScoped = ViewProperties.GetIsValidatableScoped(e);
            Validatability isCurrentlyValidatable = _max(valuesOfIsValidatableScoped.Select(p => p.Value));
            if (ViewProperties.GetIsValidatable(e) != isCurrentlyValidatable)
            {
                ViewProperties.SetIsValidatable(e, isCurrentlyValidatable);
                if (ViewProperties.IsDebugModeEnabled)
                {
                    Log.Debug($"[COMPUTE] Compute IsValidatable for {e.GetType().Name} {e.StyleId}: {valuesOfIsValidatableScoped.Select(p => $"{p.Key} => {p.Value}").Join(", ")} => {isCurrentlyValidatable}");
                }
            }

            _computeState(e);

            var slaveDefinitions = BindingProperties.GetSlaves(e);
            foreach (var (slave, flags) in slaveDefinitions)
            {
                if ((flags & MasterSlaveRelationshipType.ReplicateValidatable) != 0)
                {
                    ViewProperties.SetIsValidatableScoped(slave, $"replicated-from-master_{e.Id}", isCurrentlyValidatable);
                    if (ViewProperties.IsDebugModeEnabled)
                    {
                        Log.Debug($"[MASTER-SLAVE] Copy IsValidatable from {e.GetType().Name} {e.StyleId} to {slave.GetType().Name} {slave.StyleId}: value for slave = {isCurrentlyValidatable}");
                    }
                    _computeIsValidatable(slave);
                }
                else // clear replicated state
                {
                    // Clearing writes None, the same value _max returns for an element with no
                    // entries.
                    ViewProperties.SetIsValidatableScoped(slave, $"replicated-from-master_{e.Id}", Validatability.None);
                }
            }

            _checkDebugMode(e);
        }
        /// <summary>
        /// Validity uses the same rule as visibility: the element is valid unless some scoped entry
        /// is False.
        /// </summary>
        private static void _computeIsValid(VisualElement e)
        {
            bool isCurrentlyValid = true;
            var valuesOfIsValidScoped = ViewProperties.GetIsValidScoped(e);
            foreach (var (_, value) in valuesOfIsValidScoped)
            {
                isCurrentlyValid = isCurrentlyValid && value != NullableBool.False;
            }
            if (ViewProperties.GetIsValid(e) != isCurrentlyValid)
            {
                ViewProperties.SetIsValid(e, isCurrentlyValid);
                if (ViewProperties.IsDebugModeEnabled)
                {
                    Log.Debug($"[COMPUTE] Compute IsValid for {e.GetType().Name} {e.StyleId}: {valuesOfIsValidScoped.Select(p => $"{p.Key} => {p.Value}").Join(", ")} => {isCurrentlyValid}");
                }
            }

            // Once ValidationScope reports a known result, an element whose validatability is
            // still None is raised to Validated so that an invalid result can show. The value is
            // written directly, so a later run of _computeIsValidatable replaces it with the
            // maximum of the scoped entries.
            if (ValidationScope.GetIsValid(e) != NullableBool.Unknown && ViewProperties.GetIsValidatable(e) == Validatability.None) // turn validatability on, if we are done validating/invalid
            {
                ViewProperties.SetIsValidatable(e, Validatability.Validated);
            }

            // Rebuilds the render state after both validity and the validatability adjustment
            // above, so it reflects both.
            _computeState(e);

            var slaveDefinitions = BindingProperties.GetSlaves(e);
            foreach (var (slave, flags) in slaveDefinitions)
            {
                if ((flags & MasterSlaveRelationshipType.ReplicateValid) != 0)
                {
                    ViewProperties.SetIsValidScoped(slave, $"replicated-from-master_{e.Id}", isCurrentlyValid ? NullableBool.True : NullableBool.False);
                    if (ViewProperties.IsDebugModeEnabled)
                    {
                        Log.Debug($"[MASTER-SLAVE] Copy IsValid from {e.GetType().Name} {e.StyleId} to {slave.GetType().Name} {slave.StyleId}: value for slave = {isCurrentlyValid}");
                    }
                    _computeIsValid(slave);
                }
                else // clear replicated state
                {
                    ViewProperties.SetIsValidScoped(slave, $"replicated-from-master_{e.Id}", NullableBool.Unknown);
                }
            }
        }
        /// <summary>
        /// Disabled wins over everything. An enabled, invalid element shows InvalidRequired for
        /// Required, Invalid for Validated, and Normal for any other validatability. For example,
        /// invalid and enabled with None renders Normal, so errors stay hidden until validatability
        /// is raised.
        /// </summary>
        private static void _computeState(VisualElement e)
        {
            var isValidatable = ViewProperties.GetIsValidatable(e);
            var isValid = ViewProperties.GetIsValid(e);
            var isEnabled = e.IsEnabled;
            RenderState renderState;
            if (isValid)
            {
                if (isEnabled)
                {
                    renderState = RenderState.Normal;
                }
                else
                {
                    renderState = RenderState.Disabled;
                }
            }
            else
            {
                if (!isEnabled)
                {
                    renderState = RenderState.Disabled;
                }
                else
                {
                    if (isValidatable == Validatability.Required)
                    {
                        renderState = RenderState.InvalidRequired;
                    }
                    else if (isValidatable == Validatability.Validated)
                    {
                        renderState = RenderState.Invalid;
                    }
                    else
                    {
                        renderState = RenderState.Normal;
                    }
                }
            }
            // The render state is written and logged on every call, even when it has not changed.
            ViewProperties.SetRenderState(e, renderState);
            if (ViewProperties.IsDebugModeEnabled)
            {
                Log.Debug($"[COMPUTE] Compute RenderState for {e.StyleId} => {renderState}");
            }
        }
        /// <summary>
        /// Builds a readable label: the element's own StyleId if set, otherwise the parent's
        /// StyleId plus the element type, otherwise the grandparent's StyleId plus the parent and
        /// element types, and finally the bare type name. For example, a Label with no StyleId
        /// under a StackLayout whose StyleId is "form" gives "form.Label".
        /// </summary>
        private static string _getElementName(VisualElement e)
        {
            string result = e.StyleId;
            VisualElement f1 = e.Parent as VisualElement;
            VisualElement f2 = e.Parent?.Parent as VisualElement;
            if (string.IsNullOrEmpty(result))
            {
                if (!string.IsNullOrEmpty(f1?.StyleId))
                {
                    result = f1.StyleId + "." + e.GetType().Name;
                }
                else if (!string.IsNullOrEmpty(f2?.StyleId))
                {
                    result = f2.StyleId + "." + f1.GetType().Name + "." + e.GetType().Name;
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                result = e.GetType().Name;
            }
            return result;
        }

        private static void _checkDebugMode(VisualElement e)
        {
        }
    }
}
