/*
 * Drives a local print service over a WebSocket, sending JSON commands and turning the service's
 * replies into shared state that callers read. Create returns one lazily built instance whose
 * constructor starts connecting; GetPrinters and PrintOrder call Open first, which blocks until
 * the socket is open or ten attempts pass. Each send returns at once, and the reply arrives later
 * on the socket's thread in Socket_MessageReceived. That handler fills Printers and updates the
 * PrintResult entry whose key matches the reply's requestID, so a caller must add that entry
 * before sending a print with the same ID. PrintPreviewIndex and PrintIndex count handled replies.
 */
using JSON.GTA.BasicLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WebSocket4Net;
using System.Net;
using System.IO;
using System.Threading;
using System.Timers;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.BLL
{
    public class CaiNiaoPrintSocket
    {
        /// <summary>
        /// Created once in the constructor and reused for every command; the handlers attached
        /// there are the only route by which replies reach this object.
        /// </summary>
        private readonly WebSocket _socket;
        private static CaiNiaoPrintSocket _stoket = null;
        /// <summary>
        /// WebSocket.Open only starts connecting, so the socket may still be connecting when the
        /// constructor returns; Open() below waits for it.
        /// </summary>
        private CaiNiaoPrintSocket()
        {
            _socket = new WebSocket("ws://localhost:13528");
            _socket.MessageReceived += Socket_MessageReceived;
            _socket.Closed += new EventHandler(websocket_Closed);
            _socket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_Error);
            _socket.Open();
            PrintResult = new Dictionary<string, CaiNiaoPrintResult>();
        }
        /// <summary>
        /// Lazy singleton: the first call builds the instance and starts the connection, and later
        /// calls return that same object.
        /// </summary>
        public static CaiNiaoPrintSocket Create()
        {
            if (_stoket == null)
            {
                _stoket = new CaiNiaoPrintSocket();
            }
            return _stoket;
        }
        /// <summary>
        /// A socket error clears getPrintersStatus and keeps the exception text in errorMessage for
        /// callers to show.
        /// </summary>
        private void websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            getPrintersStatus = false;
            errorMessage = e.Exception.Message;
        }
        /// <summary>
        /// Blocks the calling thread. Each of at most 10 attempts first waits in 500 ms steps while
        /// the socket is connecting, stops as soon as it is open, and otherwise reopens it and
        /// pauses 1 s. It returns without error even if the socket never opens.
        /// </summary>
        public void Open()
        {
            var times = 0;
            while (times < 10)
            {
                times++;
                while (_socket.State == WebSocketState.Connecting)
                    Thread.Sleep(500);
                if (_socket.State == WebSocketState.Open)
                    break;
                _socket.Open();
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Tells the user the print connection has closed and that printing needs a restart; the
        /// socket is not reopened here.
        /// </summary>
        void websocket_Closed(object sender, EventArgs e)
        {
            UserInterfaceFactory.Message.ShowMessage("菜鸟打印连接已经关闭！若需打印，请重启！");
        }
        public void Dispose()
        {
            _socket.Close();
        }
        /// <summary>
        /// Replaced as a whole on each getPrinters reply and holds only printers reported with
        /// status "enable"; it stays null until the first reply.
        /// </summary>
        public List<string> Printers { get; set; }
        /// <summary>
        /// Keyed by request ID. The message handler only updates entries that already exist, so
        /// replies with unknown IDs are ignored.
        /// </summary>
        public Dictionary<string, CaiNiaoPrintResult> PrintResult { get; set; }

        public int PrintPreviewIndex { get; set; }
        public int PrintIndex { get; set; }
        /// <summary>
        /// 获取打印机列表
        /// </summary>
        public void GetPrinters()
        {
            // The list arrives asynchronously: Socket_MessageReceived later fills Printers and
            // sets getPrintersStatus.
            Open();
            _socket.Send(JsonConvert.SerializeObject(new { cmd = "getPrinters", requestID = Guid.NewGuid().ToString(), version = "1.0" }));
        }
        /// <summary>
        /// 设置打印机参数
        /// </summary>
        public void SetprinterConfig(string printerName)
        {
            // Unlike the other senders, this does not call Open first. The page range is sent as 0
            // and 0, and the paper size as width 100 and height 150.
            var setConfigdata = new { cmd = "setPrinterConfig", requestID = Guid.NewGuid(), version = "1.0", task = new { printer = printerName, firstPage = 0, lastPage = 0, paperSize = new { width = 100, height = 150 } } };
            _socket.Send(JsonConvert.SerializeObject(setConfigdata));
        }
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="printerName">打印机名称</param>
        /// <param name="preview">是否预览</param>
        /// <param name="printDatas">打印数据</param>
        public void PrintOrder(string printerName, string preview, string guid, params CaiNiaoPrintData[] printDatas)
        {
            // The 100 ms pause keeps back-to-back calls on one thread from getting the same
            // millisecond stamp in their IDs.
            System.Threading.Thread.Sleep(100);
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Milliseconds since the Unix epoch, measured against the epoch converted to local
            // time. It is shared by every document in this call and by the task ID.
            long currentTime = (long)(DateTime.Now - startTime).TotalMilliseconds;
            ArrayList array = new ArrayList();
            foreach (var data in printDatas)
            {
                ArrayList itemListArray = new ArrayList();
                // Each item's PrintData must be a JSON object string; JObject.Parse throws on
                // anything else, and the whole call fails before sending.
                foreach (var item in data.PrintData)
                {
                    itemListArray.Add(JObject.Parse(item.PrintData));
                }
                // For example, LpNumber "LP1" with a stamp of 123 gives orderId "LP1-123".
                var printArray = new
                {
                    orderId = data.LpNumber + "-" + currentTime,
                    docs = itemListArray
                };
                array.Add(printArray);
            }

            // The task ID uses the first entry's LpNumber joined with "+", e.g. "LP1+123", so
            // printDatas needs at least one entry. An empty array yields null from FirstOrDefault,
            // and the call throws NullReferenceException. Convert.ToBoolean accepts "true" or
            // "false" in any case, maps null to false and throws FormatException for other text.
            var printData = new
            {
                cmd = "print",
                requestID = guid,
                version = "1.0",
                task = new
                {
                    taskID = printDatas.FirstOrDefault().LpNumber + "+" + currentTime,
                    preview = Convert.ToBoolean(preview),
                    documentFormat = "pdf",
                    printer = printerName,
                    previewMode = "oneByOne",
                    documents = array
                }
            };

            // Open waits for the connection only after the payload is built, so a parsing error
            // never touches the socket.
            Open();
            var sendmsg = JsonConvert.SerializeObject(printData);
            _socket.Send(sendmsg);

        }
        /// <summary>
        /// Public flags set by the message handler; result holds the last message parsed, whatever
        /// its command.
        /// </summary>
        public bool printStatus;
        public bool getPrintersStatus;
        public JObject result;
        public string errorMessage = string.Empty;
        void Socket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Replies are told apart only by their "cmd" value; a message with no matching command
            // changes nothing except result.
            result = JObject.Parse(e.Message);
            if (result != null)
            {
                #region 获取打印机列表
                if (result.Value<string>("cmd") == "getPrinters")
                {
                    getPrintersStatus = true;
                    var printers = new List<string>();
                    var msg = result.Value<string>("msg");
                    var jsonPrints = result["printers"] as JArray;

                    foreach (var item in jsonPrints)
                    {
                        var status = item.Value<string>("status");
                        var type = item.Value<string>("type");
                        var name = item.Value<string>("name");
                        if (status == "enable") printers.Add(name);
                    }
                    Printers = printers;
                }
                #endregion

                #region 打印
                if (result.Value<string>("cmd") == "print")
                {
                    printStatus = true;
                    var reqID = result.Value<string>("requestID");
                    var status = result.Value<string>("status");
                    var previewURL = result.Value<string>("previewURL");
                    if (status == "success")//打印成功
                    {
                        //预览文件下载
                        if (!string.IsNullOrWhiteSpace(previewURL))
                        {
                            // Locks the dictionary for the download and the file write, so other
                            // code that locks PrintResult never sees an entry half-updated.
                            lock (PrintResult)
                            {
                                using (WebClient client = new WebClient())
                                {
                                    if (PrintResult.ContainsKey(reqID))
                                    {
                                        try
                                        {
                                            byte[] bs = client.DownloadData(previewURL);
                                            PrintResult[reqID].PrintByteData = bs;
                                            // The entry's PreviewURL is used as the local path
                                            // where the downloaded preview is saved.
                                            File.WriteAllBytes(PrintResult[reqID].PreviewURL, bs);
                                            PrintResult[reqID].Status = status == "success" ? PrintStatus.PreviewSuccess : PrintStatus.PreviewFailed;
                                            // A successful reply with no preview URL leaves the
                                            // entry unchanged and does not advance
                                            // PrintPreviewIndex.
                                            PrintPreviewIndex++;
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed download or write still advances
                                            // PrintPreviewIndex, so each handled reply is counted
                                            // once, whether it succeeded or failed.
                                            PrintResult[reqID].Status = PrintStatus.PreviewFailed;
                                            PrintResult[reqID].Msg = ex.Message;
                                            PrintPreviewIndex++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any status other than "success" marks a known request as a failed
                        // preview.
                        lock (PrintResult)
                        {
                            if (PrintResult.ContainsKey(reqID))
                            {
                                PrintResult[reqID].Status = PrintStatus.PreviewFailed;
                                PrintPreviewIndex++;
                            }
                        }
                    }
                }
                #endregion

                #region 打印信息
                // Sent by the service later with the outcome of the physical print, and tracked
                // through PrintIndex rather than PrintPreviewIndex.
                if (result.Value<string>("cmd") == "notifyPrintResult")
                {
                    var reqID = result.Value<string>("requestID");
                    var taskStatus = result.Value<string>("taskStatus");
                    if (taskStatus == "printed")//已打印
                    {
                        lock (PrintResult)
                        {
                            // Only the first element of printStatus is read, so a task holding
                            // several documents records one shared outcome.
                            var printStatus = result["printStatus"] as JArray;
                            var status = printStatus[0].Value<string>("status");
                            var msg = printStatus[0].Value<string>("msg");
                            var detail = printStatus[0].Value<string>("detail");//如果 status 为 failure，此为打印未成功的具体信息。
                            if (PrintResult.ContainsKey(reqID))
                            {
                                PrintResult[reqID].Status = status == "success" ? PrintStatus.PrinterSuccessful : PrintStatus.PrinterFailure;
                                PrintResult[reqID].Msg = msg;
                                PrintResult[reqID].Detail = detail;
                                PrintIndex++;
                            }
                        }
                    }
                    else if (taskStatus == "failed")//打印失败
                    {
                        // Other taskStatus values leave the entry and PrintIndex unchanged.
                        lock (PrintResult)
                        {
                            if (PrintResult.ContainsKey(reqID))
                            {
                                PrintResult[reqID].Status = PrintStatus.PrinterFailure;
                                PrintIndex++;
                            }
                        }
                    }
                }
                #endregion
            }
        }

    }
}
