/*
 * Extension methods get and set a tour's title, title alias, lock flag, team name and assigned
 * users, one user per TourplannerTourUserKind. Setters normalise their input and return true only
 * when the stored value changed. Free-text user names go through SetUserName, then _findUser with
 * its staged matching over the rollout's users, then SetFrameworkUser. When a tour without a title
 * gets a user this way, it also receives the user's cleaned name as title alias. Users are looked
 * up by id together with the tour's server_id, and GetItemName combines title, candidate user name
 * and team into a display label.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;

namespace ALVITIA.Retail.Tourplanner.Services
{
    public static class TourplannerTourExtensions
    {
        //-----------------------------------------------------------------
        // TITLE[ALIAS]
        //

        public static string GetTitle(this TourplannerTourModel _tourplanner_tour)
        {
            return _tourplanner_tour.tourplanner_tour_title ?? "";
        }

        public static bool SetTitle(this TourplannerTourModel _tourplanner_tour, string value)
        {
            // The input is cleaned and null becomes "", so the stored title is never null after
            // this setter. The comparison runs on the cleaned text, so inputs that clean to the
            // current title return false.
            value = value.GetCleanUserName() ?? "";
            if (_tourplanner_tour.tourplanner_tour_title != value)
            {
                _tourplanner_tour.tourplanner_tour_title = value;
                return true;
            }

            return false;
        }



        public static string GetTitleAlias(this TourplannerTourModel _tourplanner_tour)
        {
            return _tourplanner_tour.tourplanner_tour_title_alias ?? "";
        }

        public static bool SetTitleAlias(this TourplannerTourModel _tourplanner_tour, string value)
        {
            value = value.GetCleanUserName() ?? "";
            if (_tourplanner_tour.tourplanner_tour_title_alias != value)
            {
                _tourplanner_tour.tourplanner_tour_title_alias = value;
                return true;
            }

            return false;
        }






        //-----------------------------------------------------------------
        // IS LOCKED
        //

        public static bool GetIsLocked(this TourplannerTourModel _tourplanner_tour)
        {
            return _tourplanner_tour.tourplanner_tour_is_locked == 1;
        }

        public static bool SetIsLocked(this TourplannerTourModel _tourplanner_tour, bool value)
        {
            // Stored as 1 or 0 so that GetIsLocked, which accepts only 1, reads it back correctly.
            uint new_value = value ? 1u : 0u;
            if (_tourplanner_tour.tourplanner_tour_is_locked != new_value)
            {
                _tourplanner_tour.tourplanner_tour_is_locked = new_value;

                return true;
            }

            return false;
        }






        //-----------------------------------------------------------------
        // TEAM[NAME]
        //

        public static string GetTeamNameAsString(this TourplannerTourModel _tourplanner_tour)
        {
            return _tourplanner_tour.tourplanner_tour_team_name ?? "";
        }

        public static bool SetTeamNameAsString(this TourplannerTourModel _tourplanner_tour, string value)
        {
            // Uppercases, removes every "TEAM" and then all whitespace: " Team a 3 " becomes "
            // TEAM A 3 ", then "  A 3 ", then "A3".
            value = new string((value ?? "").ToUpper().Replace("TEAM", "").Where(c => !char.IsWhiteSpace(c)).ToArray());
            // Uppercased again after cleaning, so the stored name is upper case whatever the
            // cleaning returns.
            value = (value.GetCleanUserName() ?? "").ToUpper();
            if (_tourplanner_tour.tourplanner_tour_team_name != value)
            {
                _tourplanner_tour.tourplanner_tour_team_name = value;
                return true;
            }

            return false;
        }



        public static TeamName GetTeamName(this TourplannerTourModel _tourplanner_tour)
        {
            // Built from the stored string, which is "" when no team name is set.
            return new TeamName(_tourplanner_tour.GetTeamNameAsString());
        }






        //-----------------------------------------------------------------
        // USER
        //

        public static RolloutUser GetFrameworkUser(
            this TourplannerTourModel _tourplanner_tour,
            Rollout rollout,
            TourplannerTourUserKind kind)
        {
            UserIdentifier user_id = _tourplanner_tour.GetUserId(kind);
            // A user matches only if both its id for this kind and its server_id equal the tour's;
            // otherwise null is returned.
            return rollout.Users.FirstOrDefault(u => (u.id == user_id) && (u.server_id == _tourplanner_tour.server_id));
        }

        public static bool SetFrameworkUser(
            this TourplannerTourModel _tourplanner_tour,
            RolloutUser value,
            TourplannerTourUserKind kind)
        {
            // Null clears the id for this kind to 0 and reports a change only if an id was set.
            if (value == null)
            {
                if (_tourplanner_tour.GetUserId(kind) != 0)
                {
                    _tourplanner_tour.SetUserId(kind, 0);
                    return true;
                }
                return false;
            }
            else
            {
                UserIdentifier value_candidate_id = value != null ? (UserIdentifier)value.id : 0;
                if (_tourplanner_tour.GetUserId(kind) != value_candidate_id)
                {
                    _tourplanner_tour.SetUserId(kind, value_candidate_id);
                    // Only when the tour has no title does the newly assigned user's cleaned name
                    // become the title alias, and only on an actual id change.
                    if (string.IsNullOrEmpty(_tourplanner_tour.tourplanner_tour_title))
                    {
                        var clean_user_name = value.user_name.GetCleanUserName();
                        if (!string.IsNullOrEmpty(clean_user_name))
                        {
                            _tourplanner_tour.SetTitleAlias(clean_user_name);
                        }
                    }
                    return true;
                }
                return false;
            }
        }



        public static StaffUserModel GetStaffUser(this TourplannerTourModel _tourplanner_tour, Rollout rollout, TourplannerTourUserKind kind)
        {
            var user_id = _tourplanner_tour.GetUserId(kind);
            var frameworkUser = rollout.Users.FirstOrDefault(u => (u.id == user_id) && (u.server_id == _tourplanner_tour.server_id));
            // The staff user is found through the matching framework user's guid.
            var staffUserCandidateId = frameworkUser == null ? null : frameworkUser.guid;
            return rollout.StaffUsers.FirstOrDefault(su => su.guid == staffUserCandidateId);
        }



        public static string GetUserName(this TourplannerTourModel _tourplanner_tour, Rollout rollout, TourplannerTourUserKind kind)
        {
            // Yields "" when no framework user matches the tour and kind.
            return _tourplanner_tour.GetFrameworkUser(rollout, kind)?.user_name ?? "";
        }

        private static ImmutableArray<string> _getUserNameParts(string value)
        {
            var specific_name_s = (value ?? "").ToLower();
            // Every character outside a–z after lowercasing becomes a separator, so umlauts and
            // digits split words: "Berliner Döner, Neukölln" gives berliner, d, ner, neuk and lln.
            var specific_name_parts = new string(specific_name_s.Select(c => c >= 'a' && c <= 'z' ? c : ' ').ToArray()).Split(' ');
            var specific_name_parts_nonempty = specific_name_parts.Where(s => !string.IsNullOrEmpty(s));
            return specific_name_parts_nonempty.ToImmutableArray();
        }

        private static RolloutUser _findUser(string value, Rollout rollout)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Split user name into lower-case, non-empty components:
                // "Berliner Döner, Neukölln" -> ["berliner", ..., ...]
                var specific_name_parts_nonempty = _getUserNameParts(value);

                // Search for first name that contains the splitted components
                var rollout_users = rollout.Users;
                // Stage one accepts only an exact, case-sensitive user name; each later stage runs
                // only if the previous one found nothing.
                var results = rollout_users.Where(u => u.user_name == value).ToImmutableArray();
                if (results.Length == 0 && specific_name_parts_nonempty.Length > 0)
                {
                    // If the value has no a-z letters at all, the part list is empty and the
                    // part stages are skipped, so only an exact user name can match.
                    results = rollout_users.Where(u => specific_name_parts_nonempty.All(v => (u.user_name ?? "").ToLower().Contains(v))).ToImmutableArray();
                }
                // Stage three matches the parts against first and last name joined by spaces, for
                // values typed as a person's name.
                if (results.Length == 0 && specific_name_parts_nonempty.Length > 0)
                {
                    results = rollout_users.Where(u => specific_name_parts_nonempty.All(v => (" " + u.user_first + " " + u.user_last).ToLower().Contains(v))).ToImmutableArray();
                }
                if (results.Length == 0 && specific_name_parts_nonempty.Length > 0)
                {
                    // Stage four searches id, user name, first and last name together, so the
                    // parts may be spread across different fields.
                    results = rollout_users.Where(u => specific_name_parts_nonempty.All(v => (string.Format("{0} {1} {2} {3}", u.id, u.user_name, u.user_first, u.user_last)).ToLower().Contains(v))).ToImmutableArray();
                }
                // The first user of the first stage with any result wins, so the order of
                // rollout.Users decides ties.
                var rollout_user = results.FirstOrDefault();

                if (rollout_user != null)
                {
                    return rollout_user;
                }
            }

            return null;
        }

        public static bool SetUserName(this TourplannerTourModel _tourplanner_tour, Rollout rollout, string value, bool @throw, TourplannerTourUserKind kind)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                var rollout_user = _findUser(value, rollout);
                if (rollout_user != null)
                {
                    return _tourplanner_tour.SetFrameworkUser(rollout_user, kind);
                }
                else if (@throw)
                {
                    throw new Exception("Es konnte kein Benutzername in der Datenbank gefunden werden, der \"" + value + "\" enthält.\n\nEine Freitext-Bezeichnung kann in der Tourennummer angegeben werden.");
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return _tourplanner_tour.SetFrameworkUser(null, kind);
            }
        }




        //-----------------------------------------------------------------
        // ITEM NAME
        //

        public static string GetItemName(this TourplannerTourModel _tourplanner_tour, Rollout rollout)
        {
            var team_name = _tourplanner_tour.GetTeamNameAsString();

            var title = _tourplanner_tour.GetTitle();

            // Only the Candidate user appears in the label.
            var user_name = _tourplanner_tour.GetUserName(rollout, TourplannerTourUserKind.Candidate);
            if (!string.IsNullOrEmpty(user_name))
            {
                // For title "Nord", user "u1" and team "A3" this gives "Tour Nord [(u1)] (Team
                // A3)"; an empty title leaves a double space after "Tour".
                return $"Tour {title} [({user_name})] (Team {team_name})";
            }
            else
            {
                return $"Tour {title} (Team {team_name})";
            }
        }
    }
}
