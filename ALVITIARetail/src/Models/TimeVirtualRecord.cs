/*
 * Expands a stored time record into start and stop entries, each stamped with a process-wide
 * increasing id. FromTimeRecord parses the record's type string. A work record yields RECORD_START
 * and RECORD_STOP entries and a break yields BREAK_START and BREAK_STOP, while any other or
 * unparseable type yields an empty array.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ALVITIA.Models;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    public class TimeVirtualRecord
    {

        /// <summary>
        /// Shared by every instance and subclass. Each constructor call takes the current value and
        /// then increments it, so the first record gets 1 and ids rise in creation order.
        /// </summary>
        protected static long previous_unique_id = 1;

        public long unique_id { get; }

        public UnixTimestamp time_virtual_record_time { get; set; }
        public TimeVirtualRecordType time_virtual_record_type { get; set; }
        public string time_virtual_record_comment { get; set; }


        /// <summary>
        /// Newtonsoft.Json skips this field, so the click handler is never serialized.
        /// </summary>
        [JsonIgnore] public Action _OnClick;

        public TimeVirtualRecord()
        {
            unique_id = previous_unique_id++;
        }

        public static TimeVirtualRecord[] FromTimeRecord(TimeRecordModel time_record)
        {
            Wrapper wrapper = time_record.Wrapper;
            TimeVirtualRecord[] time_virtual_records = new TimeVirtualRecord[] { };

            TimeRecordType time_record_type;

            // TryParse is case-sensitive here and also accepts numeric strings. A value matching
            // neither case falls through the switch, and the empty array is returned.
            if (Enum.TryParse<TimeRecordType>(time_record.time_record_type, out time_record_type)) {

                switch (time_record_type) {
                    case TimeRecordType.RECORD:
                        string _record = TimeRecordType.RECORD.ToString();

                        string user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid;

                        wrapper.Get<ALVITIA.Retail.TimeRecordService>().GetBy<TimeRecordModel>(
                            query => query.Where(
                                tr => tr.user_guid == user_guid &&
                                tr.time_record_type == _record &&
                                 tr.time_record_time_start > Date.Today.UnixTimestamp
                            ).OrderBy(tr => tr.time_record_time_start)
                        );

                        // The start entry takes time_record_time_start and the stop entry takes
                        // time_record_time_stop.
                        time_virtual_records = new TimeVirtualRecord[] {
                        new TimeVirtualRecord() { time_virtual_record_time = time_record.time_record_time_start, time_virtual_record_type = TimeVirtualRecordType.RECORD_START },
                            new TimeVirtualRecord() { time_virtual_record_time = time_record.time_record_time_stop, time_virtual_record_type = TimeVirtualRecordType.RECORD_STOP } };

                        break;
                    case TimeRecordType.BREAK:
                        time_virtual_records = new TimeVirtualRecord[] {
                        new TimeVirtualRecord() { time_virtual_record_time = time_record.time_record_time_start, time_virtual_record_type = TimeVirtualRecordType.BREAK_START },
                            new TimeVirtualRecord() { time_virtual_record_time = time_record.time_record_time_stop, time_virtual_record_type = TimeVirtualRecordType.BREAK_STOP } };

                        break;
                }
            }

            return time_virtual_records;
        }
    }
}
