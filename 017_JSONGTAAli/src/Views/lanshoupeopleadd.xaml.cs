/*
 * Creates or edits one LanShouPeople in a modal dialog. The view model loads every existing person
 * from the API and offers only enabled, undeleted logistics channels that no person already holds;
 * the window then preselects those of the edited person's channels that appear in that list. On
 * save the window checks the person's Error text and requires at least one selected channel. It
 * then copies the selected SeqIds into ChannelData and runs the view model's Save or Update
 * through ThreadProxy.Execute. CallbackMethod clears the waiting state and, on success, sets
 * DialogResult to true so the caller's ShowDialog returns true.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// LanShouPeopleAdd.xaml 的交互逻辑
    /// </summary>
    public partial class LanShouPeopleAdd : BaseWindow
    {
        LanShouPeopleAddViewModels ViewModels;
        public LanShouPeopleAdd(LanShouPeople lanShouPeople = null)
        {
            InitializeComponent();
            // A null argument means a new person; Save_Click later compares the title chosen here
            // to pick Save or Update, so the strings in both places must stay identical.
            if (lanShouPeople == null)
            {
                this.Title = "新增揽收人";
            }
            else
            {
                this.Title = "编辑揽收人";
            }
            // The view model must exist before the selection loop below, because the loop looks up
            // items in its Logistics list.
            this.DataContext = ViewModels = new LanShouPeopleAddViewModels(lanShouPeople, this);
            if (lanShouPeople != null && lanShouPeople.ChannelData.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in lanShouPeople.ChannelData)
                {
                    // Channel ids with no match in Logistics are skipped, so only channels
                    // currently offered in the list are shown as selected.
                    var q = this.ViewModels.Logistics.FirstOrDefault(o => o.SeqId == item);
                    if (q != null)
                    {
                        this._listBox.SelectedItems.Add(q);
                    }
                }
            }
        }
        private void Canel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return false, so the manage window does not reload.
            this.DialogResult = false;
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.ViewModels.LanShouPeople.Error))
            {
                if (_listBox.SelectedItems.Count > 0)
                {
                    if (this.Title == "新增揽收人")
                    {
                        this.ViewModels.IsWaiting = true;
                        this.ViewModels.WaitMessage = "正在保存.....";
                        // Selected LogisticsManager items are reduced to their SeqIds, replacing
                        // the person's previous list; for example, channels with SeqId 4 and 7
                        // give ChannelData [4, 7].
                        this.ViewModels.LanShouPeople.ChannelData = _listBox.SelectedItems.OfType<LogisticsManager>().Select(o => o.SeqId).ToList();
                        // IsWaiting and WaitMessage are set before the call and reset in
                        // CallbackMethod; Save throws when the name already exists, and
                        // CallbackMethod shows any reported error through obj.Error.Message.
                        JSON.GTA.Utilities.ThreadProxy.Execute<bool>(this.ViewModels.Save, CallbackMethod, null);
                    }
                    else
                    {
                        this.ViewModels.IsWaiting = true;
                        this.ViewModels.WaitMessage = "正在修改.....";
                        this.ViewModels.LanShouPeople.ChannelData = _listBox.SelectedItems.OfType<LogisticsManager>().Select(o => o.SeqId).ToList();
                        JSON.GTA.Utilities.ThreadProxy.Execute<bool>(this.ViewModels.Update, CallbackMethod, null);
                    }
                
                }
                else
                {
                    MessageBoxHelper.ShowMessage("物流选择项为空");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(this.ViewModels.LanShouPeople.Error);
            }
        }
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            this.ViewModels.IsWaiting = false;
            this.ViewModels.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                // On error DialogResult stays unset, so the dialog remains open for another
                // attempt.
                return;
            }
            MessageBoxHelper.ShowMessage("操作成功");
            this.DialogResult = true;
        }
    }
    internal class LanShouPeopleAddViewModels : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Explicit add and remove accessors keep subscribers in a NonSerialized field, so
        /// serializers that honor the attribute leave the handlers out.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        LanShouPeople _lanShouPeople;
        public LanShouPeople LanShouPeople
        {
            get { return _lanShouPeople; }
            set
            {
                // Each setter raises PropertyChanged only when the new value differs, so assigning
                // the same reference again notifies nobody.
                if (_lanShouPeople != value)
                {
                    _lanShouPeople = value;
                    OnPropertyChanged("LanShouPeople");
                }
            }
        }
        string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        List<LogisticsManager> _logistics;
        public List<LogisticsManager> Logistics
        {
            get { return _logistics; }
            set
            {
                if (_logistics != value)
                {
                    _logistics = value;
                    OnPropertyChanged("Logistics");
                }
            }
        }
        public LanShouPeople[] Data { get; set; }
        public LanShouPeopleAddViewModels(LanShouPeople lanShouPeople, LanShouPeopleAdd owne)
        {
            Data = ApiClient.GetLanShouPeopleOperationClient().GetLanShouPeoples();
            var channelData = new List<int>();
            if (Data.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in Data)
                {
                    // Every channel id held by any person is gathered; for example, people holding
                    // [1, 2] and [3] give [1, 2, 3].
                    channelData.AddRange(item.ChannelData);
                }
            }
            _lanShouPeople = lanShouPeople;
            // Only enabled, non-deleted channels whose SeqId is not already held are offered; with
            // enabled channels 1 to 5 and the ids above, Logistics holds 4 and 5.
            this.Logistics=JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().LogisticsDatas.Where(o => o.IsEnable && !o.IsDelete).Where(o => !channelData.Contains(o.SeqId)).ToList();
            if (_lanShouPeople == null)
            {
                // A null person is replaced by a new empty one, so bindings and Save_Click have an
                // object to work on.
                _lanShouPeople = new LanShouPeople();
            }
        }
        public bool Save()
        {
            // The duplicate check uses the Data fetched when the dialog opened and compares names
            // exactly with ==, so a name that differs only in case or spacing passes; the
            // exception stops the save before the API call.
            if (this.Data.IsEmptyAndGreaterThanZero() && Data.FirstOrDefault(o => o.Name == this.LanShouPeople.Name) != null)
            {
                throw new Exception("该揽收人名称已存在!!!");
            }
            return ApiClient.GetLanShouPeopleOperationClient().Save(this.LanShouPeople);
        }
        public bool Update()
        {
            return ApiClient.GetLanShouPeopleOperationClient().Update(this.LanShouPeople);
        }
    }
}
