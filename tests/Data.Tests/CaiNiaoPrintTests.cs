using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Utilities;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// CaiNiao cloud printing as 041 CaiNiaoPrintManage's 打印 runs it (AliExpress order page, 菜鸟云打印): the
    /// window saves the chosen setting and creates a CaiNiaoTaskInfo, which prints each order's waybill through the
    /// print component (its stand-in here) and hands the printed orders and the marks back to tag them.
    /// </summary>
    public class CaiNiaoPrintTests
    {
        private static CaiNiaoPrintOrder Order(string orderId, string lpNumber)
        {
            return new CaiNiaoPrintOrder(orderId, "cn1", "shop", lpNumber, "P-" + orderId, "T-" + orderId, new PrintOrderProduct[0], "", new OnlineShop(3, ShopType.Ali, "cn1"), "", "");
        }

        [Fact]
        public void A_print_task_prints_each_waybill_and_tags_the_printed_orders()
        {
            var component = CaiNiaoComponent.Current;
            ProgramHost.Run(PrintTask);
            var job = component.Jobs.Single();
            Assert.Equal("Label-1", (string)job["printer"]);
            Assert.Equal("LP-1", (string)job["documents"][0]["docs"][0]["waybill"]);
        }

        private static void PrintTask()
        {
            var bll = CaiNiaoBLL.CreateInstance();
            Assert.True(bll.StartCNPrint());
            Assert.Equal(new[] { "Label-1" }, bll.GetPrinters());
            // MSOrderManage.8 hands the order page's cloud-print documents in; an order without any fails alone
            bll.GetpdfsCloudPrint = (shop, detail, lpNumber, extend) => lpNumber == "LP-none" ? new List<string>() : new List<string> { "{\"waybill\":\"" + lpNumber + "\"}" };

            var marks = new[] { new MemberMark { SeqId = 7, Title = "printed" } };
            AppUtility.SaveForSetting("CaiNiaoSelectedPrints.txt", SerializeHelper.Serialize<CaiNiaoPrintSetting>(
                new CaiNiaoPrintSetting { Printer = "Label-1", Priew = "false", SetTag = true, Marks = marks }, SerializeType.Json));

            string[] tagged = null;
            MemberMark[] tags = null;
            var closed = false;
            var task = new CaiNiaoTaskInfo(new List<CaiNiaoPrintOrder> { Order("1001", "LP-1"), Order("1002", "LP-none") },
                (ids, m) => { tagged = ids; tags = m; }, null, () => closed = true);

            var end = DateTime.Now.AddSeconds(60);
            while (task.Status != CaiNiaoTaskStatus.PrintEnd)
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
            Thread.Sleep(200);
            Assert.Equal(new[] { "1001" }, tagged);
            Assert.Equal(7, tags.Single().SeqId);
            Assert.Equal(1, task.SuccessfulCount);
            Assert.Equal(1, task.FailureCount);
            Assert.False(closed);
        }
    }
}
