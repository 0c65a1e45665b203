using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for time_user: the time-recording settings of each user (found by user_guid).
    /// </summary>
    public sealed class TimeUserService : AbstractService<TimeUserModel>
    {
        /// <summary>
        /// The time settings of the current user (all off when the server keeps none for the
        /// user), or null when no user is signed in.
        /// </summary>
        public TimeUserModel Current()
        {
            var user_guid = _wrapper.AuthenticationDetails.CurrentUser?.user_guid;
            if (string.IsNullOrEmpty(user_guid))
            {
                return null;
            }
            return GetBy(row => row.user_guid == user_guid).FirstOrDefault()
                ?? new TimeUserModel(new ModelParameters { Mode = ModelCreationMode.New }) { user_guid = user_guid };
        }

        /// <summary>
        /// A user whose time settings ask for geotracking is told when the device reports its
        /// location as switched off or not allowed (FrameworkSettings.HardwareLocationState).
        /// </summary>
        public void WarnIfLocationNotEnabledButRequired(IWindowContext window_context)
        {
            var mode = Current()?.GeotrackingMode ?? TimeUserGeotrackingMode.Never;
            if (mode == TimeUserGeotrackingMode.Never)
            {
                return;
            }
            var state = _wrapper.Settings().Get(FrameworkSettings.HardwareLocationState).ToString();
            if ((state == "DISABLED") || (state == "UNAUTHORIZED"))
            {
                Log.Warning("Location is required by the time settings, but its state is " + state);
                Dialogs.OpenMessageBox(window_context, "#location required by time recording but not enabled");
            }
        }
    }
}
