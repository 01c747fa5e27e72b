using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// The online shipping labels of the order page (its "print online labels" and the silent
    /// print): each package's label is fetched by its shop's Order.
    /// </summary>
    public partial class MSOrderBLL
    {
        /// <summary>
        /// One package's label as a PDF file in directoryName (the caller owns the file).
        /// </summary>
        public string GetOnlinePrintLables(OnlineShop shop, PdfGenerationType pdf, OrderPacketInfo info, string trackingNumber, string directoryName)
        {
            return Order.EnsureInstance(shop).GetOnlinePrintLables(shop, pdf, info, trackingNumber, directoryName);
        }

        /// <summary>
        /// The packages' labels in one PDF file; returns the packages whose label came. When some
        /// fail, action gets the number printed and the failed tracking numbers; when none came the
        /// call fails.
        /// </summary>
        public OrderPacketInfo[] GetOnlinePrintLabels(Action<int, List<string>> action, string saveFileName, PdfGenerationType generationType, OrderPacketInfo[] printPackages)
        {
            string directoryName = Path.Combine(AppUtility.ExecPath, "_temp", "PDF", Guid.NewGuid().ToString());
            var printed = new List<OrderPacketInfo>();
            var files = new List<string>();
            var failed = new List<string>();
            try
            {
                int index = 0;
                foreach (var package in printPackages)
                {
                    WaitMessage = string.Format("正在获取线上标签 {0}/{1}...", ++index, printPackages.Length);
                    try
                    {
                        var file = GetOnlinePrintLables(package.ShipOrder.CurrentShop, generationType, package, package.TrackingNumber, directoryName);
                        if (file == null)
                        {
                            failed.Add(package.TrackingNumber);
                            continue;
                        }
                        files.Add(file);
                        printed.Add(package);
                    }
                    catch (Exception)
                    {
                        failed.Add(package.TrackingNumber);
                    }
                }
                if (printed.Count == 0)
                    throw new Exception("获取线上标签出错，请确认选中的订单是否是线上发货/是否存在运单号");

                using (var document = new Document())
                using (var stream = new FileStream(saveFileName, FileMode.Create))
                using (var copy = new PdfCopy(document, stream))
                {
                    document.Open();
                    foreach (var file in files)
                    {
                        using (var reader = new PdfReader(file))
                        {
                            for (int page = 1; page <= reader.NumberOfPages; page++)
                                copy.AddPage(copy.GetImportedPage(reader, page));
                        }
                    }
                }
                if (failed.Count > 0 && action != null)
                    action(printed.Count, failed);
                return printed.ToArray();
            }
            finally
            {
                if (Directory.Exists(directoryName))
                    Directory.Delete(directoryName, true);
            }
        }
    }
}
