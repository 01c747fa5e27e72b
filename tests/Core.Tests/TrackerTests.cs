/*
 * Points Tracker's static tracking URIs at a local ReplyServer. It checks how Tracker.Track parses
 * a Cainiao page and a China Post SOAP reply into a LogisticsResult. It also covers a number the
 * reply does not hold and a query sent after the server is gone.
 */
using System;
using System.Net;
using JSON.Trackers;
using JSON.Trackers.Entity;
using Xunit;

namespace Core.Tests
{
    public class TrackerTests
    {
        /// <summary>
        /// One entry whose section1 carries the origin events and whose section2 is empty; status
        /// SIGNIN is expected to map to LogisticsStatus.Signin.
        /// </summary>
        private const string CaiNiaoJson = @"{""data"":[{""mailNo"":""LP00123"",""originCountry"":""China"",""destCountry"":""Spain"",""success"":true,
""status"":""SIGNIN"",""statusDesc"":""Delivered"",""latestTrackingInfo"":{""time"":""2020-05-03 10:00:00"",""desc"":""Delivered to buyer""},
""section1"":{""detailList"":[{""time"":""2020-04-20 08:00:00"",""desc"":""Accepted""},{""time"":""2020-04-21 09:00:00"",""desc"":""Departed""}]},
""section2"":{""detailList"":[]}}]}";

        [Fact]
        public void ACaiNiaoReplyIsParsedIntoTheResult()
        {
            // The JSON is served HTML-encoded inside the textarea with id waybill_list_val_box,
            // which is where the tracker is expected to read it from.
            string page = "<html><body><textarea id=\"waybill_list_val_box\">" + WebUtility.HtmlEncode(CaiNiaoJson) + "</textarea></body></html>";
            using (var server = new ReplyServer(page))
            {
                // CaiNiaoTrackUri is static, so it stays set for the later Track call in this
                // test.
                Tracker.CaiNiaoTrackUri = server.Uri + "detail.htm";
                LogisticsResult result = new Tracker().Track("LP00123", LogisticsType.Cainiao);

                Assert.True(result.Success);
                Assert.Equal(LogisticsStatus.Signin, result.Status);
                Assert.Equal("Spain", result.To);
                Assert.Equal("Delivered to buyer", result.LatestEvent.Description);
                // FromEventList follows section1 in order; index 1 is the second detail, with its
                // time parsed into a DateTime.
                Assert.Equal(new DateTime(2020, 4, 21, 9, 0, 0), result.FromEventList[1].Time);
                // The empty detailList of section2 gives a null ToEventList, not an empty list.
                Assert.Null(result.ToEventList);

                // a number the reply does not hold is not found
                Assert.Equal(LogisticsStatus.OrderNotExists, new Tracker().Track("LP999", LogisticsType.Cainiao).Status);
            }
        }

        [Fact]
        public void AChinaPostReplyIsParsedAndAFailedQueryIsAnException()
        {
            // The To value is expected to come from sendCountry, and the reply yields exactly one
            // event for ToEventList.
            const string soap = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><ns2:r xmlns:ns2=\"http://service.mqrysrv.routdata.com/\"><return>"
                + "<localCountry>中国</localCountry><data>"
                + "<china><procTimeOri>2020-04-20 08:00:00</procTimeOri><noteOri>收寄</noteOri></china>"
                + "<foreign><procTimeOri>2020-05-01 12:00:00</procTimeOri><noteOri>到达</noteOri></foreign>"
                + "<newData><procTimeOri>2020-05-03 10:00:00</procTimeOri><noteOri>已妥投</noteOri><sendCountry>西班牙</sendCountry></newData>"
                + "</data></return></ns2:r></soap:Body></soap:Envelope>";
            string uri;
            using (var server = new ReplyServer(soap))
            {
                uri = Tracker.ChinaPostTrackUri = server.Uri + "MailInfoService";
                LogisticsResult result = new Tracker().Track("RR123456789CN", LogisticsType.GlobalPostal);

                Assert.True(result.Success);
                Assert.Equal(LogisticsStatus.Delivered, result.Status);
                Assert.Equal("西班牙", result.To);
                Assert.Equal("收寄", result.FromEventList[0].Description);
                Assert.Single(result.ToEventList);
            }

            // the server is gone: the query fails and says why
            LogisticsResult failed = new Tracker().Track("RR123456789CN", LogisticsType.GlobalPostal);
            // With no server listening, the failure comes back in the result as Exception with a
            // message instead of being thrown.
            Assert.Equal(LogisticsStatus.Exception, failed.Status);
            Assert.False(string.IsNullOrEmpty(failed.Message));
        }
    }
}
