using ALVITIA.Framework;
using ALVITIA.Network.Http;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class SyncResultsTests
    {
        [Fact]
        public void FirstListedNetworkFlagDecidesTheDetailedStatus()
        {
            Assert.Equal(SyncDetailedStatus.ConnectivityTimeout, (NetworkStatus.ConnectionLost | NetworkStatus.Timeout).FromNetworkStatus());
            Assert.Equal(SyncDetailedStatus.UnknownError, NetworkStatus.Success.FromNetworkStatus());
        }

        [Fact]
        public void DatabaseFailuresAreFatalAndNetworkFailuresRetried()
        {
            Assert.Equal(SyncStepAttemptResultStatus.FatalError, new SyncStepAttemptResult(new SyncServiceResult(SyncDetailedStatus.DatabaseBusy)).ResultStatus);
            Assert.Equal(SyncStepAttemptResultStatus.ErrorButRetryPossible, new SyncStepAttemptResult(new SyncServiceResult(SyncDetailedStatus.ConnectivityLost, NetworkStatus.ConnectionLost)).ResultStatus);
        }

        [Fact]
        public void SuccessWithoutNetworkStatusIsTaggedAsConnectivityOk()
        {
            var result = new SyncServiceResult(SyncDetailedStatus.Success);

            Assert.Equal(NetworkStatus.CustomSynchronizationServiceResultConnectivityOK, result.NetworkStatus);
            Assert.Equal(SyncStepResultStatus.Success, new SyncStepResult(new SyncStepAttemptResult(result)).ResultStatus);
        }
    }
}
