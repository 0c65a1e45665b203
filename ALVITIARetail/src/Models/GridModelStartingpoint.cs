/*
 * Adapts a rollout starting point to text-based grid cells: each Get method formats a row value
 * for display, and each Set method parses cell text back onto the row and marks it changed so the
 * grid sees a new change count. Boolean flags travel as "1" and "0". Setting the zip or the home
 * radius also calls Rule.SendRulesChanged before marking the row changed. Tour getters fall back
 * to a default title or an empty string when the row has no tour.
 */
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Models;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    public sealed class GridModelStartingpoint : GridModelBase<RolloutStartingpoint>
    {
        public GridModelStartingpoint(IWindowContext window_context, RolloutStartingpoint row) : base(window_context, row)
        {
        }

        public string GetIsSelected() => _row.IsSelected ? "1" : "0";
        /// <summary>
        /// Any text other than "1", including null, clears the flag; the same holds for IsLocked
        /// and DrivesHome.
        /// </summary>
        public void SetIsSelected(string value) { _row.IsSelected = value == "1"; _row.SetChanged(); }

        public string GetIsLocked() => _row.IsLocked ? "1" : "0";
        public void SetIsLocked(string value) { _row.IsLocked = value == "1"; _row.SetChanged(); }

        public void SetTourId(TourplannerTourIdentifier value) => _row.SetTourId(value);
        public TourTitle GetTourTitle()
        {
            if (_row.IfTourExists(out RolloutTour t))
            {
                return t.Title;
            }
            else
            {
                return default(TourTitle);
            }
        }
        public string GetTourUserName(TourplannerTourUserKind kind)
        {
            if (_row.IfTourExists(out RolloutTour t))
            {
                return t.GetUserName(kind);
            }
            else
            {
                return string.Empty;
            }
        }
        public string GetTourTeamNameAsString()
        {
            if (_row.IfTourExists(out RolloutTour t))
            {
                return t.TeamNameAsString;
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetZip() => _row.Zip;
        /// <summary>
        /// The zip is routed through the row's user-interface setter together with the preloaded
        /// global data rather than assigned directly.
        /// </summary>
        public void SetZip(string value, PreloadData global_data)
        {
            _row.SetZipFromUserInterface(value, global_data);
            Rule.SendRulesChanged();
            _row.SetChanged();
        }

        public string GetDrivesHome() => _row.DrivesHome ? "1" : "0";
        public void SetDrivesHome(string value) { _row.DrivesHome = value == "1"; _row.SetChanged(); }

        public string GetDayStart() => string.Format("{0}", _row.DayStart.ToFormattedNumber());
        public void SetDayStart(string value)
        {
            // Unreadable text becomes 0 through ToInteger(0) before conversion; the row is only
            // written and marked changed when the resulting day differs.
            DayNumber v = DayNumber.FromFormattedNumber(value.ToInteger(0));
            if (_row.DayStart != v) { _row.DayStart = v; SetChanged(); }
        }

        public string GetDayCount() => _row.DayCount.ToString();
        public void SetDayCount(string value)
        {
            int v = value.ToInteger(0);
            // The raw input is compared but the clamped value is stored, so "0" stores 1 and
            // "5000" stores 999. Entering 5000 while 999 is stored still differs from 999 and
            // therefore marks the row changed again.
            if (_row.DayCount != v) { _row.DayCount = v.Clamp(1, 999); SetChanged(); }
        }

        public string GetHomeRadiusForDisplay() => _row.HomeRadius.ToKilometers().ToString() + " km";
        public string GetHomeRadius() => _row.HomeRadius.ToKilometers().ToString();
        public void SetHomeRadius(string value)
        {
            // The cleaned text is read as an integer number of kilometres, 0 if unreadable, and
            // multiplied by 1000 to store metres; e.g. 12 becomes 12000 m.
            _row.HomeRadius = Distance.FromMeters((long)(StringExtensions.ToNumericOnly(value).ToInteger(0) * 1000));
            Rule.SendRulesChanged();
            _row.SetChanged();
        }

        public string GetHomeLocationForDisplay()
        {
            GeographicCoordinates v = _row.HomeLocation;
            // Coordinates that report IsNull are shown as a blank cell instead of numbers.
            if (!v.IsNull())
            {
                return v.ToDoublesString();
            }
            else
            {
                return "";
            }
        }

        public string GetResultDayCountForDisplay()
        {
            double v = _row.AlgorithmResult.ResultDayCountNeeded;
            // Zero or negative counts show nothing. Exactly 1 shows the singular "Tag", and any
            // other value is shown with one decimal and "Tagen", e.g. 2.5 shows as 2.5 Tagen in
            // the current culture's format.
            if (!(v <= 0))
            {
                if (v == 1)
                    return v + " Tag";
                else
                    return v.ToString("0.0") + " Tagen";
            }
            else
                return string.Empty;
        }
        public string GetResultKilometerForDisplay()
        {
            // Rounded to whole kilometres with " km" appended; zero or negative distances leave
            // the cell empty.
            double v = _row.AlgorithmResult.ResultKilometer;
            if (!(v <= 0))
                return v.ToString("0") + " km";
            else
                return string.Empty;
        }
        public string GetResultShopCountForDisplay()
        {
            int v = _row.GetResultShopCount();
            // A count of zero is shown as an empty cell rather than "0".
            if (0 < v)
                return v.ToString();
            else
                return string.Empty;
        }

        public bool GetIsHomeLocationValid() => _row.HomeLocation.IsNotNull();
        public Color GetMapColor() => _row.GetMapColor();
    }
}
