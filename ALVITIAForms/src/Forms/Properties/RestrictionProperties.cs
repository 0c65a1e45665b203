/*
 * Provides the attached IfAppName property. Each time the property changes, its comma-separated
 * value is matched against the running app's short name, and the result is written to
 * InternalRestrictionScope.IsVisible for that element. Matching is case-insensitive substring
 * matching. Entries prefixed with "!" are exclusions.
 */
namespace ALVITIA.Forms.Properties {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;

    public class RestrictionProperties {
        //
        // IfAppName
        // 

        public static readonly BindableProperty IfAppNameProperty =
            BindableProperty.Create ("IfAppName", typeof (string), typeof (RestrictionProperties), propertyChanged:
                (bindable, oldValue, newValue) => OnIfAppNameChanged (bindable, (string) oldValue, (string) newValue));

        public static string GetIfAppName (BindableObject bindable) =>
            (string) bindable.GetValue (IfAppNameProperty);

        public static void SetIfAppName (BindableObject bindable, string value) =>
            bindable.SetValue (IfAppNameProperty, value);

        /// <summary>
        /// newValue is passed on unchecked, so clearing the property to null makes Split throw.
        /// </summary>
        static void OnIfAppNameChanged (BindableObject bindable, string oldValue, string newValue) {
            var isVisible = _evaluateIfAppName (newValue);
            InternalRestrictionScope.IsVisible[bindable] = isVisible;
        }

        /// <summary>
        /// Example: "!demo,pro" gives the exclusion "demo" and the name "pro". An app named
        /// "DemoPro" gives false and one named "Basic" gives true. An empty value, or one made only
        /// of commas, gives true.
        /// </summary>
        static bool _evaluateIfAppName (string value) {
            var appNames = new List<string> ();
            var appNameExclusions = new List<string> ();
            
            foreach (var x in value.Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                if (x.StartsWith ("!", StringComparison.Ordinal)) {
                    appNameExclusions.Add (x.Substring (1).ToLowerInvariant ());
                } else {
                    appNames.Add (x.ToLowerInvariant ());
                }
            }

            var app_name = Platform.ApplicationDetails.AppNameShort.ToLowerInvariant ();

            // Once any exclusion is present, the plain names are never consulted. A lone "!" adds
            // an empty exclusion, which Contains always matches, so the result is false.
            if (appNameExclusions.Count > 0) {
                foreach (var x in appNameExclusions) {
                    if (app_name.Contains (x)) return false;
                }

                return true;
            }

            if (appNames.Count > 0) {
                foreach (var x in appNames) {
                    if (app_name.Contains (x)) return true;
                }

                return false;
            }

            return true;
        }
    }
}
