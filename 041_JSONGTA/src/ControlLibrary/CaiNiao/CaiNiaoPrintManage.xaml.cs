/*
 * Collects print options for a batch of orders, checks them, saves them as JSON, and queues a
 * CaiNiaoTaskInfo that prints the pending orders or writes them to a PDF. A private ViewModel is
 * the window's DataContext and holds the order list, the counts and every option. Its constructor
 * starts Init on a background thread: Init waits for the CNPrintClient process, loads the printer
 * list and restores the last saved options. OK_Click then copies the combo-box values and the
 * view-model flags into PrintSetting, persists them and clears the panel. Many view-model getters
 * are derived from Priew, where "true" means PDF output, and from IsPrint, so setters also notify
 * those dependent names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.CaiNiao;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System.IO;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace JSON.GTA.ControlLibrary.CaiNiao
{
    /// <summary>
    /// CaiNiaoPrintManage.xaml 的交互逻辑
    /// </summary>
    public partial class CaiNiaoPrintManage : BaseWindow
    {
        /// <summary>
        /// Serves as both this field and the DataContext, so bindings and the click handlers read
        /// and write the same instance; OK_Click, Clear and the marks dialog all work through it.
        /// </summary>
        private ViewModel _viewModel;

        /// <summary>
        /// 一个任务的所有打印任务完成
        /// </summary>
        public EventHandler<RunWorkerCompletedEventArgs> task_TaskCompleted;

        /// <summary>
        /// 任务过多时，显示列表窗体
        /// </summary>
        public CaiNiaoPrint caiNiaoPrint;
        /// <summary>
        /// InitializeComponent must run before the named controls are used. Setting the DataContext
        /// creates the ViewModel, which immediately starts loading printers and saved options in
        /// the background.
        /// </summary>
        public CaiNiaoPrintManage(int total, int printCount, string[] orderIds, List<CaiNiaoPrintOrder> caiNiaoPrints)
        {
            this.InitializeComponent();
            this.DataContext = this._viewModel = new ViewModel(total, printCount, orderIds, caiNiaoPrints);

            // The keys are the displayed captions and the values are the strings "false" and
            // "true". OK_Click copies the selected value into PrintSetting.Priew, and "true"
            // selects the PDF save path.
            this.printType.ItemsSource = new Dictionary<string, string>() { { "直接打印", "false" }, { "生成PDF文件", "true" } };
            // OK_Click reads SelectedValue back as a nullable CaiNiaoPrintTempl, so these enum
            // values are what the combo must hold for the cast to succeed.
            this.cmbPrintCaiNiaoTemplate.ItemsSource = new CaiNiaoPrintTempl[] { CaiNiaoPrintTempl.DesignA, CaiNiaoPrintTempl.DesignB, CaiNiaoPrintTempl.DesignC, CaiNiaoPrintTempl.DesignD, CaiNiaoPrintTempl.DesignE, CaiNiaoPrintTempl.Doctor };
            // The items are the PickingTemplate values offered here; None is not among them,
            // although Init handles a saved None.
            this.cmbpickingTemplate.ItemsSource = new PickingTemplate[] { PickingTemplate.ProductAndQuantity, PickingTemplate.ProductAndRemark, PickingTemplate.ProductAndInventory, PickingTemplate.Doctor };
            // Only the two merge modes are offered, which matches Init mapping any saved value
            // other than MergeBySeller to MergeByBuyer.
            this.printerMergeComboBox.ItemsSource = new CaiNiaoPrintMergeBy[] { CaiNiaoPrintMergeBy.MergeBySeller, CaiNiaoPrintMergeBy.MergeByBuyer };
            // These are the two sort orders offered for the picking details; the chosen one
            // reaches PrintSetting through the view model's SelectCaiNiaoOrderBy.
            this.printerorderComboBox.ItemsSource = new CaiNiaoOrderBy[] { CaiNiaoOrderBy.OrderByCreateTime, CaiNiaoOrderBy.OrderByProductLocation };
            // These are the three barcode choices offered; the chosen one reaches PrintSetting
            // through the view model's SelectCaiNiaoBarcode.
            this.printerBarcodeComboBox.ItemsSource = new CaiNiaoBarcode[] { CaiNiaoBarcode.Trade, CaiNiaoBarcode.Package, CaiNiaoBarcode.None };

            // Starts empty. The saved file only restores the view model, and OK_Click fills this
            // object from the controls and the view model just before queuing a task.
            this.PrintSetting = new CaiNiaoPrintSetting();
        }

        /// <summary>
        /// 用于打印重试时刷新数据
        /// </summary>
        /// <param name="total"></param>
        /// <param name="printCount"></param>
        /// <param name="orderIds"></param>
        /// <param name="caiNiaoPrints"></param>
        public void CaiNiaoPrintManages(int total, int printCount, string[] orderIds, List<CaiNiaoPrintOrder> caiNiaoPrints)
        {
            // Swaps in the new order list and counts without rerunning Init, so the printer list
            // and restored options from the first load stay in place.
            this._viewModel.NewViewModel(total, printCount, orderIds, caiNiaoPrints);
        }

        /// <summary>
        /// 获取云打印的配置信息
        /// </summary>
        /// <returns></returns>
        public CaiNiaoPrintSetting PrintSetting { get; private set; }

        /// <summary>
        /// Closes the window without queuing anything; tasks that are already queued are not
        /// touched here.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handed to each CaiNiaoTaskInfo as its completion callback. It does nothing when no
        /// handler is assigned; otherwise it forwards Marks as the sender, orderIds as the result,
        /// no error and cancelled set to false.
        /// </summary>
        public void Ontask_TaskCompleted(string[] orderIds, MemberMark[] Marks)
        {
            if (task_TaskCompleted != null)
            {
                task_TaskCompleted(Marks, new RunWorkerCompletedEventArgs(orderIds, null, false));
            }
        }

        /// <summary>
        /// Handed to each CaiNiaoTaskInfo as its close callback. The window closes first, so the
        /// confirmation appears after it is gone.
        /// </summary>
        public void CloseWin()
        {
            this.Close();
            // Any Priew value other than the exact string "false" leads to the prompt. The file
            // opened is the PdfPath chosen in OK_Click's save dialog.
            if (this.PrintSetting.Priew != "false" && MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))//询问是否打开
            {
                ProcessHelper.OpenFile(this.PrintSetting.PdfPath);
            }
        }

        /// <summary>
        /// Shows a fixed dialog telling the user that a print task is already running; nothing in
        /// this class calls it.
        /// </summary>
        public void ShowMessage()
        {
            MessageBoxHelper.ShowDialogMessage("有打印任务在进行，请关闭打印窗体后，在创建新打印任务!", null);
        }

        /// <summary>
        /// Checks run in this order: marks when SetTag is on, then a non-empty order list, then a
        /// chosen printer and output type. Only after all three pass are the settings saved and the
        /// task queued.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The marks test runs twice. The first failure opens the marks dialog; the second test
            // sees whatever that dialog left and aborts if still nothing is set.
            if (this._viewModel.SetTag)
            {
                if (!this._viewModel.Marks.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("需设置打印标记,才能打印");
                    this.SelectMarksShowDialog();
                }

                if (!this._viewModel.Marks.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("未设置打印标记");
                    return;
                }
            }

            // After a successful submission, Clear empties this list, so pressing OK again without
            // new data stops here.
            if (this._viewModel.CaiNiaoPrints.Count() == 0)
            {
                MessageBoxHelper.ShowMessage("当前所选订单已在打印任务中");
                return;
            }

            // Both the printer and the output type must be chosen. A SelectedValue that is not a
            // string counts as blank because the as-cast yields null.
            if (!string.IsNullOrWhiteSpace(this.printerComboBox.SelectedValue as string) && !string.IsNullOrWhiteSpace(this.printType.SelectedValue as string))
            {
                //获取云打印的配置信息
                this.PrintSetting.Printer = this.printerComboBox.SelectedValue as string;
                this.PrintSetting.Priew = this.printType.SelectedValue as string;
                // The as-cast to a nullable enum gives null when nothing is selected, so the ??
                // fallback supplies ProductAndQuantity; the next line falls back to DesignB the
                // same way.
                this.PrintSetting.PickingTemplate = this.cmbpickingTemplate.SelectedValue as PickingTemplate? ?? PickingTemplate.ProductAndQuantity;
                this.PrintSetting.PrintDetailFormat = this.cmbPrintCaiNiaoTemplate.SelectedValue as CaiNiaoPrintTempl? ?? CaiNiaoPrintTempl.DesignB;
                // The custom template text is taken straight from the text box, where insertText
                // builds it from keyword tokens.
                this.PrintSetting.TmplContent = this.txtTmplContent.Text;

                // These flags come from the view model, where bindings and Init keep them, rather
                // than from the controls.
                this.PrintSetting.IsPrintImage = this._viewModel.IsPrintImage;
                this.PrintSetting.PrintTrack = this._viewModel.PrintTrack;
                this.PrintSetting.PrintOrderId = this._viewModel.PrintOrderId;
                this.PrintSetting.SelectMergeBy = this._viewModel.SelectMergeType;
                this.PrintSetting.IsPrint = this._viewModel.IsPrint; //是否打印
                this.PrintSetting.SelectOrderBy = this._viewModel.SelectCaiNiaoOrderBy;
                this.PrintSetting.SelectBarcode = this._viewModel.SelectCaiNiaoBarcode;
                // Marks and SetTag are stored too, so Init can restore the marks selection the
                // next time the window opens.
                this.PrintSetting.Marks = this._viewModel.Marks;
                this.PrintSetting.SetTag = this._viewModel.SetTag;
                // The settings are written before the save dialog appears, so cancelling that
                // dialog still leaves these choices saved. Init reads a file of the same name from
                // AppUtility.SettingsPath.
                AppUtility.SaveForSetting("CaiNiaoSelectedPrints.txt", SerializeHelper.Serialize<CaiNiaoPrintSetting>(this.PrintSetting, SerializeType.Json));

                // Only the exact string "true" takes the PDF branch; any other value records a
                // direct print.
                if (this.PrintSetting.Priew == "true")//为预览则另存为pdf
                {
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.Filter = "PDF文件|*.pdf";
                    saveDialog.FilterIndex = 0;
                    // The quoted 'Ali_' is literal text, followed by the year, month, day, an
                    // underscore, then hour, minute and second, giving a new default name on every
                    // run.
                    saveDialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");

                    // ShowDialog returns a nullable bool, so only an explicit true counts as a
                    // chosen file; false and null both take the cancel branch.
                    if (saveDialog.ShowDialog() == true)
                    {
                        // Set only on the PDF branch; on a direct print PdfPath keeps whatever
                        // value PrintSetting already had.
                        PrintSetting.PdfPath = saveDialog.FileName;
                        FunctionRecord.Current.Record(GtaFunctions.CaiNiao_PdfPrint);
                    }
                    else
                    {
                        // Returning here leaves the orders' status unchanged and queues no task,
                        // although the settings file was already written above.
                        MessageBoxHelper.ShowMessage("请选择文件保存路径！");
                        return;
                    }
                }
                else
                {
                    FunctionRecord.Current.Record(GtaFunctions.CaiNiao_DirectPrint);
                }

                // Every order is marked Pending before the list is handed to the new task; the
                // next step then adds that task to CaiNiaoTaskInfos and clears the panel.
                foreach (CaiNiaoPrintOrder order in this._viewModel.CaiNiaoPrints)
                {
                    order.PrintStatus = PrintStatus.Pending;//等待打印
                }

                //新增任务，不等待任务结果，
                this._viewModel.CaiNiaoTaskInfos.Add(new CaiNiaoTaskInfo(this._viewModel.CaiNiaoPrints, this.Ontask_TaskCompleted, PrintSetting.PdfPath, this.CloseWin));

                //清除界面之前老面板信息
                this._viewModel.Clear();
            }
            else
            {
                // Reached when either required combo box is blank; no settings are saved and no
                // task is queued.
                MessageBoxHelper.ShowMessage("请选择下拉框中的打印机选项值");
            }
        }

        private void CopyOrderIds_Click(object sender, RoutedEventArgs e)
        {
            // Joins the unprintable order ids with commas, for example {"A1","B2"} becomes
            // "A1,B2". After Clear, NotPrintIds is an empty array, so the result is blank.
            string ids = string.Join(",", this._viewModel.NotPrintIds);
            // A blank id list and a failed clipboard write both fall to the same "no unprintable
            // orders" message.
            if (!string.IsNullOrWhiteSpace(ids) && ClipboardUtility.SetText(ids))
            {
                MessageBoxHelper.ShowMessage("复制成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有不支持打印的订单号");
            }
        }

        /// <summary>
        /// 插入文本
        /// </summary>
        /// <param name="value"></param>
        private void insertText(string value)
        {
            //避免重复添加
            if (!this.txtTmplContent.Text.Contains(value))
            {
                // The Contains guard above means each token can appear at most once. Otherwise the
                // token goes in at the caret: with text "AB", caret 1 and value "X", the result is
                // "AXB" and the caret moves to 2.
                String str = this.txtTmplContent.Text;
                int index = this.txtTmplContent.SelectionStart;
                String text = value;
                str = str.Insert(index, text);
                this.txtTmplContent.Text = str;
                // Moving the caret past the inserted token lets consecutive button clicks append
                // tokens in order.
                this.txtTmplContent.SelectionStart = index + text.Length;
                this.txtTmplContent.Focus();
                // Copies the whole template text into the customization control so the two stay
                // the same.
                this.customization.Text = str;
            }
        }

        private void ProductID_Click(object sender, RoutedEventArgs e)
        {
            // Each of these handlers inserts one keyword token at the caret through insertText, so
            // the duplicate rule applies to all of them.
            this.insertText(Keywords.ProductID);
        }

        private void ProductSku_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductSku);
        }

        private void ProductAttr_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductAttr);
        }

        private void ProductQuantity_Click(object sender, RoutedEventArgs e)
        {
            // Inserts the quantity token and then the unit token. The unit is skipped if it is
            // already somewhere in the text, because of the Contains guard.
            this.insertText(Keywords.ProductQuantity);
            this.insertText(Keywords.ProductUnit);
        }

        private void ProductUnit_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductUnit);
        }

        private void ProductRemark_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductRemark);
        }

        private void InventoryPositions_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.InventoryPositions);
        }

        private void InventoryName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.InventoryName);
        }

        private void ProductName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductName);
        }

        private void TradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.TradeNameCN);
        }

        private void TradeNameEN_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.TradeNameEN);
        }
        private void ProductUnitPrice_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.ProductUnitPrice);
        }
        private void SendLogistics_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(Keywords.SendLogistics);
        }
        private void PrintLabelTime_Click(object sender, RoutedEventArgs e)
        {
            insertText(Keywords.PrintLabelTime);
        }
        private void StoreName_Click(object sender, RoutedEventArgs e)
        {
            insertText(Keywords.StoreName);
        }
        private void OrderMemo_Click(object sender, RoutedEventArgs e)
        {
            insertText(Keywords.OrderMemo);
        }
        private void OrderID_Click(object sender, RoutedEventArgs e)
        {
            insertText(Keywords.OrderID);
        }
        private void OpenCourse_Click(object sender, RoutedEventArgs e)
        {

            // Opens a fixed help page in the browser through WebUtility.
            WebUtility.OpenUrl("http://w3.vendor.example/dealInner.aspx?sys=1&id=102417");

        }

        private void details_Click(object sender, RoutedEventArgs e)
        {
            // Each task row's hyperlink carries its CaiNiaoTaskInfo in Tag, and that object is the
            // only input the detail window receives.
            Hyperlink hyperlink = sender as Hyperlink;
            caiNiaoPrint = new CaiNiaoPrint(hyperlink.Tag as CaiNiaoTaskInfo);
            caiNiaoPrint.Show();
        }


        /// <summary>
        /// Takes the CaiNiaoTaskInfo from the row hyperlink's Tag and asks that task to cancel;
        /// this handler changes nothing else.
        /// </summary>
        private void cancels_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            CaiNiaoTaskInfo task = hyperlink.Tag as CaiNiaoTaskInfo;
            task.Cancel();
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            this.SelectMarksShowDialog();
        }

        /// <summary>
        /// The current marks are passed in as the preselection. Only a true dialog result replaces
        /// Marks, so cancelling keeps the old selection, and a new assignment also refreshes
        /// MarksText.
        /// </summary>
        public void SelectMarksShowDialog()
        {
            SelectMarks sem = new SelectMarks(true, false, this._viewModel.Marks, "打印后标记后", null);
            bool? result = sem.ShowDialog();
            if (result == true)
            {
                this._viewModel.Marks = sem.GetSelectedMarks();
            }
        }

        /// <summary>
        /// Runs after the click has already toggled the box. A checked box with no marks offers the
        /// dialog; if there are still no marks afterwards, the box is forced back to unchecked, so
        /// it can only stay on while marks exist.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            //如果选中，并且没有选择标记，提示要不要设置
            if (check.IsChecked == true && !this._viewModel.Marks.IsEmptyAndGreaterThanZero() && MessageBoxHelper.ConfirmYesNo("当前未设置标记，是否设置？"))
            {
                this.SelectMarksShowDialog();
            }

            //如果选中，还是没有选择，则取消
            if (!this._viewModel.Marks.IsEmptyAndGreaterThanZero())
            {
                check.IsChecked = false;
            }
        }

        /// <summary>
        /// Uses the PdfPath stored on that row's task rather than this window's PrintSetting. A
        /// blank path means a direct print, so no prompt appears.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            CaiNiaoTaskInfo task = hyperlink.Tag as CaiNiaoTaskInfo;
            if (!string.IsNullOrWhiteSpace(task.Setting.PdfPath) && UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)")) //询问是否打开
            {
                ProcessHelper.OpenFile(task.Setting.PdfPath);
            }
        }

        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void OrderType_Click(object sender, RoutedEventArgs e)
        {
            // Inserts the order-type token at the caret, with the same duplicate rule as the other
            // keyword buttons.
            this.insertText(Keywords.OrderType);
        }

        private void IsPrintOrderRemark_Click(object sender, RoutedEventArgs e)
        {
            // Inserts the local-remark token, not a separate remark flag; IsPrintOrderRemark on
            // the view model is not touched here.
            this.insertText(Keywords.LocalRemark);
        }

        /// <summary>
        /// Every setter compares the new value with the stored one and raises PropertyChanged only
        /// on a real change. Computed getters depend on Priew, IsPrint, PickingTemplate and
        /// PrintDetailFormat, so those setters also notify the dependent names.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 属性变更通知事件
            /// </summary>
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 属性变更通知事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                // Custom accessors keep the subscriber list in the private delegate field so that
                // OnPropertyChanged can invoke it directly.
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }
            /// <summary>
            /// 引发属性变更事件
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // With no subscribers the delegate is null and nothing is raised.
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Captured once when the view model is created; nothing in this class updates it
            /// afterwards.
            /// </summary>
            DateTime _currentTime = DateTime.Now;
            public DateTime CurrentTime
            {
                get { return _currentTime; }
                set
                {
                    if (this._currentTime != value)
                    {
                        this._currentTime = value;
                        OnPropertyChanged("CurrentTime");
                    }
                }
            }

            /// <summary>
            /// 立即打印的列表
            /// </summary>
            private List<CaiNiaoPrintOrder> _caiNiaoPrints;

            /// <summary>
            /// 立即打印的列表
            /// </summary>
            public List<CaiNiaoPrintOrder> CaiNiaoPrints
            {
                // Change detection uses reference equality, so clearing or editing the list in
                // place raises no CaiNiaoPrints notification.
                get { return this._caiNiaoPrints; }
                set
                {
                    if (this._caiNiaoPrints != value)
                    {
                        this._caiNiaoPrints = value;
                        this.OnPropertyChanged("CaiNiaoPrints");
                    }
                }
            }

            /// <summary>
            /// 清除打印订单
            /// </summary>
            public void Clear()
            {
                // Empties the current list in place, resets the three counts to 0 and sets
                // NotPrintIds to a new empty array. This is why a second OK stops at the
                // empty-list check and Copy reports no ids.
                this.CaiNiaoPrints.Clear();
                this.TotalCount = 0;
                this.PrintCount = 0;
                this.NotPrintCount = 0;
                this.NotPrintIds = new string[0];
            }

            /// <summary>
            /// 新数据
            /// </summary>
            /// <param name="total"></param>
            /// <param name="printCount"></param>
            /// <param name="orderIds"></param>
            /// <param name="caiNiaoPrints"></param>
            internal void NewViewModel(int total, int printCount, string[] orderIds, List<CaiNiaoPrintOrder> caiNiaoPrints)
            {
                // Refreshes the same fields as the constructor but does not rerun Init. orderIds
                // must not be null, because its Length is read directly.
                this.CaiNiaoPrints = caiNiaoPrints;
                this.TotalCount = total;
                this.PrintCount = printCount;
                this.NotPrintCount = orderIds.Length;
                this.NotPrintIds = orderIds;
            }

            /// <summary>
            /// 预览
            /// </summary>
            private string _priew = "false";
            /// <summary>
            /// 是否打印
            /// </summary>
            private bool _IsPrint = true;

            /// <summary>
            /// 自定义打印模块
            /// </summary>
            private string _tmplContent = string.Empty;
            /// <summary>
            /// 打印任务集合
            /// </summary>
            private System.Collections.ObjectModel.ObservableCollection<CaiNiaoTaskInfo> _caiNiaoTaskInfos=new ObservableCollection<CaiNiaoTaskInfo>();
            /// <summary>
            /// 是否设置标记
            /// </summary>
            private bool _setTag = true;
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="total"></param>
            /// <param name="printCount"></param>
            /// <param name="orderIds"></param>
            /// <param name="caiNiaoPrints"></param>
            public ViewModel(int total, int printCount, string[] orderIds, List<CaiNiaoPrintOrder> caiNiaoPrints)
            {
                // The counts and order data are set synchronously, so bindings see them before the
                // background load finishes.
                this.CaiNiaoPrints = caiNiaoPrints;
                this.TotalCount = total;
                this.PrintCount = printCount;
                this.NotPrintCount = orderIds.Length;
                this.NotPrintIds = orderIds;

                // IsWaiting is raised before the background work starts and is cleared only by
                // DefaultCallBack, which ThreadProxy calls once Init ends.
                this.IsWaiting = true;
                ThreadProxy.Execute(this.Init, this.DefaultCallBack);
            }

            /// <summary>
            /// 回执
            /// </summary>
            /// <param name="result"></param>
            private void DefaultCallBack(ThreadProxyCallbackResult result)
            {
                // Clears the waiting state and message whether Init succeeded or failed; an
                // exception from Init is shown only by its message.
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }

            /// <summary>
            /// Runs on the ThreadProxy worker. If no process named CNPrintClient is running, it
            /// shows a message and sleeps 6000 ms before asking for printers, but it never starts
            /// or checks that process again.
            /// </summary>
            public void Init()
            {
                Process[] ps = Process.GetProcesses();
                if (!ps.Contains(m => m.ProcessName == "CNPrintClient"))
                {
                    this.WaitMessage = "正在启动云打印，请稍后...";
                    Thread.Sleep(6000);
                }
                // Replaces Datas with a new collection rather than filling the old one, so the
                // reference change raises the Datas notification.
                this.Datas = new ObservableCollection<string>(this.GetPrints());

                //获取先前的设置
                CaiNiaoPrintSetting lastSetting = null;
                try
                {
                    // Any failure to read or parse the saved file is swallowed, so lastSetting
                    // stays null and all options keep their field defaults.
                    lastSetting = SerializeHelper.Deserialize<CaiNiaoPrintSetting>(Path.Combine(AppUtility.SettingsPath, "CaiNiaoSelectedPrints.txt"), SerializeType.Json);
                }
                catch { }
                if (lastSetting != null)
                {
                    this.Printer = lastSetting.Printer;
                    this.Priew = lastSetting.Priew;
                    this.PdfGenerationType = lastSetting.PdfGenerationType;
                    this.IsMergeProduct = lastSetting.IsMergeProduct;
                    this.PickingTemplate = lastSetting.PickingTemplate;
                    // A saved PickingTemplate of None sets IsPrint to false, and the next line
                    // then assigns the saved IsPrint value.
                    if (this.PickingTemplate == PickingTemplate.None)
                    {
                        this.IsPrint = false;
                    }
                    this.IsPrint = lastSetting.IsPrint; //是否打印
                    this.IsPrintDetail = lastSetting.IsPrintDetail;
                    this.PrintDetailFormat = lastSetting.PrintDetailFormat;
                    this.TmplContent = lastSetting.TmplContent;
                    this.IsPrintImage = lastSetting.IsPrintImage;
                    this.PrintTrack = lastSetting.PrintTrack;
                    this.PrintOrderId = lastSetting.PrintOrderId;
                    this.SelectCaiNiaoOrderBy = lastSetting.SelectOrderBy;
                    this.SelectCaiNiaoBarcode = lastSetting.SelectBarcode;

                    // Assigning Marks also recomputes MarksText through the Marks setter.
                    this.Marks = lastSetting.Marks;
                    this.SetTag = lastSetting.SetTag;

                    // Only MergeBySeller is restored as saved; every other stored value, including
                    // an unset default, becomes MergeByBuyer.
                    if (lastSetting.SelectMergeBy == CaiNiaoPrintMergeBy.MergeBySeller)
                    {
                        this.SelectMergeType = lastSetting.SelectMergeBy;
                    }
                    else
                    {
                        this.SelectMergeType = CaiNiaoPrintMergeBy.MergeByBuyer;
                    }

                }

            }

            /// <summary>
            /// 订单总数
            /// </summary>
            private int _totalCount;
            /// <summary>
            /// 订单总数
            /// </summary>
            public int TotalCount
            {
                get { return this._totalCount; }
                set
                {
                    if (this._totalCount != value)
                    {
                        this._totalCount = value;
                        this.OnPropertyChanged("TotalCount");
                    }
                }
            }
            /// <summary>
            /// 已打印数量
            /// </summary>
            private int _printCount;
            /// <summary>
            /// 已打印数量
            /// </summary>
            public int PrintCount
            {
                get { return this._printCount; }
                set
                {
                    if (this._printCount != value)
                    {
                        this._printCount = value;
                        this.OnPropertyChanged("PrintCount");
                    }
                }
            }
            /// <summary>
            /// 未打印数量
            /// </summary>
            private int _notPrintCount;
            /// <summary>
            /// 未打印数量
            /// </summary>
            public int NotPrintCount
            {
                get { return this._notPrintCount; }
                set
                {
                    if (this._notPrintCount != value)
                    {
                        this._notPrintCount = value;
                        this.OnPropertyChanged("NotPrintCount");
                    }
                }
            }
            /// <summary>
            /// 未打印订单号
            /// </summary>
            private string[] _notPrintIds;
            /// <summary>
            /// 未打印订单号
            /// </summary>
            public string[] NotPrintIds
            {
                get { return this._notPrintIds; }
                set
                {
                    if (this._notPrintIds != value)
                    {
                        this._notPrintIds = value;
                        this.OnPropertyChanged("NotPrintIds");
                    }
                }
            }
            /// <summary>
            /// 是否等待获取打印机列表
            /// </summary>
            private bool _isWaiting;
            /// <summary>
            /// 是否等待获取打印机列表
            /// </summary>
            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            /// <summary>
            /// 提示用户等待信息
            /// </summary>
            private string _waitMessge;
            /// <summary>
            /// 提示用户等待信息
            /// </summary>
            public string WaitMessage
            {
                get { return this._waitMessge; }
                set
                {
                    if (this._waitMessge != value)
                    {
                        this._waitMessge = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            /// <summary>
            /// 当前打印机
            /// </summary>
            private string _printer;

            /// <summary>
            /// 当前打印机
            /// </summary>
            public string Printer
            {
                get { return this._printer; }
                set
                {
                    if (this._printer != value)
                    {
                        this._printer = value;
                        this.OnPropertyChanged("Printer");
                    }
                }
            }
            /// <summary>
            /// 预览
            /// </summary>
            public string Priew
            {
                // Holds "false" or "true", as copied from the output-type combo box, with "false"
                // as the field's default.
                get { return this._priew; }
                set
                {
                    if (this._priew != value)
                    {
                        this._priew = value;
                        this.OnPropertyChanged("Priew");
                        // IsShowCaiNiaoPrint, IsEnabled, RowHeight, CustomRowHeight, PrintHeight
                        // and Height are all computed from Priew, so each is notified here for its
                        // binding to reread it.
                        this.OnPropertyChanged("IsShowCaiNiaoPrint");
                        this.OnPropertyChanged("IsEnabled");
                        this.OnPropertyChanged("RowHeight");
                        this.OnPropertyChanged("CustomRowHeight");
                        this.OnPropertyChanged("PrintHeight");
                        this.OnPropertyChanged("Height");
                    }
                }
            }

            /// <summary>
            /// 是否同一订单商品合并打印(商品打印格式专用)
            /// </summary>
            private bool _isMergeProduct;

            /// <summary>
            /// 是否同一订单商品合并打印(商品打印格式专用)
            /// </summary>
            public bool IsMergeProduct
            {
                get { return this._isMergeProduct; }
                set
                {
                    if (this._isMergeProduct != value)
                    {
                        this._isMergeProduct = value;
                        this.OnPropertyChanged("IsMergeProduct");
                    }
                }
            }

            /// <summary>
            /// PDF(生成方式)
            /// </summary>
            private PdfGenerationType _pdfGenerationType;

            /// <summary>
            /// PDF(生成方式)
            /// </summary>
            public PdfGenerationType PdfGenerationType
            {
                get { return this._pdfGenerationType; }
                set
                {
                    if (this._pdfGenerationType != value)
                    {
                        this._pdfGenerationType = value;
                        this.OnPropertyChanged("PdfGenerationType");
                    }
                }
            }

            /// <summary>
            /// IsEnabled
            /// </summary>
            private bool _isEnabled;

            /// <summary>
            /// IsEnabled
            /// </summary>
            public bool IsEnabled
            {
                get {
                    // Derived only from Priew and true just for "true", that is, PDF output. The
                    // stored _isEnabled value does not affect what the getter returns.
                    if (this.Priew != "true")
                    {
                        return false;
                    }
                    return true;
                }
                set
                {
                    if (this._isEnabled != value)
                    {
                        this._isEnabled = value;
                        this.OnPropertyChanged("IsEnabled");
                    }
                }
            }

            /// <summary>
            /// 是否打印菜鸟指定格式面单
            /// </summary>
            private bool _isShowCaiNiaoPrint;

            /// <summary>
            /// 是否打印菜鸟指定格式面单
            /// </summary>
            public bool IsShowCaiNiaoPrint
            {
                get {
                    // The inverse of IsEnabled: true for any Priew other than "true". The setter's
                    // stored value is not read by the getter.
                    if (this.Priew != "true")
                    {
                        return true;
                    }
                    return false;
                }
                set
                {
                    if (this._isShowCaiNiaoPrint != value)
                    {
                        this._isShowCaiNiaoPrint = value;
                        this.OnPropertyChanged("IsShowCaiNiaoPrint");
                    }
                }
            }

            /// <summary>
            /// 拣货单模式
            /// </summary>
            private PickingTemplate _pickingTemplate;

            /// <summary>
            /// 拣货单模式
            /// </summary>
            public PickingTemplate PickingTemplate
            {
                get { return this._pickingTemplate; }
                set
                {
                    if (this._pickingTemplate != value)
                    {
                        this._pickingTemplate = value;
                        this.OnPropertyChanged("PickingTemplate");
                        // RowHeight reads PickingTemplate, so it is re-notified here.
                        this.OnPropertyChanged("RowHeight");
                    }
                }
            }

            /// <summary>
            /// 是否打印订单明细
            /// </summary>
            private bool _isPrintDetail;

            /// <summary>
            /// 是否打印订单明细
            /// </summary>
            public bool IsPrintDetail
            {
                get { return this._isPrintDetail; }
                set
                {
                    if (this._isPrintDetail != value)
                    {
                        this._isPrintDetail = value;
                        this.OnPropertyChanged("IsPrintDetail");
                    }
                }
            }

            /// <summary>
            /// 定制设计面单
            /// </summary>
            private CaiNiaoPrintTempl _printDetailFormat;

            /// <summary>
            /// 定制设计面单
            /// </summary>
            public CaiNiaoPrintTempl PrintDetailFormat
            {
                get { return this._printDetailFormat; }
                set
                {
                    if (this._printDetailFormat != value)
                    {
                        this._printDetailFormat = value;
                        this.OnPropertyChanged("PrintDetailFormat");
                        // RowHeight reads PrintDetailFormat, so it is re-notified here.
                        this.OnPropertyChanged("RowHeight");
                    }
                }
            }

            /// <summary>
            /// RowHeight
            /// </summary>
            private int _rowHeight;

            /// <summary>
            /// RowHeight
            /// </summary>
            public int RowHeight
            {
                get {
                    // Two cases return 105. The first is direct print ("false") with the Doctor
                    // label format; the second is PDF ("true") with the Doctor picking template
                    // while IsPrint is on. For example, Priew "true" with PickingTemplate Doctor
                    // and IsPrint false returns 0.
                    if ((this.PrintDetailFormat == CaiNiaoPrintTempl.Doctor && this.Priew == "false") || (this.PickingTemplate == PickingTemplate.Doctor && this.Priew == "true" && this.IsPrint))
                    { return 105; }
                    return 0;
                }
                set
                {
                    if (this._rowHeight != value)
                    {
                        this._rowHeight = value;
                        this.OnPropertyChanged("RowHeight");
                    }
                }
            }

            /// <summary>
            /// CustomRowHeight
            /// </summary>
            private int _customRowHeight;

            /// <summary>
            /// CustomRowHeight
            /// </summary>
            public int CustomRowHeight
            {
                get {
                    // Returns 29 only for PDF output with IsPrint on; any other mix gives 0.
                    if (this.Priew == "true" && this.IsPrint)
                    {
                        return 29;
                    }
                    return 0;
                }
                set
                {
                    if (this._customRowHeight != value)
                    {
                        this._customRowHeight = value;
                        this.OnPropertyChanged("CustomRowHeight");
                    }
                }
            }
            /// <summary>
            /// Height
            /// </summary>
            private int _Height;

            /// <summary>
            /// Height
            /// </summary>
            public int Height
            {
                get {
                    // Depends only on Priew, giving 29 for "true" and 0 otherwise, which is why
                    // the IsPrint setter does not notify it.
                    if (this.Priew == "true")
                    {
                        return 29;
                    }
                    return 0;
                }
                set
                {
                    if (this._Height != value)
                    {
                        this._Height = value;
                        this.OnPropertyChanged("Height");
                    }
                }
            }
            /// <summary>
            /// 是否打印
            /// </summary>
            public bool IsPrint
            {
                get { return this._IsPrint; }
                set
                {
                    if (this._IsPrint != value)
                    {
                        // The IsPrint setter notifies PrintHeight, RowHeight and CustomRowHeight
                        // because each of their getters reads IsPrint.
                        this._IsPrint = value;
                        this.OnPropertyChanged("IsPrint");
                        this.OnPropertyChanged("PrintHeight");
                        this.OnPropertyChanged("RowHeight");
                        this.OnPropertyChanged("CustomRowHeight");
                    }
                }
            }

            /// <summary>
            /// PrintHeight
            /// </summary>
            private string _printHeight;

            /// <summary>
            /// PrintHeight
            /// </summary>
            public string PrintHeight
            {
                get
                {
                    // Returned as a string for the binding: "0" hides the section only for PDF
                    // output with IsPrint off; every other case gives "auto".
                    if (this.Priew == "true" && this.IsPrint == false)
                    {
                        return "0";
                    }
                    return "auto";
                }
                set
                {
                    if (this._printHeight != value)
                    {
                        this._printHeight = value;
                        this.OnPropertyChanged("PrintHeight");
                    }
                }
            }

            /// <summary>
            /// 自定义打印模块
            /// </summary>
            public string TmplContent
            {
                get { return this._tmplContent; }
                set
                {
                    if (this._tmplContent != value)
                    {
                        this._tmplContent = value;
                        this.OnPropertyChanged("TmplContent");
                    }
                }
            }
            /// <summary>
            /// 是否打印图片
            /// </summary>
            private bool _isPrintImage;

            /// <summary>
            /// 是否打印图片
            /// </summary>
            public bool IsPrintImage
            {
                get { return this._isPrintImage; }
                set
                {
                    if (this._isPrintImage != value)
                    {
                        this._isPrintImage = value;
                        this.OnPropertyChanged("IsPrintImage");
                    }
                }
            }

            /// <summary>
            /// 是否打印订单备注
            /// </summary>
            private bool _isPrintOrderRemark;

            /// <summary>
            /// 是否打印订单备注
            /// </summary>
            public bool IsPrintOrderRemark
            {
                get { return this._isPrintOrderRemark; }
                set
                {
                    if (this._isPrintOrderRemark != value)
                    {
                        this._isPrintOrderRemark = value;
                        this.OnPropertyChanged("IsPrintOrderRemark");
                    }
                }
            }
            /// <summary>
            /// 图片路径
            /// </summary>
            private string _imageUri;

            /// <summary>
            /// 图片路径
            /// </summary>
            public string ImageUri
            {
                get
                {
                    // Maps the picking template to an image under the program's
                    // ControlLibrary/CaiNiao/Images folder; for example ProductAndRemark gives
                    // ProductAndRemark.jpg there. Doctor, None and any other value give an empty
                    // string.
                    switch (this.PickingTemplate)
                    {
                        case PickingTemplate.ProductAndQuantity:
                            return Path.Combine(AppUtility.ExecPath, "ControlLibrary", "CaiNiao", "Images", "ProductAndQuantity.jpg");
                        case PickingTemplate.ProductAndInventory:
                            return Path.Combine(AppUtility.ExecPath, "ControlLibrary", "CaiNiao", "Images", "ProductAndInventory.jpg");
                        case PickingTemplate.ProductAndRemark:
                            return Path.Combine(AppUtility.ExecPath, "ControlLibrary", "CaiNiao", "Images", "ProductAndRemark.jpg");
                        case PickingTemplate.ProductAndQuantityAndMerge:
                            return Path.Combine(AppUtility.ExecPath, "ControlLibrary", "CaiNiao", "Images", "ProductAndQuantityAndMerge.jpg");
                        default:
                            return string.Empty;
                    }
                }
                set
                {
                    if (this._imageUri != value)
                    {
                        this._imageUri = value;
                        this.OnPropertyChanged("ImageUri");
                    }
                }
            }
          
            

            /// <summary>
            /// 当前云打印机
            /// </summary>
            private ObservableCollection<string> _datas;

            /// <summary>
            /// 当前云打印机
            /// </summary>
            public ObservableCollection<string> Datas
            {
                get { return this._datas; }
                set
                {
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            /// 打印模板
            /// </summary>
            private string[] _tmpls;
            /// <summary>
            /// 打印模板
            /// </summary>
            public string[] Tmpls
            {
                // A plain notifying property; nothing in this class assigns it.
                get { return this._tmpls; }
                set
                {
                    if (this._tmpls != value)
                    {
                        this._tmpls = value;
                        this.OnPropertyChanged("Tmpls");
                    }
                }
            }

            /// <summary>
            /// 快递单；是否需要打印快递单
            /// </summary>
            private bool _printTrack;

            /// <summary>
            /// 快递单；是否需要打印快递单
            /// </summary>
            public bool PrintTrack
            {
                get { return this._printTrack; }
                set
                {
                    if (this._printTrack != value)
                    {
                        this._printTrack = value;
                        this.OnPropertyChanged("PrintTrack");
                    }
                }
            }

            /// <summary>
            /// 订单编码；是否需要打印订单编码
            /// </summary>
            private bool _printOrderId;

            /// <summary>
            /// 订单编码；是否需要打印订单编码
            /// </summary>
            public bool PrintOrderId
            {
                get { return this._printOrderId; }
                set
                {
                    if (this._printOrderId != value)
                    {
                        this._printOrderId = value;
                        this.OnPropertyChanged("PrintOrderId");
                    }
                }
            }

            /// <summary>
            /// 子单合并方式
            /// </summary>
            private CaiNiaoPrintMergeBy _selectMergeType;

            /// <summary>
            /// 子单合并方式
            /// </summary>
            public CaiNiaoPrintMergeBy SelectMergeType
            {
                get { return this._selectMergeType; }
                set
                {
                    if (this._selectMergeType != value)
                    {
                        this._selectMergeType = value;
                        this.OnPropertyChanged("SelectMergeType");
                    }
                }
            }

            /// <summary>
            /// 拣货明细排序方式 
            /// </summary>
            private CaiNiaoOrderBy _selectCaiNiaoOrderBy;

            /// <summary>
            /// 拣货明细排序方式 
            /// </summary>
            public CaiNiaoOrderBy SelectCaiNiaoOrderBy
            {
                get { return this._selectCaiNiaoOrderBy; }
                set
                {
                    if (this._selectCaiNiaoOrderBy != value)
                    {
                        this._selectCaiNiaoOrderBy = value;
                        this.OnPropertyChanged("SelectCaiNiaoOrderBy");
                    }
                }
            }
            /// <summary>
            /// 条码方式
            /// </summary>
            private CaiNiaoBarcode _selectCaiNiaoBarcode;

            /// <summary>
            /// 条码方式
            /// </summary>
            public CaiNiaoBarcode SelectCaiNiaoBarcode
            {
                get { return this._selectCaiNiaoBarcode; }
                set
                {
                    if (this._selectCaiNiaoBarcode != value)
                    {
                        this._selectCaiNiaoBarcode = value;
                        this.OnPropertyChanged("SelectCaiNiaoBarcode");
                    }
                }
            }

            /// <summary>
            /// 打印任务集合
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<CaiNiaoTaskInfo> CaiNiaoTaskInfos
            {
                get
                {
                    return this._caiNiaoTaskInfos;
                }
                set
                {
                    if (this._caiNiaoTaskInfos != value)
                    {
                        this._caiNiaoTaskInfos = value;
                        this.OnPropertyChanged("CaiNiaoTaskInfos");
                    }
                }
            }
            /// <summary>
            /// 标记文本
            /// </summary>
            private string _marksText;
            /// <summary>
            /// 标记文本
            /// </summary>
            public string MarksText
            {
                get { return this._marksText; }
                set
                {
                    if (this._marksText != value)
                    {
                        this._marksText = value;
                        this.OnPropertyChanged("MarksText");
                    }
                }
            }
            /// <summary>
            /// 选择的标记集合
            /// </summary>
            private MemberMark[] _marks;
            /// <summary>
            /// 选择的标记集合
            /// </summary>
            public MemberMark[] Marks
            {
                get { return this._marks; }
                set
                {
                    if (this._marks != value)
                    {
                        // MarksText is rebuilt from the new marks. When IsEmptyAndGreaterThanZero
                        // holds, the titles are joined with commas, for example titles "Red" and
                        // "Blue" give "Red,Blue"; otherwise the text becomes empty.
                        this._marks = value;
                        this.OnPropertyChanged("Marks");
                        if (Marks.IsEmptyAndGreaterThanZero())
                        {
                            this.MarksText = string.Join(",", Marks.Select(o => o.Title));
                        }
                        else
                        {
                            this.MarksText = string.Empty;
                        }
                    }
                }
            }
            /// <summary>
            /// 是否设置标记
            /// </summary>
            public bool SetTag
            {
                // Defaults to true, which makes OK_Click demand marks until the user turns it off
                // or a saved setting restores false.
                get { return this._setTag; }
                set
                {
                    if (this._setTag != value)
                    {
                        this._setTag = value;
                        this.OnPropertyChanged("SetTag");
                    }
                }
            }
            /// <summary>
            /// 获取打印机信息
            /// </summary>
            /// <returns></returns>
            public List<String> GetPrints()
            {
                // Called from Init on the background thread, so any exception it throws reaches
                // DefaultCallBack as the result's error.
                return CaiNiaoBLL.CreateInstance().GetPrinters();
            }
        }
    }
}
