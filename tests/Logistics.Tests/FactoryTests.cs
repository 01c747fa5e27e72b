/*
 * Tests the logistics Factory. Its creators refuse a company with no component, and a known
 * company whose assembly is absent fails to load. The USPS carrier it creates reads a tracking
 * number back from an EmmisServer. MergePdfForForOnlinePrintLabels, a private method reached by
 * reflection, merges per-packet labels into one PDF according to the label type. The class belongs
 * to the "program settings" collection, so it is not run alongside the other tests in that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CarrierServers;
using System.Reflection;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    /// <summary>
    /// The logistics factory (098): carriers created from the program's Logistics folder, and the
    /// batch of labels merged into one PDF.
    /// </summary>
    [Collection("program settings")]
    public class FactoryTests
    {
        [Fact]
        public void CompaniesWithoutAComponentAreRefusedByEachCreator()
        {
            ProgramHost.Run(Refused);
        }

        static void Refused()
        {
            // CreateLogistics2 and CreateLogistics4 report an unknown company with the same
            // message. CreateLogistics5 instead throws ArgumentOutOfRangeException naming the
            // parameter "company".
            var missing = Assert.Throws<Exception>(() => Factory.CreateLogistics2(LogisticsCompany.None));
            Assert.Equal("无法找到当前物流对应的组件", missing.Message);
            Assert.Equal("无法找到当前物流对应的组件", Assert.Throws<Exception>(() => Factory.CreateLogistics4(LogisticsCompany.None)).Message);
            Assert.Equal("company", Assert.Throws<ArgumentOutOfRangeException>(() => Factory.CreateLogistics5(LogisticsCompany.None)).ParamName);
            // a company the factory knows whose assembly is not in Logistics/ fails on loading it
            Assert.Throws<FileNotFoundException>(() => Factory.CreateLogistics2(LogisticsCompany.Cdek));
        }

        [Fact]
        public void APacketsTrackingNumberIsReadBackFromItsCarrierThroughTheFactory()
        {
            // The server runs in the test's own domain and stays up across ProgramHost.Run. The
            // program domain reaches it only through the LogisticsServerUri setting.
            using (var server = new EmmisServer(7, "seller"))
            {
                server.Start(StandInServer.FreePort());
                // the packet was submitted to the carrier, which gave it a tracking number
                server.Orders["80011001"] = new Dictionary<string, string> { { "TrackingNumber", "LX99CN" }, { "ShippingWay", "EMS" } };
                LogisticsServerTests.SetProgramSetting("LogisticsServerUri", server.Address);
                try
                {
                    ProgramHost.Run(ReadBack);
                }
                finally
                {
                    // The setting is cleared even if the run fails, so later tests do not point at
                    // a stopped server.
                    LogisticsServerTests.SetProgramSetting("LogisticsServerUri", null);
                }
            }
        }

        /// <summary>
        /// The factory creates the USPS carrier (part 075, in the program's Logistics folder) with
        /// its server, written as an IP address: the setting sends it to the stand-in.
        /// </summary>
        static void ReadBack()
        {
            // Saving writes USPS.config into the client config folder. The finally block deletes
            // that file by name.
            LogisticsClientHelper.Save(LogisticsCompany.USPS, "7", "seller");
            try
            {
                var order = LogisticsOrderTests.CreateOrder("US");
                using (var carrier = Factory.CreateLogistics2(LogisticsCompany.USPS))
                {
                    Assert.Equal(LogisticsCompany.USPS, carrier.Company);
                    // The server answers only for the key 80011001, so the packet is built from
                    // the created order's number and its old tracking number.
                    order.NewLogistics = carrier.QueryLogisticsInfo(new LogisticsPackage(order.Number, order.OldLogistics.TrackingNumber, ""), ShopType.Ali);
                    // A number the server does not hold makes the carrier throw instead of
                    // returning empty information.
                    Assert.Throws<Exception>(() => carrier.QueryLogisticsInfo(new LogisticsPackage("80019999", "", ""), ShopType.Ali));
                }
                Assert.Equal("LX99CN", order.NewLogistics.TrackingNumber);
                Assert.Equal("EMS", order.NewLogistics.ShippingWay);
            }
            finally
            {
                File.Delete(Path.Combine(LogisticsClientHelper.GetConfigPath(), "USPS.config"));
            }
        }

        /// <summary>
        /// A carrier whose labels are one-page PDFs of the given width, numbered in the order asked.
        /// </summary>
        class LabelCarrier : ILogistics5
        {
            /// <summary>
            /// Widths are in PDF points. 283 pt is 283 / 72 × 25.4 ≈ 100 mm, the width that gets
            /// the SKU strip; 400 pt is about 141 mm.
            /// </summary>
            public float Width = 283;
            /// <summary>
            /// Asked counts the GetPdfLabel calls. FirstIsPrint records IsPrint of the first
            /// packet, and every later packet must have IsPrint false.
            /// </summary>
            public int Asked;
            public bool FirstIsPrint;

            public LogisticsCompany Company
            {
                get { return LogisticsCompany.Yanwen; }
            }

            public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
            {
                // Asked++ == 0 holds only on the first call, because the counter is read before it
                // is incremented.
                if (Asked++ == 0)
                {
                    FirstIsPrint = package.IsPrint;
                }
                else
                {
                    Assert.False(package.IsPrint);
                }
                // The packet named "EMPTY" yields a zero-length label, which the merge must treat
                // as a failed download.
                if (package.TrackNumber == "EMPTY")
                {
                    return new byte[0];
                }
                using (var stream = new MemoryStream())
                {
                    // Disposing the document finishes the PDF before ToArray runs.
                    // MemoryStream.ToArray still works even if the writer has closed the stream.
                    using (var document = new Document(new Rectangle(Width, 283)))
                    {
                        PdfWriter.GetInstance(document, stream);
                        document.Open();
                        document.Add(new Paragraph(package.TrackNumber));
                    }
                    return stream.ToArray();
                }
            }
        }

        static LogisticsPacket Packet(string trackNumber, params PickingList[] picking)
        {
            return new LogisticsPacket("P-" + trackNumber, "1001", trackNumber, "", "shop", picking);
        }

        static PickingList Pick(string sku, int quantity)
        {
            return new PickingList(sku, "1", null, "手机壳", "Phone case", 2.5, 0.05, "Red", "Phone case", quantity, "piece", 1, "", "A-01");
        }

        static void Merge(ILogistics5 carrier, string file, LabelType type, params LogisticsPacket[] packets)
        {
            try
            {
                // The method is looked up by its exact name. If it is renamed, GetMethod returns
                // null and the call fails at run time.
                typeof(Factory).GetMethod("MergePdfForForOnlinePrintLabels", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { carrier, file, type, packets, ShopType.Ali });
            }
            catch (TargetInvocationException exception)
            {
                // Unwrapping the exception lets Assert.Throws in MergeRules see the factory's own
                // exception and its message.
                throw exception.InnerException;
            }
        }

        /// <summary>
        /// The reader is closed in finally so the file can be overwritten by the next Merge or
        /// deleted.
        /// </summary>
        static int Pages(string file)
        {
            var reader = new PdfReader(file);
            try
            {
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }

        [Fact]
        public void LabelsOfABatchAreMergedIntoOnePdf()
        {
            ProgramHost.Run(MergeLabels);
        }

        static void MergeLabels()
        {
            ProgramFont();
            var file = Path.Combine(AppUtility.ExecPath, "labels.pdf");
            try
            {
                var carrier = new LabelCarrier();
                // RR2 has no picking lines but still gets a label. Three packets give 3 calls and
                // 3 A4 pages.
                Merge(carrier, file, LabelType.A4, Packet("RR1", Pick("SKU-1", 2)), Packet("RR2"), Packet("RR3", Pick("SKU-3", 1)));
                Assert.Equal(3, carrier.Asked);
                Assert.True(carrier.FirstIsPrint);
                Assert.Equal(3, Pages(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void InvoicesAndCustomsSheetsFollowTheLabelsOfPacketsWithGoodsAndAnEmptyLabelStopsTheBatch()
        {
            ProgramHost.Run(MergeRules);
        }

        static void MergeRules()
        {
            ProgramFont();
            var file = Path.Combine(AppUtility.ExecPath, "labels.pdf");
            try
            {
                // RR1 has goods and RR2 has none. That gives 2 labels plus 1 customs sheet for
                // RR1, so 3 pages.
                Merge(new LabelCarrier(), file, LabelType.CustomsDeclaration, Packet("RR1", Pick("SKU-1", 2)), Packet("RR2"));
                Assert.Equal(3, Pages(file));
                // One packet with two SKUs gives 1 label plus 1 invoice page, so both SKUs share a
                // single page.
                Merge(new LabelCarrier(), file, LabelType.Invoice, Packet("RR1", Pick("SKU-1", 2), Pick("SKU-2", 1)));
                Assert.Equal(2, Pages(file));
                // the SKU strip is stamped on labels about 100 mm wide; other sizes pass unchanged
                Merge(new LabelCarrier(), file, LabelType.SkuAndProduct, Packet("RR1", Pick("SKU-1", 2)));
                // At both widths, SkuAndProduct adds no page; any stamping changes only the label
                // itself.
                Assert.Equal(1, Pages(file));
                Merge(new LabelCarrier { Width = 400 }, file, LabelType.SkuAndProduct, Packet("RR1", Pick("SKU-1", 2)));
                Assert.Equal(1, Pages(file));

                // The empty second label throws, and the batch ends with the factory's message.
                var empty = Assert.Throws<Exception>(() => Merge(new LabelCarrier(), file, LabelType.A4, Packet("RR1"), Packet("EMPTY"), Packet("RR3")));
                Assert.Equal("标签下载失败，请重新操作！", empty.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The invoice pages use the CJK font collection MSYH.TTC from the program folder; the free
        /// WenQuanYi Micro Hei collection stands in for it.
        /// </summary>
        static void ProgramFont()
        {
            // The font is copied only when missing, so later tests reuse it. The source path is a
            // Linux system font location.
            var font = Path.Combine(AppUtility.ExecPath, "MSYH.TTC");
            if (!File.Exists(font))
            {
                File.Copy("/usr/share/fonts/truetype/wqy/wqy-microhei.ttc", font);
            }
        }
    }
}
