/*
 * Drives label printing through the local CaiNiao print component: the printing methods each open
 * a socket with CaiNiaoPrintSocket.Create, send a request, then poll a flag or result object with
 * Wait until the component answers or ReplyTimeout passes. Both GetPrintData overloads funnel into
 * Print, which walks the orders, stores on each Waiting order the status PrintOne returns, and
 * collects "orderId,lpNumber" for successes. PrintOne depends on the two delegate properties being
 * set beforehand; with GetpdfsCloudPrint unset every attempted order fails. CreateInstance hands
 * out one lazily created shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Tasks;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 菜鸟云打印：经本机的菜鸟打印组件（CaiNiaoPrintSocket）取打印机、逐单打印或预览面单。
    /// 面单的云打印数据由订单页交来的 GetpdfsCloudPrint 取得（速卖通线上发货的物流单），
    /// 没有运单号的单先经 RefreshTrackingNumber 从线上更新运单号。
    /// </summary>
    public class CaiNiaoBLL
    {
        private static CaiNiaoBLL _instance;
        private static readonly object _sync = new object();

        /// <summary>
        /// 等候打印组件回复的最长时间
        /// </summary>
        public static TimeSpan ReplyTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Returns the shared instance, creating it on the first call; the lock stops two threads
        /// from both creating one.
        /// </summary>
        public static CaiNiaoBLL CreateInstance()
        {
            lock (_sync)
            {
                if (_instance == null)
                    _instance = new CaiNiaoBLL();
                return _instance;
            }
        }

        /// <summary>
        /// 物流单的云打印数据（店铺、是否打印商品明细、国际物流单号、自定义区内容）→ 面单文档（JSON 文本）
        /// </summary>
        public Func<OnlineShop, bool, string, string, List<string>> GetpdfsCloudPrint { get; set; }

        /// <summary>
        /// 从线上更新一单的运单号，更新到了返回真
        /// </summary>
        public Func<CaiNiaoPrintOrder, bool> RefreshTrackingNumber { get; set; }

        /// <summary>
        /// 连上本机的菜鸟打印组件（组件回复了打印机列表即为已启动）
        /// </summary>
        public bool StartCNPrint()
        {
            var socket = CaiNiaoPrintSocket.Create();
            socket.getPrintersStatus = false;
            socket.GetPrinters();
            // Resetting the flag before the request means a flag left over from an earlier call
            // cannot end the wait at once; false means no reply within ReplyTimeout.
            return Wait(() => socket.getPrintersStatus);
        }

        /// <summary>
        /// 组件中可用的打印机
        /// </summary>
        public List<string> GetPrinters()
        {
            var socket = CaiNiaoPrintSocket.Create();
            socket.getPrintersStatus = false;
            // Cleared so an error message left from an earlier call is not reported for this one.
            socket.errorMessage = string.Empty;
            socket.GetPrinters();
            // On timeout the error the component reported is thrown if there is one, otherwise a
            // generic message asking the user to start the component.
            if (!Wait(() => socket.getPrintersStatus))
                throw new Exception(string.IsNullOrEmpty(socket.errorMessage) ? "菜鸟打印组件没有回复，请先启动菜鸟打印组件" : socket.errorMessage);
            // A reply that carries no printer list yields an empty list rather than null.
            return socket.Printers ?? new List<string>();
        }

        /// <summary>
        /// 打印任务（任务栏）：逐单打印，返回打印（或预览）成功的单（"订单号,物流单号"）
        /// </summary>
        public string[] GetPrintData(List<CaiNiaoPrintOrder> orders, CaiNiaoPrintSetting setting, GTATask task)
        {
            // Total is set to the order count so the index-based values Print passes to the
            // progress callback can be read against it.
            task.Total = (uint)orders.Count;
            return Print(orders, setting, () =>
            {
                // This lambda never returns true, so Print's cancel branch is never taken for this
                // overload; any pausing or stopping has to come from CheckIsPause itself.
                task.CheckIsPause();
                return false;
            }, done => task.PercentProgress = (uint)done);
        }

        /// <summary>
        /// 打印窗口的任务（CaiNiaoPrintManage）：逐单打印，取消后余下的单记为已取消
        /// </summary>
        public string[] GetPrintData(IList<CaiNiaoPrintOrder> orders, CaiNiaoPrintSetting setting, CaiNiaoTaskInfo taskInfo)
        {
            // Cancellation is read from the window's task status before each order; the progress
            // callback ignores the index and calls Count on the task info.
            return Print(orders, setting, () => taskInfo.Status == CaiNiaoTaskStatus.Cancel, done => taskInfo.Count());
        }

        /// <summary>
        /// One socket is reused for every order, and orders not in Waiting state are skipped
        /// untouched, so printed or failed ones are not sent again. Example: with three Waiting
        /// orders and cancellation seen before the second, the second and third become Cancel and
        /// the result holds at most the first.
        /// </summary>
        private string[] Print(IList<CaiNiaoPrintOrder> orders, CaiNiaoPrintSetting setting, Func<bool> isCancelled, Action<int> progress)
        {
            // Preview is a string flag compared to "true" ignoring case; anything else, including
            // null, means real printing.
            var preview = string.Equals(setting.Priew, "true", StringComparison.OrdinalIgnoreCase);
            // The PDF folder is created only in preview mode; a null PdfPath falls back to
            // AppUtility.DownloadPath inside PrintOne.
            if (preview && !string.IsNullOrEmpty(setting.PdfPath))
                Directory.CreateDirectory(setting.PdfPath);
            var socket = CaiNiaoPrintSocket.Create();
            var printed = new List<string>();
            for (var i = 0; i < orders.Count; i++)
            {
                var order = orders[i];
                if (isCancelled())
                {
                    // Only orders from the current one onward that are still Waiting become
                    // Cancel; earlier results are kept.
                    foreach (var rest in orders.Skip(i).Where(o => o.PrintStatus == PrintStatus.Waiting))
                        rest.PrintStatus = PrintStatus.Cancel;
                    break;
                }
                if (order.PrintStatus != PrintStatus.Waiting)
                    continue;

                order.PrintStatus = PrintOne(socket, order, setting, preview);
                // Preview successes and real print successes both count as printed.
                if (order.PrintStatus == PrintStatus.PreviewSuccess || order.PrintStatus == PrintStatus.PrinterSuccessful)
                    printed.Add(order.OrderId + "," + order.LpNumber);
                // Progress is reported only for orders actually attempted; skipped orders do not
                // call it, so the last value passed can be below the count.
                progress(i + 1);
            }
            return printed.ToArray();
        }

        private PrintStatus PrintOne(CaiNiaoPrintSocket socket, CaiNiaoPrintOrder order, CaiNiaoPrintSetting setting, bool preview)
        {
            // Every failure path below returns the failure status that matches the mode.
            var failed = preview ? PrintStatus.PreviewFailed : PrintStatus.PrinterFailure;
            // An order with no tracking number gets one refresh attempt; when
            // RefreshTrackingNumber is unset the order goes on without one.
            if (string.IsNullOrWhiteSpace(order.TrackingNumber) && RefreshTrackingNumber != null && !RefreshTrackingNumber(order))
                return failed;
            if (GetpdfsCloudPrint == null)
                return failed;
            // Documents are requested by LpNumber, not TrackingNumber, with the detail flag and
            // custom-area content taken from the settings.
            var documents = GetpdfsCloudPrint(order.CurrentShop, setting.IsPrintDetail, order.LpNumber, setting.TmplContent);
            if (documents == null || documents.Count == 0)
                return failed;

            // The result object is registered under a fresh id before the request is sent; Wait
            // then watches its Status leave Waiting.
            var requestId = Guid.NewGuid().ToString();
            // In preview the PDF path is the PdfPath, or the download path when it is null, plus
            // LpNumber and ".pdf", e.g. LP123.pdf.
            var result = new CaiNiaoPrintResult
            {
                Status = PrintStatus.Waiting,
                PreviewURL = preview ? Path.Combine(setting.PdfPath ?? AppUtility.DownloadPath, order.LpNumber + ".pdf") : null,
            };
            lock (socket.PrintResult)
                socket.PrintResult[requestId] = result;
            try
            {
                socket.PrintOrder(setting.Printer, preview ? "true" : "false", requestId, new CaiNiaoPrintData
                {
                    LpNumber = order.LpNumber,
                    PrintData = documents.Select(d => new CaiNiaoPrintDocument { PrintData = d }).ToList(),
                });
                // A timeout returns the failure status even if a reply arrives later; otherwise
                // whatever status the reply set is returned as is.
                return Wait(() => result.Status != PrintStatus.Waiting) ? result.Status : failed;
            }
            finally
            {
                // The entry is removed whether the print succeeded, timed out or threw, so the
                // shared map does not keep finished requests.
                lock (socket.PrintResult)
                    socket.PrintResult.Remove(requestId);
            }
        }

        /// <summary>
        /// Blocks the calling thread, checking the condition every 50 ms until it holds or
        /// ReplyTimeout passes; with the default 30 seconds that is about 600 checks.
        /// </summary>
        private static bool Wait(Func<bool> condition)
        {
            var end = DateTime.Now + ReplyTimeout;
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
