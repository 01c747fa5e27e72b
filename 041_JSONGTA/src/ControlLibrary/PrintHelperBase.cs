/*
 * Base for report printing. A subclass supplies the report data through BuilderDatas, and Start
 * turns that data into a DataSet in the background through ThreadProxy. Callback then opens a
 * maximized modal preview window owned by the caller's window, with menu items for sender, shop
 * and declaration settings. The shop and sender report parameters are set before the preview loads
 * the report file. After the preview closes, or after an error message, the optional callback from
 * the constructor runs.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.DataTableConverter;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using JSON.GTA.Controls.Print;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    public abstract class PrintHelperBase
    {
        private readonly Window _ownerWindow;
        private readonly Action _callback; // 处理完回调用

        /// <summary>
        /// 报表文件名
        /// </summary>
        protected string ReportFile
        {
            get;
            private set;
        }

        /// <summary>
        /// 当前授权的店铺
        /// </summary>
        protected OnlineShop CurrentShop
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否已经根据店铺的授权类型获取了对应的报表文件（预览按钮是否可用）
        /// </summary>
        protected bool IsLicense
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Throws if the report path is blank or the file doesn't exist, or if the shop or owner
        /// window is null. The callback may be null.
        /// </summary>
        public PrintHelperBase(string reportFile, OnlineShop currentShop, Window ownerWindow, Action callback)
        {
            if (string.IsNullOrWhiteSpace(reportFile))
            {
                throw new ArgumentNullException("template");
            }

            if (!System.IO.File.Exists(reportFile))
            {
                throw new Exception(string.Format(Formats.ReportFileNotExist, reportFile));
            }

            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            if (ownerWindow == null)
            {
                throw new ArgumentNullException("ownerWindow");
            }

            this.ReportFile = reportFile;
            this.CurrentShop = currentShop;
            _ownerWindow = ownerWindow;
            _callback = callback;
        }

        /// <summary>
        /// 构造数据集
        /// </summary>
        /// <returns></returns>
        private DataSet BuilderDataSet()
        {
            return CreateDataSet(this.BuilderDatas());
        }

        #region 这些方法都需要在控件的UI线程中调用哦

        /// <summary>
        /// 开始生成报表文件
        /// </summary>
        public void Start()
        {
            // BuilderDataSet, and so the subclass's BuilderDatas, runs as ThreadProxy's work
            // delegate rather than directly inside Start. Its DataSet or error then reaches
            // Callback.
            ThreadProxy.Execute<DataSet>(this.BuilderDataSet, this.Callback);
        }

        private void Callback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                PrintPreview printPreview = new PrintPreview();
                BaseWindow printPreviewWindow = new BaseWindow()
                {
                    ShowInTaskbar = false,
                    Width = 800d,
                    Height = 600d,
                    WindowState = WindowState.Maximized,
                    Title = string.Format(Formats.PrintPreviewTitle, this.CurrentShop.Nickname),
                    Content = printPreview
                };

                // The preview asks through this event whether it may be used, and the answer comes
                // from IsLicense.
                printPreview.Authentication += new EventHandler<AuthenticationEventArgs>(PrintPreview_Authentication);

                printPreviewWindow.Owner = _ownerWindow;

                // 增加发件人设置按钮
                MenuItem senderSetterButton = new MenuItem() { };
                senderSetterButton.Header = Lang.SenderSetterHeader;
                senderSetterButton.Icon = new System.Windows.Controls.Image() { Source = _ownerWindow.TryFindResource("Images_Tool_People") as System.Windows.Media.ImageSource };
                // The preview is stored in Tag so senderSetter_Click can refresh that same
                // preview. The declaration button gets no Tag because its handler only needs the
                // window.
                senderSetterButton.Tag = printPreview;
                senderSetterButton.Click += new RoutedEventHandler(senderSetter_Click);
                printPreview.AddMenuItem(senderSetterButton);

                // 店铺设置按钮
                MenuItem shopSetterButton = new MenuItem() { };
                shopSetterButton.Header = Lang.ShopSetterHeader;
                shopSetterButton.Icon = new System.Windows.Controls.Image() { Source = _ownerWindow.TryFindResource("Images_Tool_Shop") as System.Windows.Media.ImageSource };
                shopSetterButton.Tag = printPreview;
                shopSetterButton.Click += new RoutedEventHandler(shopSetter_Click);
                printPreview.AddMenuItem(shopSetterButton);

                // 申报信息设置按钮
                MenuItem declareSetterButton = new MenuItem() { };
                declareSetterButton.Header = Lang.DeclareSetterHeder;
                declareSetterButton.Icon = new System.Windows.Controls.Image() { Source = _ownerWindow.TryFindResource("Images_Tool_Setting2") as System.Windows.Media.ImageSource };
                declareSetterButton.Click += new RoutedEventHandler(declareSetter_Click);
                printPreview.AddMenuItem(declareSetterButton);

                // Parameters are set before Initialize, so the report renders with shop and sender
                // values in place from the start.
                SetShopParameters(printPreview.SetParameterValue);
                SetSenderParameters(printPreview.SetParameterValue);
                printPreview.Initialize(this.ReportFile, obj.Result as DataSet);
                // ShowDialog blocks until the preview window closes, and only then is the preview
                // disposed.
                printPreviewWindow.ShowDialog();

                printPreview.Dispose();
                printPreview = null;
            }

            // This runs on both the error path and the success path, so the caller is notified
            // either way.
            if (_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// 设置申报信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void declareSetter_Click(object sender, RoutedEventArgs e)
        {
            bool? result = DeclareSetter.ShowDialog(Window.GetWindow((MenuItem)sender));

            // 申报信息可能会更改,当修改时，提示用户重新打开窗口，以便在渲染报表时能够重新生成申报名称这样的占位位置
            if (result == true)
            {
                MessageBoxHelper.ShowMessage(Lang.DeclareSetterModifiedReopenWindow);
            }
        }


        private void PrintPreview_Authentication(object sender, AuthenticationEventArgs e)
        {
            e.IsUsable = this.IsLicense;
        }

        /// <summary>
        /// 店铺设置弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shopSetter_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 发件人设置弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void senderSetter_Click(object sender, RoutedEventArgs e)
        {
            MenuItem senderSetter = (MenuItem)sender;
            // The sender parameters are re-read whatever the dialog returned. The preview is then
            // refreshed so changes to the default address show at once.
            SenderSetter.ShowDialog(Window.GetWindow(senderSetter));
            var printPreview = senderSetter.Tag as PrintPreview;
            SetSenderParameters(printPreview.SetParameterValue);
            printPreview.Refresh();
        }

        /// <summary>
        /// 设置店铺参数
        /// </summary>
        /// <param name="setParameterValue"></param>
        private void SetShopParameters(Action<string, object> setParameterValue)
        {
            setParameterValue("Shop", this.CurrentShop.Nickname);
        }

        /// <summary>
        /// 设置发件人参数
        /// </summary>
        /// <param name="setParameterValue"></param>
        private void SetSenderParameters(Action<string, object> setParameterValue)
        {
            // When the shop has no default address, only Name, Address, Fax, Mobile, Tel and
            // ZipCode are set to empty strings. Note that the ZipCode parameter takes its value
            // from the address's Zip field.
            Addresser addresser = AddresserBLL.EnsureInstance().GetShopDefaultAddress(this.CurrentShop);

            if (addresser != null)
            {
                setParameterValue("Name", addresser.Name);
                setParameterValue("Country", addresser.Country);
                setParameterValue("Province", addresser.Province);
                setParameterValue("City", addresser.City);
                setParameterValue("Street", addresser.Street);
                setParameterValue("Address", addresser.Address);
                setParameterValue("Fax", addresser.Fax);
                setParameterValue("Mobile", addresser.Mobile);
                setParameterValue("Tel", addresser.Tel);
                setParameterValue("ZipCode", addresser.Zip);
            }
            else
            {
                setParameterValue("Name", string.Empty);
                setParameterValue("Address", string.Empty);
                setParameterValue("Fax", string.Empty);
                setParameterValue("Mobile", string.Empty);
                setParameterValue("Tel", string.Empty);
                setParameterValue("ZipCode", string.Empty);
            }
        }

        /// <summary>
        /// 构造DataSet
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static DataSet CreateDataSet(params IBuilderItem[] datas)
        {
            // Public and static, so a DataSet can be built from builder items outside the preview
            // flow.
            return Builder.Create(datas);
        }
        #endregion

        /// <summary>
        /// 获取各种数据（区分出口和海外购）
        /// </summary>
        /// <returns></returns>
        protected abstract IBuilderItem[] BuilderDatas();
    }
}
