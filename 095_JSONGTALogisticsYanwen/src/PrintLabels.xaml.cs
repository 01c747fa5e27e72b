/*
 * Builds a PDF of shipping labels for a given set of ids and saves it where the user chooses.
 * Build_Click reads the invoice checkbox on the UI thread and runs GetBuildLable on a worker
 * thread through ThreadProxy. GetBuildLable requests one label per id from the remote service,
 * decodes each base64 reply and merges all of them into the chosen file. GetBuildLableCallback
 * then hides the progress bar and shows any error. The nested ViewModel has a second download
 * path: DownloadFile records the file name and label type, fetches the labels with GetLable on a
 * worker, retries on failure, writes the returned bytes to disk and ends the dialog.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// Interaction logic for PrintLabels.xaml
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Set as the DataContext in the constructor, so the window's bindings resolve against it.
        /// </summary>
        private readonly ViewModel _viewModel;
        /// <summary>
        /// Raw ids as passed in; GetBuildLable sends each entry unchanged in its own request.
        /// </summary>
        private String[] Ids;

        public PrintLabels(String[] numbers)
        {
            // An empty array is rejected with the same ArgumentNullException as null, so the
            // window never opens without ids.
            if (numbers == null || numbers.Length == 0)
            {
                throw new ArgumentNullException("numbers");
            }

            // DataContext is assigned before InitializeComponent, so bindings created while the
            // XAML loads already see the ViewModel.
            DataContext = _viewModel = new ViewModel(this, numbers);
            Ids = numbers;
            this.InitializeComponent();
        }

        /// <summary>
        /// 生成标签
        /// </summary>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            IsShowProgressBar = true;
            ProgressMessage = "正在生成打印标签……";
            // The checkbox is read here on the UI thread, and only its bool value reaches the
            // worker as printRemark.
            ThreadProxy.Execute(GetBuildLable, invoice.IsChecked.Value, GetBuildLableCallback);
        }

        /// <summary>
        /// 生成标签 
        /// </summary>
        private void GetBuildLable(bool printRemark)
        {
            try
            {
                // Without any stored account the method throws an error asking for credentials;
                // the callback shows that message.
                var yWTypeList = Helper.GetAccounts();
                if (yWTypeList == null || yWTypeList.Count == 0)
                {
                    throw new Exception("请输入账号密码!");
                }
                else
                {
                    // Every request in this method uses the first account marked IsOpen,
                    // regardless of the id.
                    YWType yWType = yWTypeList.FirstOrDefault(t => t.IsOpen);

                    // The company constant is quoted inside the format string, so it is emitted as
                    // literal text followed by a yyyyMMdd_HHmmss timestamp.
                    var dialog = new SaveFileDialog
                    {
                        Filter = "PDF文件|*.pdf",
                        FilterIndex = 0,
                        FileName = DateTime.Now.ToString($"'{LogisticsCompany.YANWEN}'yyyyMMdd_HHmmss"),
                    };

                    // If the dialog is cancelled, nothing is requested or written and the method
                    // returns normally.
                    if (dialog.ShowDialog() == true)
                    {
                        //批量发货生产标签
                        List<byte[]> fileByteList = new List<byte[]>();
                        foreach (string id in Ids)
                        {
                            // A new client is created for each id and disposed after that id's
                            // reply is read.
                            using (NewWebClient webClient = new NewWebClient(6000))
                            {
                                // InvoiceSign is "1" when the invoice box was checked and "0"
                                // otherwise; IdList carries a single id here.
                                var postData = new
                                {
                                    InvoiceSign = printRemark ? "1" : "0",
                                    IdList = id
                                };
                                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                                // The same serialized JSON goes both into building the URL and, on
                                // the next line, into the request body.
                                string url = Helper.GetUrL(yWType, "express.order.label.get", JsonConvert.SerializeObject(postData));
                                string data = Encoding.UTF8.GetString(webClient.UploadData(url, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(postData))));
                                JObject resultObj = JObject.Parse(data);
                                // Only a "code" of "0" counts as success. Any other code throws
                                // with the service's message, which stops the whole batch before
                                // JointBytes runs, so nothing reaches the chosen file.
                                if (resultObj.Value<string>("code").Equals("0"))
                                {
                                    String Base64String = resultObj.Value<JObject>("data").Value<string>("base64String");
                                    fileByteList.Add(Convert.FromBase64String(Base64String));
                                }
                                else
                                {
                                    throw new Exception(resultObj.Value<string>("message"));
                                }
                            }
                        }
                        // Label bytes stay in fileByteList in the same order as Ids, and are
                        // handed to JointBytes in that order.
                        String FileName = dialog.FileName;
                        //合并多个base64流
                        LogisticsClientHelper.JointBytes(fileByteList, FileName);
                        // The user is asked whether to open the file only when the path is not
                        // blank.
                        if (!string.IsNullOrWhiteSpace(FileName) && UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)"))
                        {
                            ProcessHelper.OpenFile(FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is carried over, so GetBuildLableCallback shows the service or
                // validation text rather than the exception type.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Produces one JSON body covering every id; for example, Ids {"A","B"} with the box
        /// checked gives InvoiceSign "1" and IdList "A,B".
        /// </summary>
        private string GetPrintJsoData()
        {
            return JsonConvert.SerializeObject(new
            {
                InvoiceSign = invoice.IsChecked.Value ? "1" : "0",
                IdList = String.Join(",", Ids)
            });
        }

        /// <summary>
        /// Runs after the worker finishes. It always hides the progress bar first, then either
        /// shows the error message or, when a result object exists, ends the dialog.
        /// </summary>
        private void GetBuildLableCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
            }
            else
            {
                if (obj.Result != null)
                {
                    DialogResult = true;
                }
            }
        }

        #region ViewModel
        /// <summary>
        /// Holds the state of one label download: the target file, the label type, an in-progress
        /// flag and a retry counter.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Window whose DialogResult is set once a file has been written.
            /// </summary>
            private PrintLabels _owner;
            private String[] _numberList;
            private WebClient _webClient;
            [field: NonSerializedAttribute()]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// True from the moment DownloadFile starts until an error ends the attempt.
            /// </summary>
            private bool _isDownloading;
            /// <summary>
            /// Counts attempts; it starts at 1 and a failure retries only while it is below 3, so
            /// at most three requests are made.
            /// </summary>
            private int _retryCount;
            #region COnstructors

            public ViewModel(PrintLabels owner, string[] numberList)
            {
                _numberList = numberList;
                _owner = owner;
            }

            #endregion

            #region Events

            /// <summary>
            /// Explicit accessors route handlers into _propertyChanged, whose field is marked
            /// NonSerialized so that subscribers are not serialized with the model.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            /// <summary>
            /// Raises the event only when something is subscribed.
            /// </summary>
            protected virtual void OnPropertyChanged(String propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion
            #region Properties

            /// <summary>
            /// The setter notifies only on an actual change, and only this class can change the
            /// value.
            /// </summary>
            public Boolean IsDownloading
            {
                get
                {
                    return _isDownloading;
                }
                private set
                {
                    if (_isDownloading != value)
                    {
                        _isDownloading = value;
                        OnPropertyChanged("IsDownloading");
                    }
                }
            }

            public String FileName
            {
                get;
                private set;
            }

            public String LabelType
            {
                get;
                private set;
            }

            #endregion
            #region Methods

            public void DownloadFile(String fileName, String labelType)
            {
                // A call made while a download is running returns silently instead of starting a
                // parallel one.
                if (IsDownloading)
                {
                    return;
                }

                if (String.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException("fileName");
                }

                if (String.IsNullOrEmpty(labelType))
                {
                    throw new ArgumentNullException("labelType");
                }

                IsDownloading = true;
                FileName = fileName;
                LabelType = labelType;
                // The first attempt counts as 1; the retry checks in the callbacks depend on this
                // reset.
                _retryCount = 1;
                DownloadFile();
            }

            private void DownloadFile()
            {
                // Any previous _webClient is detached and released before each new attempt.
                DisposeWebClient();
                ThreadProxy.Execute<byte[]>(GetLable, GetLableCallback);
            }

            /// <summary>
            /// For example, if all three attempts fail, the counter goes 1→2 (retry), 2→3 (retry),
            /// and at 3 the error is shown and IsDownloading is cleared.
            /// </summary>
            private void GetLableCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    if (_retryCount < 3)
                    {
                        _retryCount++;
                        DownloadFile();
                    }
                    else
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                        IsDownloading = false;
                    }
                }
                else
                {
                    byte[] data = obj.Result as byte[];
                    // An empty or non-byte result is reported to the user and nothing is written.
                    if (data == null || data.Length == 0)
                    {
                        MessageBoxHelper.ShowDialogMessage("返回pdf文件流为空！请联系客服");
                        return;
                    }

                    try
                    {
                        // Overwrites any existing file at FileName.
                        System.IO.File.WriteAllBytes(FileName, data);
                        if (MessageBoxHelper.ConfirmYesNo(Lang.IsOpenFileName))
                        {
                            ProcessHelper.OpenFile(FileName);
                        }
                        // Setting the owner's DialogResult ends the dialog after the file is
                        // saved.
                        _owner.DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        IsDownloading = false;
                        // Detects a locked target file by matching the platform's localized
                        // message text inside the exception string.
                        if (ex.ToString().Contains("正由另一进程使用"))
                        {
                            MessageBoxHelper.ShowDialogMessage(String.Format("目标文件{0}已存在并打开，请先关闭原pdf文件再重试！", FileName));
                        }
                        else
                        {
                            MessageBoxHelper.ShowDialogMessage(ex.ToString());
                        }
                    }
                }
            }

            /// <summary>
            /// Runs on the worker thread. Any exception thrown here becomes obj.Error in
            /// GetLableCallback and so triggers a retry.
            /// </summary>
            private byte[] GetLable()
            {
                using (var webClient = new WebClient())
                {
                    try
                    {
                        // Each entry has the form id-account. For example, "123456-34678" splits
                        // into id "123456" and account part "34678".
                        string[] numbers = new string[_numberList.Length];
                        string accountID = String.Empty;
                        //取Id
                        for (int i = 0; i < _numberList.Length; i++)
                        {
                            //填的格式：123456-34678  前面的表示Id后面表示账号的Id
                            string[] dataArray = _numberList[i].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            numbers[i] = dataArray[0];
                            if (dataArray.Length == 2)
                            {
                                // The account is taken only from the first entry, and only when
                                // that entry has two parts.
                                if (i == 0)
                                {
                                    accountID = dataArray[1];
                                }
                                // A later two-part entry whose text does not contain the first
                                // entry's account part aborts the request. Entries without a dash
                                // skip this check.
                                if (!_numberList[i].Contains(accountID))
                                {
                                    throw new Exception("不同账号提交的订单不能一起打印!");
                                }
                            }
                        };
                        ObservableCollection<YWType> yWTypeList = Helper.GetAccounts();
                        if (yWTypeList == null || yWTypeList.Count == 0)
                        {
                            throw new Exception("请输入账号密码!");
                        }
                        // Looks for an account whose name equals the parsed account part, and
                        // otherwise falls back to the first open account.
                        YWType yWType = yWTypeList.FirstOrDefault(t => t.AccountName == accountID);
                        if (yWType == null)
                        {
                            yWType = yWTypeList.FirstOrDefault(t => t.IsOpen);
                        }

                        webClient.Headers[HttpRequestHeader.Accept] = "application/xml";
                        webClient.Headers[HttpRequestHeader.Authorization] = "basic " + yWType.AccountPwd;
                        webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";

                        // For example, LabelType "A4" gives
                        // {service}/Users/{AccountName}/Expresses/A4Label.
                        var uri = new Uri(String.Format("{0}/Users/{1}/Expresses/{2}Label",
                            Helper.GetServiceUri(),
                            yWType.AccountName,
                            LabelType));
                        // The ids are sent comma-joined inside a single string element, e.g.
                        // <string>123456,223344</string>.
                        var data = System.Text.Encoding.UTF8.GetBytes(String.Format("<string>{0}</string>", String.Join(",", numbers)));

                        return webClient.UploadData(uri, data);
                    }
                    catch (WebException ex)
                    {
                        // The error response body is parsed as XML, and only its ReasonMessage
                        // text is rethrown for the callback to show.
                        using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            String result = reader.ReadToEnd();
                            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                            xmlDoc.LoadXml(result);
                            throw new Exception(xmlDoc.GetElementInnerText("ReasonMessage"));
                        }
                    }
                }
            }

            /// <summary>
            /// Detaches the completion handler, cancels a busy transfer and disposes the client.
            /// Any exception during cleanup is swallowed, so a retry can always proceed.
            /// </summary>
            public void DisposeWebClient()
            {
                try
                {
                    if (_webClient != null)
                    {
                        _webClient.UploadDataCompleted -= _webClient_UploadDataCompleted;
                        if (_webClient.IsBusy)
                            _webClient.CancelAsync();
                        _webClient.Dispose();
                    }
                }
                catch
                {
                }
            }

            private void _webClient_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
            {
                try
                {
                    // Ignores cancelled uploads and any completion whose UserState is not the
                    // current _webClient.
                    if (!e.Cancelled && e.UserState == _webClient)
                    {
                        if (e.Error == null)
                        {
                            // The file is written only when the received byte count equals the
                            // Content-Length header; a shorter body triggers another attempt.
                            if (Int64.Parse(_webClient.ResponseHeaders[HttpResponseHeader.ContentLength]) == e.Result.Length)
                            {
                                System.IO.File.WriteAllBytes(FileName, e.Result);
                                if (MessageBoxHelper.ConfirmYesNo(Lang.IsOpenFileName))
                                {
                                    ProcessHelper.OpenFile(FileName);
                                }
                                _owner.DialogResult = true;
                            }
                            else
                            {
                                // A length mismatch is retried while fewer than three attempts
                                // have been made.
                                if (_retryCount < 3)
                                {
                                    _retryCount++;
                                    DownloadFile();
                                }
                            }
                        }
                        else
                        {
                            if (_retryCount < 3)
                            {
                                _retryCount++;
                                DownloadFile();
                            }
                            else
                            {
                                MessageBoxHelper.ShowDialogMessage(e.Error.Message);
                                IsDownloading = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                    IsDownloading = false;
                }
            }
            #endregion
        }
        #endregion
    }
}
