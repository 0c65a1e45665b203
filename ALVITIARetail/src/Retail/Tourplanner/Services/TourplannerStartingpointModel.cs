/*
 * Extension methods read and write the fields of a tour planner starting point, and an empty
 * service class covers the same model. Each setter returns true only when it changed stored data,
 * so callers can tell whether the model needs saving. The zip, city and home location setters keep
 * those three fields in step. Each resolves its input against the preloaded zip table in
 * global_data, then writes the zip string, city name and coordinates from that one entry, or
 * clears all three on empty input. GetItemName builds a label from the zip and the shortened city.
 */
using System;
using System.Linq;
using ALVITIA.Models;
using ALVITIA.Framework;
using ALVITIA.MoreLinq;
using ALVITIA.Retail.Tourplanner.Models;



namespace ALVITIA.Retail.Tourplanner.Services
{
    public static class TourplannerStartingpointExtensions
    {
        //-----------------------------------------------------------------
        // IS LOCKED
        //

        public static bool GetIsLocked(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            // The lock flag is stored as an unsigned number; only the value 1 counts as locked,
            // and any other value reads as unlocked.
            return _tourplanner_startingpoint.tourplanner_startingpoint_is_locked == 1;
        }



        public static bool SetIsLocked(this TourplannerStartingpointModel _tourplanner_startingpoint, bool value)
        {
            // Writes 1 or 0 and returns true only when this differs from the stored value.
            uint new_value = value ? 1u : 0u;
            if (_tourplanner_startingpoint.tourplanner_startingpoint_is_locked != new_value)
            {
                _tourplanner_startingpoint.tourplanner_startingpoint_is_locked = new_value;
                return true;
            }
            return false;
        }




        //-----------------------------------------------------------------
        // ZIP[AS]
        //

        public static string GetZip(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            return _tourplanner_startingpoint.tourplanner_startingpoint_zip ?? "";
        }



        public static bool SetZipFromUserInterface(this TourplannerStartingpointModel _tourplanner_startingpoint,
            string value,
            PreloadData global_data)
        {
            // Keeps only digit characters, so "D-123 45" becomes "12345"; null becomes an empty
            // string and so takes the clearing branch below.
            value = new string(((value ?? "")).Where(c => char.IsDigit(c)).ToArray());

            // The digits-only input is compared with the stored zip, so re-entering the stored zip
            // returns false without any lookup.
            if (_tourplanner_startingpoint.tourplanner_startingpoint_zip != value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var value_as_int = value.ToInteger(0);
                    // Snaps to the zip whose numeric value is nearest rather than requiring an
                    // exact match: with only 12345 and 12350 in the table, input 12347 gives
                    // differences 2 and 3 and picks 12345.
                    var closest_zip = global_data.Zips.MinBy(z => Math.Abs(z.ZipAsInteger - value_as_int));
                    if (closest_zip != null)
                    {
                        // City and coordinates come from the same zip entry and overwrite any city
                        // or location set earlier.
                        _tourplanner_startingpoint.tourplanner_startingpoint_zip = closest_zip.ZipAsString;
                        _tourplanner_startingpoint.tourplanner_startingpoint_city = closest_zip.CityName;
                        _tourplanner_startingpoint.tourplanner_startingpoint_home_location = closest_zip.Coordinates;
                    }
                }
                else
                {
                    // Empty input clears zip and city to null and resets the location, so
                    // GetItemName then falls back to the unknown label.
                    _tourplanner_startingpoint.tourplanner_startingpoint_zip = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_city = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_home_location = new GeographicCoordinates(0);
                }
                return true;
            }

            return false;
        }






        //-----------------------------------------------------------------
        // CITY / NAME
        //

        public static string GetCity(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            // Only the text before the first '/', '(' or ',' is returned, so "Halle/Saale" reads
            // as "Halle"; a null city yields an empty string.
            return (_tourplanner_startingpoint.tourplanner_startingpoint_city ?? "")
                .Split('/', '(', ',')[0];
        }



        public static bool SetCityFromUserInterface(this TourplannerStartingpointModel _tourplanner_startingpoint,
            string value,
            PreloadData global_data)
        {
            value = value ?? "";

            // The raw input is compared here, while a successful lookup stores the table's city
            // name, which may differ from what was typed.
            if (_tourplanner_startingpoint.tourplanner_startingpoint_city != value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Matching is an exact comparison of the cleaned input with each zip's
                    // CityNameClean. The first zip in table order with that city wins, so a city
                    // with several zips gets whichever comes first.
                    var value_clean = value.GetCleanUserName() ?? "";
                    var closest_zip = global_data.Zips.FirstOrDefault(z => z.CityNameClean == value_clean);
                    if (closest_zip != null)
                    {
                        _tourplanner_startingpoint.tourplanner_startingpoint_zip = closest_zip.ZipAsString;
                        _tourplanner_startingpoint.tourplanner_startingpoint_city = closest_zip.CityName;
                        _tourplanner_startingpoint.tourplanner_startingpoint_home_location = closest_zip.Coordinates;
                    }
                }
                else
                {
                    _tourplanner_startingpoint.tourplanner_startingpoint_zip = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_city = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_home_location = new GeographicCoordinates(0);
                }
                return true;
            }

            return false;
        }






        //-----------------------------------------------------------------
        // HOME LOCATION
        //

        public static GeographicCoordinates GetHomeLocation(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            return _tourplanner_startingpoint.tourplanner_startingpoint_home_location;
        }



        public static bool SetHomeLocationFromUserInterface(this TourplannerStartingpointModel _tourplanner_startingpoint,
            GeographicCoordinates value,
            bool verbose,
            PreloadData global_data)
        {
            if (_tourplanner_startingpoint.tourplanner_startingpoint_home_location != value)
            {
                // A default coordinate value counts as no location and also clears zip and city.
                if (value != default(GeographicCoordinates))
                {
                    var src_lat = value.Lat;
                    var src_lng = value.Lng;
                    // Finds the nearest zip by squared north-south plus east-west distance in
                    // metres; the square root is left out because it does not change which zip is
                    // smallest.
                    var closest_zip = global_data.Zips.MinBy(z => (
                        (src_lat - z.Coordinates.Lat).Meters * (src_lat - z.Coordinates.Lat).Meters
                        + (src_lng - z.Coordinates.Lng).Meters * (src_lng - z.Coordinates.Lng).Meters
                    ));
                    if (closest_zip != null)
                    {
                        // Keeps the point's offset from the zip's coordinates but shrinks both
                        // axes by 5% per pass until each is within 2000 m. The stored point thus
                        // stays near its zip and keeps its direction. Example: an offset of 3000 m
                        // north and 0 east needs eight passes (3000 × 0.95^8 ≈ 1990 m).
                        var diff = value - closest_zip.Coordinates;
                        while (Math.Abs(diff.Lat.Meters) > 2000 || Math.Abs(diff.Lng.Meters) > 2000)
                        {
                            diff = new GeographicCoordinates(
                                diff.Lat * 0.95,
                                diff.Lng * 0.95);
                        }

                        _tourplanner_startingpoint.tourplanner_startingpoint_zip = closest_zip.ZipAsString;
                        _tourplanner_startingpoint.tourplanner_startingpoint_city = closest_zip.CityName;
                        // The stored location is the zip's coordinates plus the shortened offset,
                        // not the input value, so reading it back can differ from what was set.
                        _tourplanner_startingpoint.tourplanner_startingpoint_home_location = closest_zip.Coordinates + diff;
                    }
                }
                else
                {
                    _tourplanner_startingpoint.tourplanner_startingpoint_zip = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_city = null;
                    _tourplanner_startingpoint.tourplanner_startingpoint_home_location = default(GeographicCoordinates);
                }
                return true;
            }

            return false;
        }







        //-----------------------------------------------------------------
        // HOME RADIUS
        //

        public static Distance GetHomeRadius(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            // The radius is stored as whole metres.
            return Distance.FromMeters(_tourplanner_startingpoint.tourplanner_startingpoint_radius);
        }



        public static bool SetHomeRadius(this TourplannerStartingpointModel _tourplanner_startingpoint, Distance value)
        {
            // The cast drops the fractional part, so 1500.7 m is stored as 1500. The change check
            // uses the truncated value, so sub-metre changes return false.
            var new_value = (int)value.Meters;

            if (_tourplanner_startingpoint.tourplanner_startingpoint_radius != new_value)
            {
                _tourplanner_startingpoint.tourplanner_startingpoint_radius = new_value;
                return true;
            }

            return false;
        }






        //-----------------------------------------------------------------
        // ITEM NAME
        //
        public static string GetItemName(this TourplannerStartingpointModel _tourplanner_startingpoint)
        {
            var zip = _tourplanner_startingpoint.GetZip();
            var city = _tourplanner_startingpoint.GetCity();

            // A city without a zip also gets the unknown label, because only the zip decides
            // between the named forms.
            if (!string.IsNullOrEmpty(zip) && !string.IsNullOrEmpty(city))
            {
                return $"Startpunkt {zip} {city}";
            }
            else if (!string.IsNullOrEmpty(zip))
            {
                return $"Startpunkt {zip}";
            }
            else
            {
                return $"Startpunkt (unbekannt)";
            }
        }
    }



    /// <summary>
    /// Holds no members of its own; all service behaviour for the starting point model comes from
    /// AbstractService.
    /// </summary>
    public sealed class TourplannerStartingpointService : AbstractService<TourplannerStartingpointModel>
    {
        //-----------------------------------------------------------------
        // CREATE
        //

        public TourplannerStartingpointService()
        {
        }
    }
}
