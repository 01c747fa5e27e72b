/*
 * Lists the LanShouPeople in Data and lets the user add, edit or delete one. Add and edit open
 * LanShouPeopleAdd as a modal dialog and reload through GetData only when the dialog returns true.
 * Each row's Hyperlink carries its person in Tag, and the click handlers read the person back from
 * there. DeleteCallbackMethod and CallbackMethod both clear the waiting state and show any error
 * message; otherwise they update Data.
 */
using GTA.AliTranslate.SdkModel;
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
    /// LanShouPeopleManage.xaml 的交互逻辑
    /// </summary>
    public partial class LanShouPeopleManage : BaseWindow
    {
        LanShouPeopleManageViewModels ViewModels;
        public LanShouPeopleManage()
        {
            InitializeComponent();
            // The view model's constructor calls GetData, so loading starts as soon as the window
            // is built.
            this.DataContext = this.ViewModels = new LanShouPeopleManageViewModels();
        }
        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            // Passing the row's person puts LanShouPeopleAdd in edit mode, while Insert_Click
            // passes null for a new person.
            LanShouPeopleAdd peopleAdd = new LanShouPeopleAdd(((sender as Hyperlink).Tag as LanShouPeople));
            var v = peopleAdd.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true triggers a reload;
            // cancelling or closing leaves the list as it is.
            if (v == true)
            {
                this.ViewModels.GetData();
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var element = sender as Hyperlink;
            this.ViewModels.Delete(element.Tag as LanShouPeople);
        }
        private void Insert_Click(object sender, RoutedEventArgs e)
        {
            LanShouPeopleAdd peopleAdd = new LanShouPeopleAdd(null);
            var v = peopleAdd.ShowDialog();
            if (v == true)
            {
                this.ViewModels.GetData();
            }
        }
    }
    internal partial class LanShouPeopleManageViewModels : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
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
        string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set { if (_waitMessage != value) { _waitMessage = value; OnPropertyChanged("WaitMessage"); } }
        }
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
        LanShouPeople[] _data;
        public LanShouPeople[] Data
        {
            get { return _data; }
            set
            {
                // A new array reference is needed for this check to pass and raise
                // PropertyChanged; changing the existing array in place would not notify.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }
        public LanShouPeopleManageViewModels()
        {
            this.GetData();
        }
        private void DeleteCallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            WaitMessage = "";
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // ToBoolean decides success; a false result keeps Data unchanged and reports failure.
            if (obj.Result.ToBoolean() == true)
            {
                // The list is copied, the first entry equal to the person from Tag is removed, and
                // a new array is assigned, so the Data setter sees a new reference and refreshes
                // the list.
                var q = this.Data.ToList();
                q.Remove(obj.Tag as LanShouPeople);
                Data = q.ToArray();
                MessageBoxHelper.ShowMessage("删除成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("删除失败");
            }
        }
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            WaitMessage = "";
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                // The result is cast with as, so anything that is not a LanShouPeople array sets
                // Data to null.
                Data = obj.Result as LanShouPeople[];
            }
        }
    }
}
