/*
 * Checks three LogisticsHelper operations, each run through ProgramHost.Run. The first lists
 * tracking numbers and package codes from a set of packages. The second prefixes an order number
 * according to its shop platform. The third is the channel mapping: the helper shows it in a
 * dialog, saves it to a JSON file under the helper's SettingPath, and offers the saved mapping on
 * the next call. For that test, a reflection write puts a local ICommon in place of the program's
 * dialog, so a queue answers the helper's calls and the test can inspect what the helper offered
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.IUserInterface;
using JSON.GTA.Logistics;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    public class LogisticsHelperTests
    {
        [Fact]
        public void TrackingNumbersOfPackagesAreListedOnceEachInTheirOrder()
        {
            ProgramHost.Run(TrackingNumbers);
        }

        static void TrackingNumbers()
        {
            var packages = new[]
            {
                new LogisticsPackage("P1", "RR001CN", "1"),
                new LogisticsPackage("P2", " ", "2"),
                new LogisticsPackage("P3", "RR002CN", "3"),
                new LogisticsPackage("P4", "RR001CN", "4"),
                new LogisticsPackage("P5", null, "5"),
            };
            // RR001CN appears twice but is listed once, at its first position. The blank tracking
            // number of P2 and the null one of P5 are dropped. The package code list keeps all
            // five packages in their order.
            Assert.Equal(new[] { "RR001CN", "RR002CN" }, LogisticsHelper.GetTrackingNumberList(packages));
            Assert.Equal(new[] { "P1", "P2", "P3", "P4", "P5" }, LogisticsHelper.GetPackageCodeList(packages));
        }

        [Fact]
        public void OrderNumbersArePrefixedByTheirPlatform()
        {
            ProgramHost.Run(Prefixes);
        }

        static void Prefixes()
        {
            // Ali, Ebay and Wish numbers get the letters C, E and M in front; a DhGate number
            // comes back unchanged.
            Assert.Equal("C10086", LogisticsHelper.CreateNumber("10086", ShopType.Ali));
            Assert.Equal("E10086", LogisticsHelper.CreateNumber("10086", ShopType.Ebay));
            Assert.Equal("M10086", LogisticsHelper.CreateNumber("10086", ShopType.Wish));
            Assert.Equal("10086", LogisticsHelper.CreateNumber("10086", ShopType.DhGate));
        }

        [Fact]
        public void ChannelMappingIsSavedAndOfferedAgainNextTime()
        {
            ProgramHost.Run(Mapping);
        }

        /// <summary>
        /// Stands for the mapping dialog: answers with the next prepared mapping and keeps what it
        /// was offered.
        /// </summary>
        class MappingDialog : ICommon
        {
            /// <summary>
            /// Each Mapping call dequeues one answer, so the test must enqueue at least as many
            /// answers as the helper asks for; dequeuing from an empty queue throws.
            /// </summary>
            public readonly Queue<Dictionary<string, string>> Answers = new Queue<Dictionary<string, string>>();
            /// <summary>
            /// Holds, in call order, the sourceMapping each call received; the entry is null when
            /// no saved mapping was passed.
            /// </summary>
            public readonly List<Dictionary<string, string>> Offered = new List<Dictionary<string, string>>();

            public Dictionary<TKey, TValue> Mapping<TKey, TValue>(string title, TKey[] keys, TValue[] values, bool canCancel = false,
                Dictionary<TKey, TValue> sourceMapping = null, Func<TKey, string> getKeyDisplayName = null,
                Func<TValue, string> getValueDisplayName = null) where TValue : IComparable
            {
                Offered.Add(sourceMapping as Dictionary<string, string>);
                // The casts let the generic signature be met: for any TKey or TValue other than
                // string, the answer becomes null.
                return Answers.Dequeue() as Dictionary<TKey, TValue>;
            }

            public bool UseLogisticsNumber(ChinaPostAccount account, ChinaPostNumberType numberType, string userName, int useCount, ref Queue<string> numberList)
            {
                // Throws, so any call that reaches it makes the test run fail.
                throw new NotSupportedException();
            }
        }

        static void Mapping()
        {
            var dialog = new MappingDialog();
            // Writes the private static _common field of UserInterfaceFactory, so the helper's
            // dialog calls reach this class; it runs inside the program domain, before any Mapping
            // call.
            typeof(UserInterfaceFactory).GetField("_common", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dialog);
            var file = Path.Combine(LogisticsHelper.SettingPath, "WishToYanwen.json");
            // Deleting the saved file first means the first call starts with no saved mapping,
            // which Offered[0] being null confirms.
            File.Delete(file);
            try
            {
                var first = new Dictionary<string, string> { { "EPacket", "中邮挂号" } };
                dialog.Answers.Enqueue(first);
                dialog.Answers.Enqueue(new Dictionary<string, string>());
                // The null answer acts as a cancelled dialog, and the third Mapping call returns
                // it as null.
                dialog.Answers.Enqueue(null);
                var helper = new LogisticsHelper();
                var keys = new[] { "EPacket" };
                var values = new[] { "中邮挂号", "中邮平邮" };

                Assert.Equal(first, helper.Mapping(ShopType.Wish, LogisticsCompany.Yanwen, keys, values, true));
                // an empty or cancelled mapping leaves the saved one
                helper.Mapping(ShopType.Wish, LogisticsCompany.Yanwen, keys, values, true);
                Assert.Null(helper.Mapping(ShopType.Wish, LogisticsCompany.Yanwen, keys, values, true));

                Assert.Null(dialog.Offered[0]);
                // The second and third calls were both offered the first mapping, so the saved
                // file was read back each time, unchanged by the empty answer and the null one.
                Assert.Equal(first, dialog.Offered[1]);
                Assert.Equal(first, dialog.Offered[2]);
                Assert.True(File.Exists(file));
            }
            finally
            {
                // Removes the file again, so later runs start without a saved mapping.
                File.Delete(file);
            }
        }
    }
}
