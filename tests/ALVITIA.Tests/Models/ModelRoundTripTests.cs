using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.SQLite;
using ALVITIA.SQLite.Generic;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Models
{
    /// <summary>
    /// The rows the jobs edit, saved into a database made from the retail module's own table
    /// registration and read back: timestamps, identifiers and the server enum keep their values.
    /// </summary>
    [Collection("DatabaseTests")]
    public class ModelRoundTripTests
    {
        private static readonly UnixTimestamp _time = UnixTimestamp.FromUnixTimeSeconds(1700000000);
        internal static readonly RowIdentifier _shop_id = (RowIdentifier)4711L;

        internal static T RoundTrip<T>(System.Func<ModelParameters, T> create, System.Action<T> fill)
            where T : Model
        {
            // An edition gives the rows their server (ShopModel.Load reads its project name).
            global::BuildConfig.DetermineInstance("garnobex");
            global::Platform.SetApplication(global::BuildConfig.Instance);
            var wrapper = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(wrapper);
            var path = Path.Combine(Path.GetTempPath(), $"alvitia-models-{System.Guid.NewGuid():N}.db");
            var service = new SQLiteService_Generic();
            try
            {
                using (var connection = service.Connect(wrapper, path))
                {
                    SchemaUpdater.UpdateTables(connection);
                    var row = create(TableInstance.Create(wrapper, ServerIdentifier.Primary));
                    fill(row);
                    connection.InsertOrReplace(row, typeof(T));

                    var read = new DatabaseQuery<T>(wrapper, connection).ExecuteQuery().Single(r => r.guid == row.guid);
                    Assert.Equal(row.id, read.id);
                    Assert.Equal(ServerIdentifier.Primary, read.server_id);
                    return read;
                }
            }
            finally
            {
                Assert.True(service.DeleteDatabase(path));
            }
        }

        [Fact]
        public void Visit()
        {
            var read = RoundTrip(p => new VisitModel(p), v => { v.visit_shop_id = _shop_id; v.visit_time_start = _time; });
            Assert.Equal(_shop_id, read.visit_shop_id);
            Assert.Equal(_time, read.visit_time_start);
        }

        [Fact]
        public void Ticket()
        {
            var read = RoundTrip(p => new TicketIssueModel(p), t => { t.ticket_issue_title = "Broken display"; t.ticket_issue_check_date = _time; });
            Assert.Equal("Broken display", read.ticket_issue_title);
            Assert.Equal(_time, read.ticket_issue_check_date);
        }

        [Fact]
        public void Request()
        {
            var read = RoundTrip(p => new RequestIssueModel(p), r => { r.request_issue_shop_id = _shop_id; r.request_issue_check_date = _time; });
            Assert.Equal(_shop_id, read.request_issue_shop_id);
            Assert.Equal(_time, read.request_issue_check_date);
        }

        [Fact]
        public void ColumnLeftUnsetIsStoredAsItsTypesDefault()
        {
            // The request list asks the database for row._is_not_yet_explicitly_saved == 0 (a uint column).
            Assembly_Module_Retail.LoadAssemblies(new Wrapper());
            var path = Path.Combine(Path.GetTempPath(), $"alvitia-models-{System.Guid.NewGuid():N}.db");
            var service = new SQLiteService_Generic();
            using (var connection = service.Connect(null, path))
            {
                SchemaUpdater.UpdateTables(connection);
                var row = connection.CreateModel(typeof(RequestIssueModel));
                connection.Insert(row, typeof(RequestIssueModel));
                // A row as the server's download stream inserts it: only the columns it knows.
                connection.Execute("INSERT INTO request_issue (guid) VALUES (?)", "from-server");

                Assert.Equal(2, new DatabaseQuery<RequestIssueModel>(null, connection).Where(r => r._is_not_yet_explicitly_saved == 0).ExecuteQuery().Length);
            }
            Assert.True(service.DeleteDatabase(path));
        }

        [Fact]
        public void Survey()
        {
            var read = RoundTrip(p => new FmsSurveyActionModel(p), a => { a.fms_survey_id = (RowIdentifier)12L; a.fms_survey_action_check_datetime = _time; a.fms_survey_action_data = "{\"q1\":\"yes\"}"; });
            Assert.Equal((RowIdentifier)12L, read.fms_survey_id);
            Assert.Equal(_time, read.fms_survey_action_check_datetime);
            Assert.Equal("{\"q1\":\"yes\"}", read.fms_survey_action_data);
        }

        [Fact]
        public void TimeRecord()
        {
            var read = RoundTrip(p => new TimeRecordModel(p), t => { t.time_record_param_id_1 = 4711L; t.time_record_time_start = _time; t.time_record_type = "WORK"; });
            Assert.Equal(4711L, read.time_record_param_id_1);
            Assert.Equal(_time, read.time_record_time_start);
            Assert.Equal("WORK", read.time_record_type);
        }
    

        private static async Task<(Wrapper wrapper, System.Func<System.Func<ModelParameters, Model>, Model> row)> _retailAsync()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            return (wrapper, create => create(TableInstance.Create(wrapper, (ServerIdentifier)1)));
        }

        [Fact]
        public async Task InquiryKeepsTheTimeItWasFinishedOnLaterSaves()
        {
            var (_, row) = await _retailAsync();
            var inquiry = (InquiryModel)row(p => new InquiryModel(p) { inquiry_status = "DONE" });
            await inquiry.SaveAsync();
            Assert.Equal(1u, inquiry.inquiry_is_finished);
            inquiry.inquiry_date_finished = _time;

            inquiry.inquiry_delivery_addr_city = "Berlin";
            await inquiry.SaveAsync();

            Assert.Equal(_time, inquiry.inquiry_date_finished);
        }

        [Fact]
        public async Task ActionSavedWithItsStatusStampsTheColumnsOfItsTypeOnTheTicketAndTheRequest()
        {
            var (wrapper, row) = await _retailAsync();
            var ticket = (TicketIssueModel)row(p => new TicketIssueModel(p));
            await ticket.SaveAsync();
            var ticket_action = (TicketActionModel)row(p => new TicketActionModel(p) { ticket_action_ticket_issue_id = ticket.id, ticket_action_type = "DONE", ticket_action_status = "NOT OK" });
            ticket_action.SetTicket(ticket);
            await ticket_action.SaveAsync();
            var request = (RequestIssueModel)row(p => new RequestIssueModel(p));
            await request.SaveAsync();
            var request_action = (RequestActionModel)row(p => new RequestActionModel(p) { request_action_request_issue_id = request.id, request_action_type = "DRIVE", request_action_status = "OK" });
            request_action.SetRequest(request);
            await request_action.SaveAsync();

            var ticket_read = wrapper.Get<TicketIssueService>().GetBy(r => r.guid == ticket.guid).Single();
            Assert.Equal("NOT OK", ticket_read.ticket_issue_action_status_done);
            Assert.NotEqual(default, ticket_read.ticket_issue_action_time_done);
            var request_read = wrapper.Get<RequestIssueService>().GetBy(r => r.guid == request.guid).Single();
            Assert.Equal("OK", request_read.request_issue_action_status_drive);
            Assert.NotEqual(default, request_read.request_issue_action_time_drive);
        }

        [Fact]
        public async Task PostoolOfATicketOrRequestActionIsFoundByThatAction()
        {
            var (wrapper, row) = await _retailAsync();
            var ticket_action = (TicketActionModel)row(p => new TicketActionModel(p));
            var request_action = (RequestActionModel)row(p => new RequestActionModel(p));
            var ticket_postool = (PostoolModel)row(p => new PostoolModel(p));
            var request_postool = (PostoolModel)row(p => new PostoolModel(p));
            ((IRolloutActionViewModel)new TicketActionFormViewModel(ticket_action)).WriteToPostool(ticket_postool);
            ((IRolloutActionViewModel)new RequestActionFormViewModel(request_action)).WriteToPostool(request_postool);
            await ticket_postool.SaveAsync();
            await request_postool.SaveAsync();

            Assert.Equal(ticket_postool.guid, wrapper.Get<PostoolService>().GetByTicketAction(ticket_action).Single().guid);
            Assert.Equal(request_postool.guid, wrapper.Get<PostoolService>().GetByRequestAction(request_action).Single().guid);
        }
    }
}
