using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ALVITIA.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALVITIA.Tests.App
{
    /// <summary>
    /// The app started as App.Console starts it, driven over its test server.
    /// </summary>
    [Collection(nameof(ConsoleAppFixture))]
    public class ConsoleAppTests
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly ConsoleAppFixture _app;

        public ConsoleAppTests(ConsoleAppFixture app)
        {
            _app = app;
        }

        private async Task<JObject> _getAsync(string path)
        {
            return JObject.Parse(await _http.GetStringAsync($"http://127.0.0.1:{_app.Options.Port}/{path}"));
        }

        private static async Task<BasePageControl> _currentPageAsync(Func<BasePageControl, bool> until)
        {
            for (var i = 0; i < 600; i++)
            {
                var page = RootPageControl.FirstInstance?.GetCurrentPage();
                if (page != null && until(page))
                    return page;
                await Task.Delay(100);
            }
            throw new TimeoutException("the page did not come");
        }

        [Fact]
        public async Task PingAnswersPong()
        {
            var answer = await _getAsync("ping");

            Assert.Equal("pong", (string)answer["response"]);
        }

        [Fact]
        public async Task ExpressionIsEvaluatedInTheApp()
        {
            var answer = await _getAsync("expression/" + Uri.EscapeDataString("GETINTERNALAPPDIRECTORY()"));

            Assert.Contains(_app.Options.Storage, (string)answer["message"]);
        }

        [Fact]
        public async Task NavigatesFromTheFirstPageToASecond()
        {
            await _app.FirstStartAsync();
            var first = await _currentPageAsync(p => true);

            await _getAsync("expression/" + Uri.EscapeDataString("NAVIGATEPAGE(NATIVENEW(NATIVEFINDTYPE(\"ALVITIA.Retail.TestsOverviewPage\"), ARRAYNEW($window_context)))"));

            var second = await _currentPageAsync(p => p != first);
            Assert.Equal("TestsOverviewPage", second.GetType().Name);
        }

        [Fact]
        public void TheAppsTextsGoThroughTheAppsTranslation()
        {
            var translation = ALVITIA.PlatformConsole.ConsoleStart.Wrapper.Get<ALVITIA.Standard.Services.ITranslationService>();

            Assert.Equal("login", translation.Translate("#login"));
        }

        [Fact]
        public async Task UnknownPathGivesItsError()
        {
            var answer = await _getAsync("no-such-command");

            Assert.Equal("unknown path: no-such-command", (string)answer["error"]);
        }
    }
}
