using System.Text;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA
{
    /// <summary>
    /// Why a survey is visible or not (FmsSurveyModel.IsVisibleAsync): the result of each check
    /// that ran (null for one that did not) and the details the visibility rules wrote.
    /// </summary>
    public sealed class FmsSurveyDiagnostics
    {
        public bool? IsVisibleUser { get; set; }
        public FmsSurveyDiagnosticsVisibilityDetails IsVisibleUserDetails { get; } = new FmsSurveyDiagnosticsVisibilityDetails();

        public bool? IsVisibleShop { get; set; }
        public FmsSurveyDiagnosticsVisibilityDetails IsVisibleShopDetails { get; } = new FmsSurveyDiagnosticsVisibilityDetails();

        /// <summary>
        /// Whether the survey may be done again in the current interval: completions counted
        /// between RecurrenceMin and RecurrenceMax against the limit.
        /// </summary>
        public bool? Recurrence { get; set; }
        public int RecurrenceCount { get; set; }
        public uint RecurrenceCountLimit { get; set; }
        public UnixTimestamp RecurrenceMin { get; set; }
        public UnixTimestamp RecurrenceMax { get; set; }

        public bool IsVisibleFinal { get; set; }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine($"visible: {IsVisibleFinal}");
            text.AppendLine($"user rules: {_result(IsVisibleUser)}");
            if (IsVisibleUserDetails.GetList().Count != 0)
            {
                text.AppendLine(IsVisibleUserDetails.ToString());
            }
            text.AppendLine($"shop rules: {_result(IsVisibleShop)}");
            if (IsVisibleShopDetails.GetList().Count != 0)
            {
                text.AppendLine(IsVisibleShopDetails.ToString());
            }
            text.Append($"recurrence: {_result(Recurrence)}");
            if (Recurrence != null)
            {
                text.Append($" ({RecurrenceCount} of {RecurrenceCountLimit} from {RecurrenceMin.FormatLocal()} to {RecurrenceMax.FormatLocal()})");
            }
            return text.ToString();
        }

        private static string _result(bool? value) => value == null ? "not checked" : value.Value ? "ok" : "hidden";
    }
}
