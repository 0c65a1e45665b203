using ALVITIA.Forms;
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    public sealed class GridModelTeam : GridModelBase<RolloutTeam>
    {
        public GridModelTeam(IWindowContext window_context, RolloutTeam row) : base(window_context, row)
        {
        }

        public string GetTitle()
        {
            return _row.NameAsString;
        }

        public string GetIsSelected()
        {
            if (!_row.IsSelected)
            {
                return "0";
            }

            return "1";
        }

        public void SetIsSelected(string value)
        {
            // The grid passes checkbox state as a string, and only "1" counts as checked, so "2"
            // (mixed) or any other value clears the selection.
            var state = value == "1";
            _row.IsSelected = state;
            SetChanged();
        }

        public string GetIsLocked()
        {
            // Three-state result: "1" or "0" when every tour agrees, "2" when the tours differ.
            return _multiple(_row.GetTours().ToImmutableArray(), "2", o =>
            {
                return o.IsLocked ? "1" : "0";
            });
        }

        public void SetIsLocked(string value)
        {
            var state = value == "1";
            // A team holds no lock of its own, so the lock is written to each of its tours and
            // read back from them.
            foreach (var tour in _row.GetTours().ToImmutableArray())
            {
                tour.IsLocked = state;
            }
            SetChanged();
        }

        public string GetAlgoPass()
        {
            return _row.GetAlgoPass().ToString();
        }

        public void SetAlgoPass(string value)
        {
            _row.SetAlgoPass(value.ToInteger());
        }

        /// <summary>
        /// Returns the total duration of the tour in days with one decimal place for display purpose.
        /// If the tour has less then 1 part of a day, then string.Empty will be returned. This is the
        /// accept solution so that the user can clearly ignore it.
        /// </summary>
        public string GetResultDayCountForDisplay()
        {
            // A count of exactly 1 prints as "1 Tag". Any other positive count uses one decimal
            // and the plural, for example 2.5 gives "2.5 Tagen" and 0.5 gives "0.5 Tagen". Zero or
            // less gives an empty cell.
            var count = _row.GetResultDayCount();
            if (count > 0)
            {
                if (count == 1)
                {
                    return ((double)count).ToString() + " Tag";
                }
                else
                {
                    return ((double)count).ToString("0.0") + " Tagen";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the total distance of the tour in whole kilometer for display purpose. If the tour
        /// is shorter then 1 full kilometer, string.Empty will be returned. This is an accept
        /// solution so that the user can clearly ignore it.
        /// </summary>
        public string GetResultKilometerForDisplay()
        {
            var km = _row.GetResultKilometer();
            if (km > 0)
            {
                // Rounded to whole kilometres, so a value such as 0.3 prints as "0 km" and not as
                // empty.
                return ((double)km).ToString("0") + " km";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the number fo shops in the planer tour as a string. If the number is zero, then
        /// string.Empty will be returned. This is an accept solution.
        /// </summary>
        public string GetResultShopCountForDisplay()
        {
            var count = _row.GetResultShopCount();
            if (count > 0)
            {
                return count.ToString();
            }
            return string.Empty;
        }

        public Color GetMapColor()
        {
            return _row.GetMapColor();
        }
    }
}
