using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// A form field's cache key (FormDataCacheKey.Build): the parts the field switches off keep
    /// their empty slot, the switched-on issue and shop parts come from the form entity, and the
    /// payload follows at the end.
    /// </summary>
    public class FormDataCacheKeyTests
    {
        [Fact]
        public void DisabledPartsKeepTheirSlotsAndThePayloadFollows()
        {
            var wrapper = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(wrapper);
            var field = new TicketFieldModel(TableInstance.Create(wrapper, ServerIdentifier.Primary))
            {
                ticket_field_name = "price",
                ticket_field_cachekey_include_field = 1,
                ticket_field_cachekey_include_lifecycleevent = 1,
            };
            Assert.Equal("price-----load-7", FormDataCacheKey.Build(field, null, null, "load", "7"));

            var issue = new TicketIssueModel(TableInstance.Create(wrapper, ServerIdentifier.Primary))
            {
                id = (RowIdentifier)12L,
                ticket_issue_shop_id = (RowIdentifier)34L,
            };
            field.ticket_field_cachekey_include_issue = 1;
            field.ticket_field_cachekey_include_shop = 1;
            Assert.Equal("price--12-34--load", FormDataCacheKey.Build(field, null, issue, "load"));
        }
    }
}
