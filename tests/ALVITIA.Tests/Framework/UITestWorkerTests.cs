using System.Threading.Tasks;
using ALVITIA.Forms;
using Framework.UITest;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class UITestWorkerTests
    {
        [Fact]
        public async Task ExpressionPathIsEvaluated()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);

            var response = await Worker.HandleMessageAsync(new NullWindowContext(wrapper), new ProtocolMessage { Message = "GET /expression/1%2B2 HTTP/1.1" });

            Assert.Equal("3", response.Message);
        }

        [Fact]
        public async Task UnknownPathIsAnsweredWithItsError()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);

            var response = await Worker.HandleMessageAsync(new NullWindowContext(wrapper), new ProtocolMessage { Message = "GET /nothing/here HTTP/1.1" });

            Assert.Equal("unknown path: nothing/here", response.Error);
        }
    }
}
