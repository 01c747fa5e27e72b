/*
 * Shows a window that reads templates from ".dat" files in a folder, lets the user pick some or
 * all of them, and then either uploads them through MsgTemplateBLL or deletes them through the
 * member API client. The window passes the folder path to UploadTemplateViewModel, which fills
 * Datas through ThreadProxy and LoadCallback. Buttons pass the list view's selection or the whole
 * list to the view model. Each long action sets IsWaiting and WaitMessage, which the view model
 * reports through PropertyChanged. When an upload finishes without error, the view model raises
 * UploadTemplateData, and the window shows a message and closes.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// UploadMessageTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class UploadMessageTemplate : BaseWindow
    {
        private UploadTemplateViewModel _viewModel;

        public UploadMessageTemplate(string path)
        {
            // The view model is set as DataContext before InitializeComponent, so bindings in the
            // XAML find it as the window loads.
            this.DataContext = _viewModel = new UploadTemplateViewModel(path);
            InitializeComponent();

            // The handler is attached after loading starts; only the upload callback raises this
            // event.
            _viewModel.UploadTemplateData += new EventHandler(_viewModel_UploadTemplateData);
        }

        void _viewModel_UploadTemplateData(object sender, EventArgs e)
        {
            MessageBoxHelper.ShowMessage("上传完成");
            this.Close();
        }

        void UploadTemplateSelect_Click(object sender, RoutedEventArgs e)
        {
            var datas = this.SelectedItems;
            _viewModel.UploadTemplate(datas);
        }

        /// <summary>
        /// Uploads every row in Datas, selected or not.
        /// </summary>
        void UploadTemplateAll_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.UploadTemplate(_viewModel.Datas.ToArray());
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void DeleteTemplateSelect_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DelteTemplate(this.SelectedItems);
        }

        public UploadTemplate[] GetDatas()
        {
            return _viewModel.Datas.ToArray();
        }

        void SelectAll_Click(object sender, EventArgs e)
        {
            // IsChecked is a nullable bool, so an unchecked or indeterminate box both unselect all
            // rows.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private bool IsSelected
        {
            get
            {
                return this.listView.SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Reading returns the selected rows as UploadTemplate items; writing clears the selection
        /// first and treats null as selecting nothing.
        /// </summary>
        private UploadTemplate[] SelectedItems
        {
            get
            {
                return this.listView.GetSelectedItems<UploadTemplate>();
            }
            set
            {
                this.listView.SelectedItems.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        this.listView.SelectedItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the loaded rows and the wait state for the window; each public action hands its
        /// work and a callback to ThreadProxy, and the callback resets IsWaiting and shows any
        /// error text.
        /// </summary>
        public class UploadTemplateViewModel : INotifyPropertyChanged
        {
            public UploadTemplateViewModel(string path)
            {
                // LoadData gets the path, and LoadCallback receives its array or its error.
                ThreadProxy.Execute<string, UploadTemplate[]>(LoadData, path, LoadCallback, null);
            }

            void LoadCallback(ThreadProxyCallbackResult e)
            {
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
                else
                {
                    // Datas is replaced with a new collection, so the setter raises a change for
                    // "Datas" and the list rebinds.
                    this.Datas = new ObservableCollection<UploadTemplate>(e.Result as UploadTemplate[]);
                }
            }

            /// <summary>
            /// A missing folder or one with no ".dat" files gives an empty array, not an error.
            /// </summary>
            UploadTemplate[] LoadData(string path)
            {
                List<UploadTemplate> datas = new List<UploadTemplate>();
                try
                {
                    if (Directory.Exists(path))
                    {
                        var files = Directory.GetFiles(path, "*.dat");
                        // Ids count up from 1 in the order GetFiles returns the files, so three
                        // files get Ids 1, 2 and 3.
                        int index = 1;
                        foreach (var file in files)
                        {
                            using (FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open))
                            {
                                BinaryFormatter binFt = new BinaryFormatter();
                                dynamic item = binFt.Deserialize(fs);
                                // Every loaded row gets TemplateType 1, which the upload maps to
                                // MsgTemplateType.Evaluation; Level and SqlId stay 0.
                                datas.Add(new UploadTemplate { Title = item.Title, Id = index++ , Content = item.Content , TemplateType = 1 });
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure while reading or converting a file is replaced by this one
                    // exception, and the rows read before it are dropped.
                    throw new Exception("没有可上传的模版");
                }
                return datas.ToArray();
            }

            public void DelteTemplate(UploadTemplate[] items)
            {
                this.IsWaiting = true;
                WaitMessage = "正在删除模版...";
                ThreadProxy.Execute<UploadTemplate[]>(ExecuteDeleteTemplate, items, DeleteTemplateCallback, null);
            }

            /// <summary>
            /// Items are sent one at a time, and a row leaves Datas only when DeleteMsgTemplate
            /// returns true, so failed deletes stay in the list.
            /// </summary>
            private void ExecuteDeleteTemplate(UploadTemplate[] items)
            {
                int index = 1;
                foreach(var item in items)
                {
                    // With three items the message reads 1/3, then 2/3, then 3/3.
                    WaitMessage = string.Format("正在删除{0}/{1}模版...", index++, items.Length); ;
                    if (ApiClient.GetMemberClient().DeleteMsgTemplate(item.SqlId))
                    {
                        this.Datas.RemoveForThread(item);
                    }
                }
            }

            private void DeleteTemplateCallback(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }

            public void UploadTemplate(UploadTemplate[] items)
            {
                this.IsWaiting = true;
                this.WaitMessage = lang.UploadTemplateLoading;
                ThreadProxy.Execute<UploadTemplate[]>(ExecuteUploadTemplate, items, UploadTemplateCallback, null);
            }

            /// <summary>
            /// Rows are uploaded in order, and a row with a blank title or blank content is skipped
            /// with a message while the rest still go through.
            /// </summary>
            private void ExecuteUploadTemplate(UploadTemplate[] items)
            {
                var bll = new MsgTemplateBLL();
                MemberMsgTemplate data;
                foreach (var item in items)
                {
                    data = new MemberMsgTemplate();
                    data.SeqId = item.SqlId;
                    data.Title = item.Title;
                    data.Content = item.Content;
                    data.MType = item.TemplateType == 1 ? MsgTemplateType.Evaluation : MsgTemplateType.Remark;
                    // Level is cast to a byte, so it should stay within 0 to 255.
                    data.EvaluationScore = (byte)item.Level;
                    if (string.IsNullOrWhiteSpace(data.Title))
                    {
                        MessageBoxHelper.ShowMessage("标题不能为空");
                    }
                    else if (string.IsNullOrWhiteSpace(data.Content))
                    {
                        MessageBoxHelper.ShowMessage(data.Title + "内容不能为空");
                    }
                    else
                    {
                        bll.SetMsgTemplate(data);
                        // SeqId is copied back onto the row after SetMsgTemplate, so the row keeps
                        // whatever value the call left there.
                        item.SqlId = data.SeqId;
                    }
                }
            }

            /// <summary>
            /// Only an upload that threw no exception raises UploadTemplateData; rows skipped for a
            /// blank field still count as done.
            /// </summary>
            private void UploadTemplateCallback(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
                else
                {
                    this.OnUploadTemplateData();
                }
            }

            public event EventHandler UploadTemplateData;
            private void OnUploadTemplateData()
            {
                if(UploadTemplateData != null)
                {
                    UploadTemplateData(this, EventArgs.Empty);
                }
            }

            private string _waitMessage;
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    // string.Compare returns 0 for two nulls, so PropertyChanged is raised only
                    // when the text actually changes.
                    if (string.Compare(_waitMessage, value) != 0)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            ObservableCollection<UploadTemplate> _datas;
            public ObservableCollection<UploadTemplate> Datas
            {
                get { return _datas; }
                set
                {
                    // This is a reference check, so only assigning a different collection raises a
                    // change; adding or removing rows does not.
                    if (_datas != value)
                    {
                        _datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }


            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// One row of the list: Id is the file's position in the loaded order, and SqlId is the
        /// server-side id used for deletion and sent as SeqId on upload.
        /// </summary>
        public class UploadTemplate
        {
            public int Id { get; set; }
            public int SqlId { get; set; }
            public string Title { get; set; }
            public int Level { get; set; }
            public string Content { get; set; }
            public bool IsUpload { get; set; }
            public int TemplateType { get; set; }

            public bool IsSelected { get; set; }
        }
    }
}
