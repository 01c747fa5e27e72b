/*
 * A WPF dialog where the user sets delivery, message and mark options, a submit order and a
 * message template, then saves them as JSON to a settings file. On Loaded, ThreadProxy.Execute
 * runs LoadTemplates and passes its array to LoadCallback. The callback fills the view model, may
 * offer a one-time upload of local .dat template files, and then restores the saved choices from
 * the settings file. OK writes the view model back to that file; the nested ViewModel holds all
 * state shared by the bindings, the loader and the save.
 */
using JSON.GTA.Ali.Views.Message;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.Serialization;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OutInventoryConfig.xaml 的交互逻辑
    /// </summary>
    public partial class OutInventoryConfig : BaseWindow
    {
        /// <summary>
        /// The same instance is the DataContext and the object OK_Click serializes, so what the
        /// user binds is exactly what is saved.
        /// </summary>
        private ViewModel _viewModel;
        public OutInventoryConfig()
        {
            InitializeComponent();

            // The combo box lists every SubmitSort value.
            this.cmbSubmitSort.ItemsSource = Enum.GetValues(typeof(SubmitSort));

            this.DataContext = this._viewModel = new ViewModel();

            // Template loading waits until the window has loaded.
            this.Loaded += new RoutedEventHandler(OutInventoryConfig_Loaded);
        }
        void OutInventoryConfig_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(LoadTemplates, LoadCallback);
        }

        //点击OK
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A template is required only when the message option is checked.
            if (this._viewModel.IsMessage &&
                this._viewModel.CrrTemplateInfo == null)
            {
                MessageBoxHelper.ShowDialogMessage("当勾选留言的时候，请先选择留言模板");
                return;
            }
            // The property names written here are the keys LoadCallback reads back.
            var serialiaze = SerializeHelper.Serialize(this._viewModel, Utilities.SerializeType.Json);
            File.WriteAllText(GetConfigFile(), serialiaze);

            // Setting DialogResult closes the modal window with true.
            this.DialogResult = true;
        }

        private string GetConfigFile()
        {
            var fileName = "Ali.MultifunctionSubmitSmt";
            // The result is "<SettingsPath>\Ali.MultifunctionSubmitSmt.settings".
            return Path.Combine(this.GetConfigPath(), fileName + ".settings");
        }

        public string GetConfigPath()
        {
            // Combine with one argument returns that path unchanged. The folder is created on
            // demand so the write in OK_Click has a directory to land in.
            var path = System.IO.Path.Combine(AppUtility.SettingsPath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        //点击设置模板
        private void ConfigMessage_Click(object sender, RoutedEventArgs e)
        {
            // When the template editor closes, its callback reloads the list so new or edited
            // templates appear.
            MessageTemplate messageTemplate = new MessageTemplate(WindowCloseCallck) { Owner = this };
            messageTemplate.ShowDialog();
        }

        /// <summary>
        /// 窗体关闭回调用
        /// </summary>
        /// <param name="e"></param>
        private void WindowCloseCallck(JSON.GTA.Utilities.ThreadProxyCallbackResult e)
        {
            // On error the current template list stays as it is.
            if(e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            ThreadProxy.Execute(LoadTemplates,LoadCallback);
        }

        /// <summary>
        /// This starts true. config.txt can overwrite it, and it is cleared before the upload
        /// prompt, so each window shows that prompt at most once.
        /// </summary>
        bool isLoadUpload = true;
        public void LoadCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            // IsWait is cleared before the error check so the busy state ends on failure too.
            this._viewModel.IsWait = false;
            if(result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var templetes = result.Result as TemplateInfo[];
            this._viewModel.TemplateInfos = templetes;
            #region 当发一次消息都没有发的时候调用一次上传
            // A length of 1 or less means only the TemplateInfo.Empty entry that LoadTemplates
            // appends is present, so there are no real templates.
            if (templetes.Length <= 1 && isLoadUpload == true)
            {
                //缓存文件位置
                var path = Path.Combine(OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.TaoBao),
                        "config.txt");
                //检查文件是否存在
                if (!File.Exists(path))
                {
                    // On the first run the file is created with "false" but the flag stays true,
                    // so the prompt still shows once. Later windows read "false" and skip it.
                    using (StreamWriter streamWrite = new StreamWriter(path))
                    {
                        streamWrite.Write("false");
                    }
                }
                else
                {

                    using (StreamReader sr = new StreamReader(path))
                    {
                        //一次读取一行
                        var lineValue = sr.ReadLine();

                        // A blank line leaves the flag unchanged. An unparsable line turns it
                        // false, because TryParse writes false on failure.
                        if (!string.IsNullOrWhiteSpace(lineValue))
                        {
                            //转换为bool类型
                            bool.TryParse(lineValue, out isLoadUpload);
                        }
                    }
                }

                if (isLoadUpload)
                {
                    // The flag is cleared before the dialog, so the reload started below reaches
                    // this callback again without prompting a second time.
                    isLoadUpload = false;
                    string path1 = MessageTemplate.GetSavePath(AppContext.CurrentShop);
                    // Upload is offered only if the current shop's template folder holds .dat
                    // files.
                    if (Directory.GetFiles(path1, "*.dat").Length > 0)
                    {
                        UploadMessageTemplate uploadTamplat = new UploadMessageTemplate(path1);
                        uploadTamplat.ShowDialog();
                        //刷新数据
                        ThreadProxy.Execute(LoadTemplates,LoadCallback);
                    }
                }
            }
            #endregion

            // This runs on every load, including reloads after the editor closes. It reapplies the
            // saved file over any unsaved changes in the dialog.
            if (File.Exists(GetConfigFile()))
            {
                // Any parse or conversion failure is swallowed. Properties assigned before the
                // failure keep their new values.
                try
                {
                    JObject json = JObject.Parse(File.ReadAllText(GetConfigFile()));
                    this._viewModel.IsDelivery = json.Value<bool>("IsDelivery");
                    this._viewModel.IsMessage = json.Value<bool>("IsMessage");
                    this._viewModel.IsMark = json.Value<bool>("IsMark");
                    // SubmitSort is stored as a number and cast back through byte.
                    this._viewModel.SubmitSort = (SubmitSort)((byte)json.Value<int>("SubmitSort"));
                    var crrTemplateInfo = SerializeHelper.DeserializeString<TemplateInfo>(
                        json.Value<JObject>("CrrTemplateInfo").ToString(), Utilities.SerializeType.Json);
                    // The saved template is matched by SqlId so the selection is an instance from
                    // TemplateInfos, which the list binding can show as selected. If there is no
                    // match, the selection is null.
                    this._viewModel.CrrTemplateInfo = this._viewModel.TemplateInfos?.FirstOrDefault(t => t.SqlId == crrTemplateInfo.SqlId);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the list from Deliver-type templates whose SeqId is not a key in the template
        /// settings, rewrites their placeholders, and appends TemplateInfo.Empty.
        /// </summary>
        private TemplateInfo[] LoadTemplates()
        {
            // LoadCallback clears this flag.
            this._viewModel.IsWait = true;
            var tempData = new JSON.GTA.BLL.MsgTemplateBLL().RefreshMesTemplateFoType(JSON.GTA.API.Contract.MsgTemplateType.Deliver);

            var settings = ControlLibrary.TemplateEdit.GetTemplateSetting();
            List<TemplateInfo> tmpList = new List<TemplateInfo>();
            if (tempData.Length > 0)
            {
                foreach (var item in tempData)
                {
                    // Templates whose SeqId appears as a key in the settings are left out.
                    if (settings.Contains(m => m.Key == item.SeqId) == false)
                    {
                        tmpList.Add(new TemplateInfo() { SqlId = item.SeqId, Title = item.Title, Content = item.Content });
                    }
                }

            }
#region 由于统一改成[相关订单号]，[相关订单数],所以改回订单号，数
            foreach (var item in tmpList)
            {
                if (item.Content != null)
                {
                    // For example, "共[相关订单数]单, [相关订单号]" becomes "共[订单数]单, [订单号]".
                    item.Content = item.Content.Replace("[相关订单号]", "[订单号]").Replace("[相关订单数]", "[订单数]");
                }
            }
#endregion
            // Empty is always appended last, so the array is never empty. LoadCallback's length
            // check counts on this entry.
            tmpList.Add(TemplateInfo.Empty);
            return tmpList.ToArray();
        }

        /// <summary>
        /// 点击Cancel
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // This closes with false and saves nothing.
            this.DialogResult = false;
        }

        /// <summary>
        /// The DataMember properties are the saved settings. TemplateInfos and IsWait are
        /// runtime-only and have no DataMember mark.
        /// </summary>
        [DataContract]
        class ViewModel : INotifyPropertyChanged
        {
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private bool _isDelivery;
            [DataMember]
            public bool IsDelivery
            {
                get { return this._isDelivery; }
                // A change here also raises a notification for "IsAll", so anything bound to that
                // name re-reads.
                set { if (this._isDelivery != value) { this._isDelivery = value; this.OnPropertyChanged("IsDelivery"); this.OnPropertyChanged("IsAll"); } }
            }

            private bool _isMessage;
            [DataMember]
            public bool IsMessage
            {
                get { return this._isMessage; }
                set { if (this._isMessage != value) { this._isMessage = value; this.OnPropertyChanged("IsMessage"); } }
            }

            private bool _isMark;
            [DataMember]
            public bool IsMark
            {
                get { return this._isMark; }
                set { if (this._isMark != value) { this._isMark = value; this.OnPropertyChanged("IsMark"); } }
            }

            private SubmitSort _submintSort;
            [DataMember]
            public SubmitSort SubmitSort
            {
                get { return this._submintSort; }
                set { if (this._submintSort != value) { this._submintSort = value; this.OnPropertyChanged("SubmitSort"); } }
            }

            private TemplateInfo _crrTemplateInfo;
            [DataMember]
            public TemplateInfo CrrTemplateInfo
            {
                get { return this._crrTemplateInfo; }
                // Comparison is by reference, so assigning a different but equal template still
                // notifies.
                set { if (!object.ReferenceEquals(this._crrTemplateInfo, value)) { this._crrTemplateInfo = value; this.OnPropertyChanged("CrrTemplateInfo"); } }
            }

            private TemplateInfo[] _templateInfos;
            public TemplateInfo[] TemplateInfos
            {
                get { return this._templateInfos; }
                // Each load builds a new array, so every reload raises a notification and the list
                // rebinds.
                set { if (this._templateInfos != value) { this._templateInfos = value; this.OnPropertyChanged("TemplateInfos"); } }
            }

            private bool _isWait;
            public bool IsWait
            {
                get { return this._isWait; }
                set { if (this._isWait != value) { this._isWait = value; this.OnPropertyChanged("IsWait"); } }
            }
        }
    }
}
