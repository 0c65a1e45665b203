/*
 * Builds a table for one vehicle that lists its mileage records and offers a form to add a new
 * one. SetVehicleAsync stores the vehicle and calls UpdateAsync. UpdateAsync clears every cell and
 * rebuilds three parts: a summary line, one two-cell row per record, and the entry form. Each
 * rebuild creates a new time picker and a new kilometre field, carrying over the previous values.
 * Every edit in either field re-runs validation, which marks the fields valid or invalid in
 * ValidationScope. TriggerSaveAsync checks the form again, clears the fields, saves a MILEAGE
 * record on a background task and then rebuilds the table so the new record appears.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.AppFramework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.MoreLinq;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class TimeMileageListControl : ResponsiveTable
    {
        private TimeVehicleModel _vehicle;
        private DateTimeControl _entry_time;
        private TextEditControl _entry_mileage;
        /// <summary>
        /// Matches each run of non-digit characters; replacing the runs with nothing keeps only
        /// 0-9, so "12.345 km" becomes "12345".
        /// </summary>
        private const string pattern_remove_forbidden_characters = "([^0-9]+)";

        //--------

        public TimeMileageListControl(IWindowContext window_context) : base(window_context)
        {
        }

        //--------

        internal async Task SetVehicleAsync(TimeVehicleModel vehicle)
        {
            // The vehicle must be stored before the rebuild, because UpdateAsync reads _vehicle
            // and shows nothing but clears the fields when it is null.
            _vehicle = vehicle;
            await UpdateAsync();
        }

        internal async Task UpdateAsync()
        {
            // clear all existing items
            Children.Clear();

            // init
            int cell_counter = 0;
            var vehicle = _vehicle;
            if (vehicle != null)
            {
                var time_record_service = Wrapper.Get<TimeRecordService>();
                var time_vehicle_service = Wrapper.Get<TimeVehicleService>();
                var user_service = Wrapper.Get<StandardUserService>();

                // list days ago
                {
                    // Asks for records from today with spans of 180 and 30 days, including those
                    // entered by other users; the summary and the rows below all come from this
                    // one list.
                    var records = time_vehicle_service.GetMileageRecords(vehicle, Date.Today, TimeSpan.FromDays(180), TimeSpan.FromDays(30), other_users_too: true);
                    if (records.Count == 0)
                    {
                        Add(new ResponsiveCell(_window_context)
                        {
                            Always = 100,
                            IsMeasureContentAllowed = true,
                            Content = new TextControl(_window_context) { Text = "#no mileage records found for {0} vehicle".Translate().Replace("{0}", vehicle.time_vehicle_license_plate), LineBreakMode = LineBreakMode.WordWrap },
                        });
                    }
                    else
                    {
                        // Rounds up the age in days of the earliest record start, so a record from
                        // 2.3 days ago gives 3.
                        var days_ago = (int)Math.Ceiling((UnixTimestamp.Now - records.Select(d => d.time_record_time_start).MinBy(d => d)).TotalDays);
                        // Compares with the start of today, so these two counts split the list and
                        // together equal records.Count.
                        var num_today = records.Count(r => r.time_record_time_start >= Date.Today.UnixTimestamp);
                        var num_ago = records.Count(r => r.time_record_time_start < Date.Today.UnixTimestamp);
                        // When every record is from today, the shorter message without the day
                        // span is shown.
                        if (num_ago != 0)
                        {
                            Add(new ResponsiveCell(_window_context)
                            {
                                Always = 100,
                                IsMeasureContentAllowed = true,
                                Content = new TextControl(_window_context) { Text = "#there are {0} mileage records found for vehicle {1} in the last {2} days and {3} for today".Translate().Replace("{0}", num_ago.ToString()).Replace("{1}", vehicle.time_vehicle_license_plate).Replace("{2}", days_ago.ToString()).Replace("{3}", num_today.ToString()), LineBreakMode = LineBreakMode.WordWrap },
                            });
                        }
                        else
                        {
                            Add(new ResponsiveCell(_window_context)
                            {
                                Always = 100,
                                IsMeasureContentAllowed = true,
                                Content = new TextControl(_window_context) { Text = "#there are {0} mileage records found for vehicle {1} for today".Translate().Replace("{0}", num_today.ToString()).Replace("{1}", vehicle.time_vehicle_license_plate), LineBreakMode = LineBreakMode.WordWrap },
                            });
                        }
                        // Records made by the current user get no creator line; any other record
                        // gets a new line naming its creator.
                        var my_user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
                        foreach (var record in records)
                        {
                            var created_by = "";
                            if (my_user_guid != record.user_guid)
                            {
                                var created_by_user = user_service.GetUserByGuid(record.user_guid);
                                // Looks up the record's user by guid and formats it in long form,
                                // passing "#unknown" as the alternative text.
                                created_by = "\n" + "#created by {0} user".Translate().Replace("{0}", created_by_user.Format(_wrapper, "#unknown", UserFormatType.LONG));
                            }

                            // Each record fills a row: 70 percent holds the local start time, a
                            // today marker when it falls on today, and the creator line; 30
                            // percent holds the kilometre value.
                            Add(new ResponsiveCell(_window_context)
                            {
                                Always = 70,
                                Content = new TextControl(_window_context)
                                {
                                    Text = record.time_record_time_start.FormatLocal() + (record.time_record_time_start.Date == Date.Today ? " (" + "#today".Translate() + ")" : "") + created_by,
                                    LineBreakMode = LineBreakMode.WordWrap,
                                }
                            });
                            // The kilometre value shown is time_record_param_id_1, the field
                            // TriggerSaveAsync writes the mileage into.
                            Add(new ResponsiveCell(_window_context)
                            {
                                Always = 30,
                                Content = new TextControl(_window_context) { Text = $"{record.time_record_param_id_1} km", LineBreakMode = LineBreakMode.WordWrap },
                            });
                            cell_counter++;
                        }
                    }
                }

                // add new mileage
                {
                    Add(new ResponsiveCell(_window_context)
                    {
                        Always = 100,
                        IsMeasureContentAllowed = true,
                        Content = new TextControl(_window_context) { Text = "#fill in these fields to create new mileage record for {0} vehicle".Translate().Replace("{0}", vehicle.time_vehicle_license_plate), LineBreakMode = LineBreakMode.WordWrap },
                    });
                    // The time picker is rebuilt on every update but keeps the timestamp of the
                    // previous picker, so a rebuild does not lose a chosen time; on the first
                    // build it starts at now.
                    _entry_time = new DateTimeControl(_window_context)
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        UnixTimestamp = _entry_time?.UnixTimestamp ?? UnixTimestamp.Now,
                    };
                    // Choosing a time re-validates at once, so the invalid marker follows the
                    // current value.
                    _entry_time.UnixTimestampSelectedCommand = new Command<UnixTimestampChangedEventArgs>(e => _validate());
                    // The kilometre text is carried over the same way, starting empty the first
                    // time.
                    _entry_mileage = new TextEditControl(_window_context)
                    {
                        Keyboard = Keyboard.Numeric,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Text = _entry_mileage?.Text ?? string.Empty,
                    };
                    _entry_mileage.TextChangedCommand = new Command<TextChangedEventArgs>(e => _validate());
                    Add(new ResponsiveCell(_window_context)
                    {
                        Always = 30,
                        Content = new TextControl(_window_context) { Text = "#new mileage timestamp: ".Translate(), LineBreakMode = LineBreakMode.WordWrap },
                    });
                    Add(new ResponsiveCell(_window_context)
                    {
                        Always = 70,
                        Content = _entry_time,
                    });
                    cell_counter++;
                    Add(new ResponsiveCell(_window_context)
                    {
                        Always = 30,
                        Content = new TextControl(_window_context) { Text = "#new mileage kilometers: ".Translate(), LineBreakMode = LineBreakMode.WordWrap },
                    });
                    Add(new ResponsiveCell(_window_context)
                    {
                        Always = 70,
                        Content = _entry_mileage,
                    });
                    cell_counter++;
                }
            }
            else
            {
                // With no vehicle both fields become null, so validation sees no entry and
                // TriggerSaveAsync does nothing.
                _entry_time = null;
                _entry_mileage = null;
            }

            // update
            _validate();
        }

        /// <summary>
        /// An empty form counts as valid and gets no markers; as soon as kilometres are typed, the
        /// full check runs and sets the markers on both fields.
        /// </summary>
        private bool _validate()
        {
            return !_hasAnythingInEntry() || _hasValidDataInEntry(out _, out _);
        }

        private bool _hasAnythingInEntry()
        {
            // Uses IsNullOrEmpty, so whitespace alone counts as input; the full check then rejects
            // it because it uses IsNullOrWhiteSpace.
            return _entry_time != null && _entry_mileage != null && !string.IsNullOrEmpty(_entry_mileage.Text);
        }

        private bool _hasValidDataInEntry(out int out_mileage, out UnixTimestamp out_timestamp)
        {
            // retrieve time entry
            if (_entry_time != null && _entry_mileage != null)
            {
                // validate mileage
                var mileage = _entry_mileage.Text;
                // A mileage needs an enabled field, a vehicle and text that is not blank.
                var is_valid_mileage = _entry_mileage.IsEnabled && _vehicle != null && !string.IsNullOrWhiteSpace(mileage);
                if (is_valid_mileage)
                {
                    // check characters first
                    var cleaned_text = Regex.Replace(mileage, pattern_remove_forbidden_characters, string.Empty);
                    if (cleaned_text != mileage)
                    {
                        // Writes the digits-only text back into the field, so the user sees the
                        // value that will be saved.
                        _entry_mileage.Text = mileage = cleaned_text;
                    }

                    // check other stuff
                    var mileage_number = mileage.ToInteger(0);
                    // Accepts 1 to 1,999,999 inclusive; "0" and "2000000" both fail.
                    is_valid_mileage = is_valid_mileage && mileage_number > 0 && mileage_number < 2000000;
                    out_mileage = mileage_number;
                }
                ValidationScope.IsValid[_entry_mileage] = is_valid_mileage;

                // validate time
                var unix_timestamp = _entry_time.UnixTimestamp;
                // Accepts times from 60 days before now up to 3 hours after now; a time 61 days
                // back or 4 hours ahead fails.
                var is_valid_timestamp = _entry_time.IsEnabled && unix_timestamp >= (UnixTimestamp.Now - TimeSpan.FromDays(60)) && unix_timestamp <= (UnixTimestamp.Now + TimeSpan.FromHours(3));
                ValidationScope.IsValid[_entry_time] = is_valid_timestamp;

                // out params
                out_mileage = mileage.ToInteger(0);
                out_timestamp = unix_timestamp;

                // result
                return is_valid_mileage && is_valid_timestamp;
            }
            else
            {
                // Without both controls there is nothing to check, so the result is false with
                // zero and default outputs.
                out_mileage = 0;
                out_timestamp = default(UnixTimestamp);
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless the form holds input and that input passes the full check; the check
        /// runs again here so values are read fresh.
        /// </summary>
        internal async Task TriggerSaveAsync()
        {
            // get content and verify
            if (_hasAnythingInEntry() && _hasValidDataInEntry(out var out_mileage, out var out_timestamp))
            {
                try
                {
                    // reset data to allow entering new values
                    {
                        // Resets the fields before saving, since the values are already in the out
                        // variables; the rebuild afterwards then carries over the empty text and
                        // the current time.
                        if (_entry_time != null && _entry_mileage != null)
                        {
                            _entry_mileage.Text = "";
                            _entry_time.UnixTimestamp = UnixTimestamp.Now;
                        }
                    }

                    // now it is time to save it
                    await Task.Run(() =>
                    {
                        // create time model
                        var time_record = TimeRecordModel.Create(Wrapper, TimeRecordType.MILEAGE, ServerIdentifier.None);
                        // The mileage goes into time_record_param_id_1, and start and stop get the
                        // same timestamp, so the record marks a single moment.
                        time_record.time_record_param_id_1 = out_mileage;
                        time_record.SetVehicle(_vehicle);
                        time_record.time_record_time_start = out_timestamp;
                        time_record.time_record_time_stop = out_timestamp;
                        // Creating and saving run inside Task.Run, off the calling thread; the
                        // rebuild waits for the save to finish.
                        time_record.Save();
                    });

                    // update whole layout again
                    await UpdateAsync();
                }
                catch (Exception e)
                {
                    // A failure in the save or the rebuild is logged and shown in a message box;
                    // the fields stay cleared.
                    Log.Error(e);
                    Dialogs.OpenMessageBox(null, e);
                }
            }
        }
    }
}
