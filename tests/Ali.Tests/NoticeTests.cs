/*
 * Checks that a Cainiao announcement held by the StandIn server comes back from LogisticsQmApi as
 * a notice with parsed fields, and that a shop marked unauthorised is refused.
 */
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The Cainiao announcements the main page lists (AliShopContrller.GetLogisticsGetannouncement
    /// through Ali.API's LogisticsQmApi).
    /// </summary>
    [Collection("stand-in")]
    public class NoticeTests
    {
        [Fact]
        public void AnnouncementsComeAsNoticesAndAnUnauthorisedShopIsRefused()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.GetShop(StandIn.ShopIdentity).Announcements.Add(JObject.Parse(
                    "{anouncement_id:'31',title:'Holiday pickups',content:'No pickups on 1 Jan',uri:'https://notice.example/31',create_datetime:'20261201103000000-0800'}"));

                // Single requires exactly one notice, the one added above; its id arrives as the
                // string '31' and is read as the number 31.
                var notice = LogisticsQmApi.Current.GetLogisticsGetannouncement(standIn.Shop).Single();
                Assert.Equal(31, notice.Id);
                Assert.Equal("Holiday pickups", notice.Title);
                Assert.Equal("https://notice.example/31", notice.Url);
                // The expected time keeps the string's wall-clock digits, so the trailing offset
                // must not shift it.
                Assert.Equal(new System.DateTime(2026, 12, 1, 10, 30, 0), notice.CreateTime);

                // Only the shop's Authrized flag changes, and that alone makes the same call throw
                // UnauthorizedException.
                standIn.Shop.Authrized = false;
                Assert.Throws<UnauthorizedException>(() => LogisticsQmApi.Current.GetLogisticsGetannouncement(standIn.Shop));
            }
        }
    }
}
