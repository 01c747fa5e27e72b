/*
 * Tests LogisticsConfig and SmtThridLogisticsConfig against the setting files in
 * Logistics/Setting. The menu lists the XML file's carriers followed by the SDK carriers.
 * LogisticsHidden.txt and LogisticsAll.txt decide which carriers are hidden and in what order.
 * Items take their events and label types from the XML, and a broken file throws with its path.
 * Common carriers are saved to SmtThridCommon.txt. Tests that rewrite a shipped file restore it in
 * finally, and delete any text files they create.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JSON.GTA;
using JSON.GTA.Logistics;
using Willv.Logistics.Sdk.Enums;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    /// <summary>
    /// The third-party logistics menu (LogisticsConfig) as the order screens build it from the
    /// shipped Logistics/Setting/LogisticsConfig.xml.
    /// </summary>
    public class LogisticsConfigTests
    {
        static string SettingFile(string name)
        {
            return Path.Combine(AppUtility.ExecPath, "Logistics", "Setting", name);
        }

        [Fact]
        public void MenuIsTheShippedCarriersThenTheSdkCarriers()
        {
            ProgramHost.Run(Menu);
        }

        static void Menu()
        {
            var shipped = XDocument.Load(SettingFile("LogisticsConfig.xml")).Root.Elements("Item").ToArray();
            // Newlogistics on a fresh config gives the SDK carriers, which follow the file's items
            // in AllItems.
            var sdk = new LogisticsConfig().Newlogistics;
            var items = LogisticsConfig.Current.AllItems;

            Assert.Equal(shipped.Select(e => (string)e.Attribute("Value")).Concat(sdk.Select(e => e.ToString())), items.Select(i => i.Value));
            // With no hidden-carrier or ordering file present, DisplayItems equals AllItems.
            Assert.Equal(items, LogisticsConfig.Current.DisplayItems);
            foreach (var item in items.Take(shipped.Length))
            {
                // each carrier of the file offers its operations by its own name
                Assert.NotEmpty(item.Children);
                Assert.All(item.Children, c => Assert.Contains(item.Name, c.DisplayName));
                Assert.All(item.Children, c => Assert.Equal(item.Value, c.Value));
                // the order screens create the carrier from the item's value
                LogisticsCompany company;
                // Each file item's Value must parse as a LogisticsCompany, or its carrier could
                // not be created from it.
                Assert.True(Enum.TryParse(item.Value, out company));
            }
            var dpd = items.Single(i => i.Value == LogisticsCompanyEnum.DPD.ToString());
            Assert.Equal(new[] { "提交到DPD", "从DPD更新物流信息", "生成DPD标签" }, dpd.Children.Select(c => c.DisplayName));
            // DPD comes from the SDK and receives three fixed operations: submit, update from DPD,
            // and generate labels.
            Assert.Equal(new[] { LogisticsOperateEvents.SubmitLogistics, LogisticsOperateEvents.SyncLogisticsResource, LogisticsOperateEvents.GetLablesHaveSendStatus }, dpd.Children.Select(c => c.Event).ToArray());
        }

        [Fact]
        public void HiddenCarriersAreLeftOutAndTheSavedOrderComesFirst()
        {
            ProgramHost.Run(HiddenAndOrder);
        }

        static void HiddenAndOrder()
        {
            try
            {
                File.WriteAllLines(SettingFile("LogisticsHidden.txt"), new[] { "DPD" });
                // GB and AnjunPost are shown first, in this order. DPD is listed but hidden, and
                // "Unknown" matches no item and is skipped. The remaining carriers follow, so the
                // count is AllItems minus the one hidden carrier.
                File.WriteAllLines(SettingFile("LogisticsAll.txt"), new[] { "GB", "DPD", "AnjunPost", "Unknown" });
                var config = new LogisticsConfig();
                var values = config.DisplayItems.Select(i => i.Value).ToArray();
                Assert.Equal(new[] { "GB", "AnjunPost" }, values.Take(2));
                Assert.DoesNotContain("DPD", values);
                Assert.Equal(config.AllItems.Count - 1, values.Length);

                // the manager window saves the shown carriers and their order
                var shown = config.AllItems.Where(i => i.Value != "GB").Reverse().ToArray();
                config.SetDisplayItems(shown);
                config.SaveAllLogistics(shown);
                // Only the carrier left out, GB, is written as hidden. A new config reads back the
                // saved order.
                Assert.Equal(new[] { "GB" }, File.ReadAllLines(SettingFile("LogisticsHidden.txt")));
                Assert.Equal(shown.Select(i => i.Value), new LogisticsConfig().DisplayItems.Select(i => i.Value));
            }
            finally
            {
                File.Delete(SettingFile("LogisticsHidden.txt"));
                File.Delete(SettingFile("LogisticsAll.txt"));
            }
        }

        [Fact]
        public void ItemsOfTheFileTakeTheirEventAndLabelTypeAndABrokenFileIsReported()
        {
            ProgramHost.Run(FileRules);
        }

        static void FileRules()
        {
            var file = SettingFile("LogisticsConfig.xml");
            var shipped = File.ReadAllText(file);
            try
            {
                // For known events, display names are built from the carrier's Name. The unknown
                // Event keeps its own DisplayName and maps to None. E56 has IsNew="true" and no
                // child items.
                File.WriteAllText(file, "<List><Item Value=\"ChuKou\" Name=\"出口易\"><Item Event=\"Submit\"/><Item Event=\"GetLabels\" Parameter=\"SkuAndProduct\"/>"
                    + "<Item Event=\"Unknown\" DisplayName=\"充值\"/></Item><Item Value=\"E56\" Name=\"E56\" IsNew=\"true\"/></List>");
                var items = new LogisticsConfig().AllItems;
                var chukou = items[0];
                Assert.Equal(new[] { "提交到出口易", "生成出口易10x10标签 带SKU", "充值" }, chukou.Children.Select(c => c.DisplayName));
                // The Parameter attribute is parsed into a LabelType.
                Assert.Equal(LabelType.SkuAndProduct, chukou.Children[1].Parameter);
                Assert.Equal(LogisticsOperateEvents.None, chukou.Children[2].Event);
                // only the exact text "True" marks a new carrier; an item without children has none
                Assert.False(items[1].IsNew);
                Assert.Null(items[1].Children);

                // For this truncated XML, the constructor throws with a message that contains the
                // file's path.
                File.WriteAllText(file, "<List><Item Value=");
                var error = Assert.Throws<Exception>(() => new LogisticsConfig());
                Assert.Contains(file, error.Message);
            }
            finally
            {
                // The shipped file is restored even when an assertion fails, because other tests
                // read it.
                File.WriteAllText(file, shipped);
            }
        }
        [Fact]
        public void CommonOnlineDeliveryCarriersAreSavedInTheirOrderAndTheRestStayOffered()
        {
            ProgramHost.Run(CommonCarriers);
        }

        static void CommonCarriers()
        {
            var file = SettingFile("SmtThridLogisticsConfig.xml");
            var shipped = File.ReadAllText(file);
            try
            {
                File.WriteAllText(file, "<List><Item Value=\"ChuKou\" Name=\"出口易\"/><Item Value=\"Yanwen\" Name=\"燕文\" IsNew=\"True\"/><Item Value=\"YunExpress\" Name=\"云途\"/></List>");
                var config = new SmtThridLogisticsConfig();
                // With no SmtThridCommon.txt, no carrier is common and all three are offered.
                Assert.Empty(config.CommonItems);
                Assert.Equal(3, config.NoCommonItems.Count);
                var changed = 0;
                config.CommonItemsChanged += (sender, e) => changed++;
                // the dialog hands back the chosen items, as copies in the order chosen
                config.SetDisplayItems(new[] { new SmtThridLogisticsConfigItem("YunExpress", "云途", false), config.AllItems[1], config.AllItems[1] }.ToList());
                Assert.Equal(1, changed);
                Assert.Equal(new[] { "云途", "燕文" }, config.CommonItems.Select(i => i.DisplayName));
                Assert.Equal(new[] { "ChuKou" }, config.NoCommonItems.Select(i => i.Value));
                // Passing null changes nothing and raises no event.
                config.SetDisplayItems(null);
                Assert.Equal(1, changed);

                var next = new SmtThridLogisticsConfig();
                // A new instance reads the saved order from SmtThridCommon.txt. IsNew comes from
                // the XML, where Yanwen has "True".
                Assert.Equal(new[] { "YunExpress", "Yanwen" }, next.CommonItems.Select(i => i.Value));
                Assert.True(next.CommonItems[1].IsNew);
            }
            finally
            {
                File.WriteAllText(file, shipped);
                // The common-carriers file is deleted so that the next run starts with no common
                // items.
                File.Delete(SettingFile("SmtThridCommon.txt"));
            }
        }
    }
}
