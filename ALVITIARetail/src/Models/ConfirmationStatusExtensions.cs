/*
 * Maps each confirmation status to a German display title; ToTitle looks the value up in Titles
 * and returns "(unknown)" for any status without an entry.
 */
using ALVITIA.Retail.Tourplanner.Algorithm;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Models
{
    public static class ConfirmationStatusExtensions
    {
        public static string ToTitle(this ConfirmationStatus value) =>
            Titles.TryGetValue(value, out string title) ? title : "(unknown)";

        /// <summary>
        /// Built once as an immutable dictionary, so callers holding this read-only view cannot add
        /// or change titles.
        /// </summary>
        public static IReadOnlyDictionary<ConfirmationStatus, string> Titles =
            new Dictionary<ConfirmationStatus, string>()
            {
                [ConfirmationStatus.NONE] = "",
                [ConfirmationStatus.ACCEPTED] = "Bestätigt",
                [ConfirmationStatus.DECLINED] = "Abgelehnt",
                [ConfirmationStatus.ACCEPTED_FINAL] = "Bestätigt (final)",
                [ConfirmationStatus.DECLINED_FINAL] = "Abgelehnt (final)"
            }.ToImmutableDictionary();
    }
}
