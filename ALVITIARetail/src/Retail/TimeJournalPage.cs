/*
 * Builds a read-only journal of the current user's time entries from roughly the last nine days,
 * oldest first, with a date header row wherever the day changes. Record and break entries are
 * expanded into virtual start/stop markers, while other entry types become a single row, except
 * vehicle, shop and mileage entries, which are left out. Where a break marker falls at exactly the
 * same time as a record start or stop, the record marker is dropped. All rows are then sorted by
 * timestamp before the headers are inserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("time-appuser")]
    public class TimeJournalPage : ListPage
    {
        #region methods

        public TimeJournalPage(IWindowContext window_context) : base(window_context, "#journal", null) { }

        #endregion methods

        #region overrides

        /// <summary>
        /// The journal is view-only, so no button is offered for creating entries.
        /// </summary>
        protected override bool _shouldShowButtonNew() { return false; }

        protected override Boolean _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            return base._viewValue(item, out page_type, out page_func);
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            // Cutoff is nine days before today's timestamp; the query below compares both start
            // and stop against it.
            var since = Date.Today.UnixTimestamp - TimeSpan.FromDays(9);
            var user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;

            // Matches either end after the cutoff, so entries that started before but ended inside
            // the window still appear. At most 100 rows are fetched, the most recent by start time.
            var time_records = this.Wrapper.Get<TimeRecordService>().GetBy(query => query.Where(tr => tr.user_guid == user_guid).Where(tr => tr.time_record_time_start > since || tr.time_record_time_stop > since).OrderByDescending(tr => tr.time_record_time_start).Take(100));
            var alle_eintraege = new List<Tuple<UnixTimestamp, Item>>();
            var virtual_time_records = new List<TimeVirtualRecord>();
            foreach (var time_record in time_records)
            {
                // Record and break entries can yield several virtual markers each, which is why
                // AddRange is used.
                if (time_record.time_record_type.IsAny(TimeRecordType.RECORD.ToString(), TimeRecordType.BREAK.ToString()))
                {
                    virtual_time_records.AddRange(TimeVirtualRecord.FromTimeRecord(time_record));
                }
                else if (time_record.time_record_type.IsNone(TimeRecordType.VEHICLE.ToString(), TimeRecordType.SHOP.ToString(), TimeRecordType.MILEAGE.ToString()))
                {
                    var item = new TableItem<TimeRecordModel>(time_record);
                    alle_eintraege.Add(Tuple.Create<UnixTimestamp, Item>(time_record.time_record_time_start, item));
                }
            }

            // ToArray takes a snapshot, because the list is modified inside the loop.
            foreach (var time_record in virtual_time_records.Where(tr => tr.time_virtual_record_type.IsAny(TimeVirtualRecordType.BREAK_START, TimeVirtualRecordType.BREAK_STOP)).ToArray())
            {
                // Recomputed for each break marker so that removals made for earlier break markers
                // are reflected.
                var start_stop = virtual_time_records.Where(tr => tr.time_virtual_record_type.IsAny(TimeVirtualRecordType.RECORD_START, TimeVirtualRecordType.RECORD_STOP)).ToArray();
                for (var i = 0; i < start_stop.Length; i++)
                {
                    var time_record2 = start_stop[i];
                    // Example: a record stopping at 12:00 and a break starting at 12:00 leave only
                    // the break start in the list.
                    if (time_record.time_virtual_record_time == time_record2.time_virtual_record_time)
                    {
                        virtual_time_records.RemoveAll(tr => tr.unique_id == time_record2.unique_id);
                    }
                }
            }

            foreach (var time_record in virtual_time_records)
            {
                // Markers without a time are skipped, since they could not be placed in the sorted
                // list.
                if (time_record.time_virtual_record_time.IsNotNull())
                {
                    var item = new NonTableItem<TimeVirtualRecord>(time_record);
                    alle_eintraege.Add(Tuple.Create<UnixTimestamp, Item>(time_record.time_virtual_record_time, item));
                }
            }

            //sortieren, aber dabei datums-zeilen einfügen
            var result = new List<Item>();
            // Starting from Date.Default means the first entry normally gets a header.
            var date = Date.Default;
            // Ascending order shows the oldest entry first, even though the query took the 100
            // newest.
            foreach (var tuple in alle_eintraege.OrderBy(tuple => tuple.Item1))
            {
                var new_date = tuple.Item1.Date;
                if (date != new_date)
                {
                    result.Add(new HeaderItem<string>(new_date.FormatLocal()));
                    date = new_date;
                }
                result.Add(tuple.Item2);
            }
            return result;
        }

        /// <summary>
        /// The list is built in full on each update, with no search filter.
        /// </summary>
        protected override bool _isSearchEnabled => false;

        #endregion overrides
    }
}
