using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.PlatformConsole;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class InfiniteListTests
    {
        public InfiniteListTests()
        {
            FormsTestPlatform.Init();
        }

        [Fact]
        public async Task ReachingTheLastEntryAsksForMoreOnceItIsShown()
        {
            var reached = 0;
            await Device.InvokeOnMainThreadAsync(() =>
            {
                var list = new InfiniteListControl(new NullWindowContext(new Wrapper()));
                list.ReachedBottom += (s, e) => reached++;
                list.SetSource(new Item[] { new TableItem<string>("berlin"), new TableItem<string>("kiel") });
                Assert.Equal(0, reached);

                ConsoleForms.Attach(new Application { MainPage = new ContentPage { Content = list } });
            });

            Assert.Equal(1, reached);
        }
    }
}
