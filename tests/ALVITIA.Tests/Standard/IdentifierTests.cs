using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public class IdentifierTests
    {
        [Fact]
        public void IdentifiersConvertFromTheNumbersCallersCastWith()
        {
            // NewModelExpression reads a server number as a byte; models compare ids with 0.
            Assert.Equal(ServerIdentifier.Primary, (ServerIdentifier)(byte)1);
            Assert.Equal(99u, (uint)ServerIdentifier.Server99);
            Assert.Null(((RowIdentifier)0L).NullIfZero());
            Assert.Equal((RowIdentifier)42L, ((RowIdentifier)42L).NullIfZero());
        }

        [Fact]
        public void PropertyNameHashOfANameIsTheModelsConstant()
        {
            // FmsSurveyActionModel addresses shop_id as (PropertyNameHash)(-4296231602623516905L).
            Assert.Equal(unchecked((PropertyNameHash)(-4296231602623516905L)), PropertyNameHashes.Of("shop_id"));
            Assert.Equal(PropertyNameHash.shop_id, PropertyNameHashes.Of("shop_id"));
        }
    }
}
