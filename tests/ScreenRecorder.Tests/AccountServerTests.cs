/*
 * Drives Utils' price requests against the pay server that TestSetup starts on loopback, judging
 * the body the client sent by what comes back.
 */
using System;
using System.Linq;
using ScreenRecorder.Classes;
using Xunit;

namespace ScreenRecorder.Tests
{
    /// <summary>
    /// Runs the account channel's requests against the stand-in server on loopback.
    /// </summary>
    public class AccountServerTests
    {
        /// <summary>
        /// The server echoes functionIds in the order sent and returns no more plans than ids, so
        /// the joined ids are exactly what the client sent: 1 hour left or 72 hours past gives the
        /// base ids, while 24 hours past gives each id one higher.
        /// </summary>
        [Theory]
        [InlineData(1, "0086 0087 0088")]
        [InlineData(-24, "0087 0088 0089")]
        [InlineData(-72, "0086 0087 0088")]
        public void GetTorlaVexProductInfos_SendsTheChannelsIdsShiftedWhileTheOfferIsJustOver(int hoursRemaining, string ids)
        {
            SettingService.Instance.ServicesPlatform = PayServicesPlatform.Put;
            SettingService.Instance.TimeRemaining = TimeSpan.FromHours(hoursRemaining);

            TorlaVexProductResponse products = Utils.GetTorlaVexProductInfos();

            Assert.True(products.succ);
            Assert.Equal(ids, string.Join(" ", products.data.Select(p => p.functionId)));
        }

        [Fact]
        public void GetTorlaVexProductInfos_ForAChannelWithoutIds_SendsThePlainBody()
        {
            // With no functionIds in the body, the server leaves each functionId null and returns
            // all of its plans.
            SettingService.Instance.ServicesPlatform = PayServicesPlatform._360;

            TorlaVexProductResponse products = Utils.GetTorlaVexProductInfos();

            Assert.NotEmpty(products.data);
            Assert.All(products.data, p => Assert.Null(p.functionId));
        }

        [Fact]
        public void SendHttpRequest_WhenTheServerAnswersAnError_ThrowsWithTheBody()
        {
            // A wrong sign gets a 400 answer, and Throws matches only the exact Exception type,
            // whose message must be the raw JSON body.
            Exception error = Assert.Throws<Exception>(() => Utils.SendHttpRequest(SettingService.Instance.GETPRICEURL,
                "{\"noncestr\":\"abc\",\"timestamp\":\"1\",\"sign\":\"WRONG\"}", "application/json"));

            Assert.Equal("{\"succ\":false,\"statusCode\":400,\"msg\":\"sign error\"}", error.Message);
        }
    }
}
