using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The layout rule of a POS tool port: a product whose type is one the layout expects at the
    /// port resolves that expectation; what is left over is listed unresolved.
    /// </summary>
    public class PostoolLayoutPortTests
    {
        private static ProductModel _product(Wrapper wrapper, long type_product_id)
        {
            return new ProductModel(TableInstance.Create(wrapper, ServerIdentifier.Primary)) { type_product_id = (RowIdentifier)type_product_id };
        }

        private static PostoolLayoutPortTypeProductAlternatives _expect(Wrapper wrapper, bool is_multiple, params long[] type_product_ids)
        {
            return new PostoolLayoutPortTypeProductAlternatives(wrapper, null, type_product_ids.Select(id => (RowIdentifier)id), false, is_multiple);
        }

        [Fact]
        public void ProductOfAnExpectedTypeResolvesThePortAndTheRestIsUnresolved()
        {
            var wrapper = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(wrapper);
            var tablet = _product(wrapper, 5);
            var phone = _product(wrapper, 9);
            var expected = _expect(wrapper, false, 4, 5);

            new PostoolLayoutPortService().DiffProducts(ImmutableArray.Create(tablet, phone), ImmutableArray.Create(expected), out var resolved, out var unresolved);

            Assert.Equal(new[] { (expected, tablet) }, resolved.ToArray());
            Assert.Equal(new[] { ((PostoolLayoutPortTypeProductAlternatives)null, phone) }, unresolved.ToArray());
        }

        [Fact]
        public void MultipleExpectationTakesEveryProductOfItsTypes()
        {
            var wrapper = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(wrapper);
            var first = _product(wrapper, 5);
            var second = _product(wrapper, 5);
            var expected = _expect(wrapper, true, 5);

            new PostoolLayoutPortService().DiffProducts(ImmutableArray.Create(first, second), ImmutableArray.Create(expected), out var resolved, out var unresolved);

            Assert.Equal(new[] { first, second }, resolved.Select(pair => pair.Item2).ToArray());
            Assert.Empty(unresolved);
        }
    }
}
