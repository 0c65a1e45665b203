using ALVITIA.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Retail.Tourplanner.Algorithm;

namespace ALVITIA.Models
{
    public sealed class GridModelTour : GridModelBase<RolloutTour>
    {
        public GridModelTour(IWindowContext window_context, RolloutTour row) : base(window_context, row)
        {
        }

        /// <summary>
        /// Returns checkbox status, strongly following three state logic (true, false, mixed).
        /// </summary>
        public string GetIsSelected()
        {
            // The tour has no selection of its own. It is "1" or "0" only when all starting points
            // agree, otherwise "2".
            return _multiple(_row.Startingpoints, "2", o =>
            {
                return o.IsSelected ? "1" : "0";
            });
        }

        /// <summary>
        /// Changes the checkbox status for all child elements.
        /// </summary>
        public void SetIsSelected(string value)
        {
            // Only "1" selects, so the mixed state "2" coming back from the grid clears every
            // starting point.
            var state = value == "1";
            foreach (var row in _row.Startingpoints)
            {
                row.IsSelected = state;
            }
            SetChanged();
        }

        public string GetIsLocked()
        {
            return _multiple(_row.Startingpoints, "2", o =>
            {
                return o.IsLocked ? "1" : "0";
            });
        }

        /// <summary>
        /// Changes the checkbox status for all child elements.
        /// </summary>
        public void SetIsLocked(string value)
        {
            var state = value == "1";
            foreach (var row in _row.Startingpoints)
            {
                row.IsLocked = state;
            }
            SetChanged();
        }

        public TourplannerTourIdentifier GetId()
        {
            return _row.tour_id;
        }

        public string GetTitle()
        {
            return _row.Title.Text;
        }

        /// <summary>
        /// Sets tour text from grid.
        /// </summary>
        public void SetTitle(string value)
        {
            // The team grid and the starting point grid are both rebuilt after the title is set,
            // so those rows pick up the new tour title.
            _row.SetTitle(new TourTitle(value));
            _row.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
            _row.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD);
            SetChanged();
        }

        public string GetUserName(TourplannerTourUserKind kind)
        {
            return _row.GetUserName(kind);
        }

        /// <summary>
        /// Sets user name for the given kind.
        /// </summary>
        public void SetUserNameFromGrid(string value, TourplannerTourUserKind kind)
        {
            try
            {
                // A rejected user name is not thrown back to the grid. It shows as a toast with
                // the full exception text instead.
                _row.SetUserName(value, kind, true);
            }
            catch (Exception e)
            {
                Dialogs.OpenToastDialog(new ToastDialogParameters(_window_context)
                {
                    Title = e.ToString()
                }); ;
            }
            finally
            {
                // This runs even when setting the name failed, so the row is still marked changed
                // and the grid redraws the stored value. The row itself is marked here, not this
                // grid model.
                _row.SetChanged();
            }
        }

        /// <summary>
        /// Teamname within the tour.
        /// </summary>
        public string GetTeamNameAsString()
        {
            return _row.TeamNameAsString;
        }

        /// <summary>
        /// Changes the team name of the tour.
        /// </summary>
        public void SetTeamNameAsStringFromGrid(string value)
        {
            // The team grid is rebuilt because the tour may now belong to a different team row.
            _row.TeamNameAsString = value;
            _row.SetChanged();
            _row.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
        }

        /// <summary>
        /// Returns the total duration of the tour in days with one decimal place for display purpose.
        /// If the tour has less then 1 part of a day, then string.Empty will be returned. This is the
        /// accept solution so that the user can clearly ignore it.
        /// </summary>
        public string GetResultDayCountForDisplay()
        {
            // Same rule as the team grid: exactly 1 gives "1 Tag", other positive counts give one
            // decimal plus "Tagen", and zero gives an empty cell.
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
        /// Returns the total duration of the tour in days with high precision.
        /// </summary>
        public string GetResultDayCount()
        {
            // Unformatted and never empty, unlike the display variant, so zero comes back as "0".
            return _row.GetResultDayCount().ToString();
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
                // Whole kilometres only. A positive value under 0.5 still shows as "0 km".
                return ((double)km).ToString("0") + " km";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the total distance of the tour in kilometers with high precision.
        /// </summary>
        public string GetResultKilometer()
        {
            return _row.GetResultKilometer().ToString();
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

        /// <summary>
        /// Returns the number fo shops in the planer tour as a string.
        /// </summary>
        public string GetResultShopCount()
        {
            return _row.GetResultShopCount().ToString();
        }

        public Color GetMapColor()
        {
            return _row.GetMapColor();
        }
    }
}
