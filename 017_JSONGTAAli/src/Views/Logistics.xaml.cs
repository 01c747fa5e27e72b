/*
 * Lets the user view, filter, create, edit, delete and mark default or shown the logistics methods
 * in a list, with an edit panel bound to a nested view model. The window passes clicks and filter
 * events to the ViewModel, which loads entries from LogisticsBLL and wraps each one in a
 * MemberAliLogisticsWayModel linked to the system entry with the same ServiceName. Edits go
 * through CurrentItem: New or a list selection fills it, Save validates it and sends it to the
 * member API and the BLL, and Cancel clears it. The two search boxes share the searchText field,
 * and each refreshes its own CollectionViewSource so that the matching filter runs again.
 */
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.Utilities;
using JSON.GTA.Entity.AliWarehouse;

namespace JSON.GTA.Ali.Views
{
    public partial class Logistics : BaseWindow
    {
        ViewModel _viewModel;

        public Logistics()
        {
            // The view model is created before InitializeComponent and set as DataContext right
            // after it, so the XAML is bound to a model whose load has already started.
            _viewModel = new ViewModel();
            InitializeComponent();
            DataContext = _viewModel;
            // Accounts that are not the main account get a zero-height edit grid, which hides the
            // editing area.
            if (!AppContext.IsMainAccount)
                gridEdit.Height = new GridLength(0);
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.New();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Save, like Delete below, is run through ThreadProxy.Execute, and Save changes Datas
            // only through the ForThread collection helpers.
            ThreadProxy.Execute(() => _viewModel.Save());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Cancel();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Refresh();
        }

        string searchText;
        /// <summary>
        /// Filter for the "serverItems" view, which lists only system entries. With search text, an
        /// entry passes if its DisplayName or MoreDisplayName contains the text, ignoring case, so
        /// "ems" matches "EMS Express".
        /// </summary>
        private void serverItems_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            MemberAliLogisticsWay item = e.Item as MemberAliLogisticsWay;
            if (string.IsNullOrWhiteSpace(searchText))
                e.Accepted = item.IsSystem;
            else
                e.Accepted = item.IsSystem && (item.MoreDisplayName?.ToUpper().Contains(searchText.ToUpper()) == true || item.DisplayName?.ToUpper().Contains(searchText.ToUpper()) == true);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Only a selected, non-system entry can be deleted, and only after the user confirms.
            if (_viewModel.CurrentItem != null && _viewModel.CurrentItem.IsSystem == false && MessageBoxHelper.ConfirmYesNo(lang.ComfirmDeleteLogisticeMessage))
                ThreadProxy.Execute(() => _viewModel.Delete());
        }

        private void IsDefault_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = ((RadioButton)sender);
            MemberAliLogisticsWay item = radioButton.CommandParameter as MemberAliLogisticsWay;
            // The radio button's CommandParameter carries the row's entry, and SetDefault makes it
            // the only default.
            _viewModel.SetDefault(item);
        }

        private void IsShow_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = ((CheckBox)sender);
            MemberAliLogisticsWay item = checkbox.Tag as MemberAliLogisticsWay;
            // The checkbox Tag holds the row's entry, and the entry is passed on only when the Tag
            // is one.
            if (item != null)
                _viewModel.SetIsShow(item);
        }

        private void Show_Click(object sender, RoutedEventArgs e)
        {
            setShow(true);
        }

        private void setShow(bool isShow)
        {
            // Used by Show and NotShow: sets IsShow on every selected row and saves each row in
            // turn.
            var items = listView.SelectedItems.Cast<MemberAliLogisticsWay>();
            foreach (var item in items)
            {
                item.IsShow = isShow;
                _viewModel.SetIsShow(item);
            }
        }

        private void NotShow_Click(object sender, RoutedEventArgs e)
        {
            setShow(false);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var view = (CollectionViewSource)FindResource("datas");
            // Refreshing the "datas" view runs CollectionViewSource_Filter again with the new
            // text.
            view?.View?.Refresh();
        }

        private void CollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // Reads txtSearch directly rather than the shared searchText field. Empty or
            // whitespace text accepts every row, system or not.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                e.Accepted = true;
            }
            else
            {
                var item = e.Item as MemberAliLogisticsWay;
                if (item.DisplayName?.ToUpper().Contains(txtSearch.Text.ToUpper()) == true
                    || item.MoreDisplayName?.ToUpper().Contains(txtSearch.Text.ToUpper()) == true)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
        }

        private void serviceName_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var txt = (TextBox)sender;
            // Both search boxes write to the same searchText field, so the last box typed in sets
            // the text for every filter that reads it.
            searchText = txt.Text;
            var view = (CollectionViewSource)FindResource("serverItems");
            view?.View?.Refresh();
        }

        private void logisticsCarrier_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var txt = (TextBox)sender;
            searchText = txt.Text;
            var view = (CollectionViewSource)FindResource("carrierModels");
            view?.View?.Refresh();
        }

        private void CarrierModelsCollection_Filter(object sender, FilterEventArgs e)
        {
            LogisticsCarrierModel item = e.Item as LogisticsCarrierModel;
            if (string.IsNullOrWhiteSpace(searchText))
                e.Accepted = true;
            else
                e.Accepted = item.CourierName.Contains(searchText);
        }

        /// <summary>
        /// Holds the list data, the item being edited and the loading flag for the window, and
        /// passes saves, deletes and flag changes to LogisticsBLL and the member API.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            System.Threading.SynchronizationContext _currentSynchronizationContext;
            public LogisticsBLL _bll { get; set; }
            public ViewModel()
            {
                _currentSynchronizationContext = System.Threading.SynchronizationContext.Current;
                // Carrier models are read at once, and the logistics list loads through
                // ThreadProxy with IsDownloading set to true until LoadCallback runs.
                _bll = LogisticsBLL.EnsureInstance();
                CarrierModels = _bll.GetLogisticsCarriers();
                IsDownloading = true;
                ThreadProxy.Execute(LoadDatas, LoadCallback);
            }

            private void LoadCallback(ThreadProxyCallbackResult e)
            {

                IsDownloading = false;

                // On error the message is shown and Datas keeps its earlier value. IsDownloading
                // has already been cleared, so the busy state ends either way.
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                MemberAliLogisticsWayModel[] memberAliLogisticsWayModels = e.Result as MemberAliLogisticsWayModel[];
                // The loader's array comes back as e.Result. Datas is replaced with a new
                // collection rather than filled in place, so its setter raises the change for the
                // bound list.
                Datas = new ObservableCollection<MemberAliLogisticsWayModel>(memberAliLogisticsWayModels);
            }

            /// <summary>
            /// 获取物流对应的运单追踪网站
            /// </summary>
            /// <returns></returns>
            private MemberAliLogisticsWayModel[] LoadDatas()
            {
                var onLineDatas = _bll.GetOnlineLogistics();
                // Items keeps only the system entries. Each loaded entry, system or not, gets as
                // ParentNode the first system entry with the same ServiceName, or null if there is
                // none.
                var items = onLineDatas.Where(i => i.IsSystem == true).ToList();
                Items = new ObservableCollection<MemberAliLogisticsWay>(items);
                List<MemberAliLogisticsWayModel> list = new List<MemberAliLogisticsWayModel>();
                foreach (var item in onLineDatas)
                {
                    list.Add(new MemberAliLogisticsWayModel(item) {ParentNode = items.Find(i=>i.ServiceName == item.ServiceName) });
                }
                return list.ToArray();
            }

            private ObservableCollection<MemberAliLogisticsWay> _items;
            public ObservableCollection<MemberAliLogisticsWay> Items {
                get => _items; private set
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }

            public List<LogisticsCarrierModel> CarrierModels {get;set; }

            private ObservableCollection<MemberAliLogisticsWayModel> _datas;
            public ObservableCollection<MemberAliLogisticsWayModel> Datas {
                get => _datas; private set
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }

            private MemberAliLogisticsWayModel _currentItem;
            public MemberAliLogisticsWayModel CurrentItem
            {
                get => _currentItem;
                private set
                {
                    // The change is raised only when a different reference is set.
                    if (_currentItem != value)
                    {
                        _currentItem = value;
                        OnPropertyChanged("CurrentItem");
                    }
                }
            }

            private MemberAliLogisticsWayModel _selectedItem;

            public MemberAliLogisticsWayModel SelectedItem
            {
                get
                {
                    return _selectedItem;
                }
                set
                {
                    if (_selectedItem != value)
                    {
                        _selectedItem = value;
                        OnPropertyChanged("SelectedItem");
                        // Setting null, for example when the selection is cleared, leaves
                        // CurrentItem as it was. Only a non-null selection opens it for editing.
                        if (_selectedItem != null)
                        {
                            EditItem(value);
                        }
                    }
                }
            }

            private void EditItem(MemberAliLogisticsWayModel value)
            {
                // When the ServiceName does not start with "other", the tracking site and carrier
                // are cleared on the list entry itself before it is edited, not on a copy.
                if (value.IsTrackingWebsite == false) {
                    value.TrackingWebSite = string.Empty;
                    value.LogisticsCarrier = null;
                }
                CurrentItem = value;
            }

            private bool _isDownloading;
            public bool IsDownloading {
                get => _isDownloading;
                set
                {
                    if (_isDownloading != value)
                    {
                        _isDownloading = value;
                        this.OnPropertyChanged("IsDownloading");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            internal void New()
            {
                // A new entry is user-defined and shown, and its SeqId stays 0 until Save gives it
                // the id returned by the server.
                EditItem(new MemberAliLogisticsWayModel() { IsSystem = false, IsShow = true });
            }

            internal bool Save()
            {
                if (CurrentItem != null)
                {
                    // Each check shows a message and returns false while CurrentItem stays open
                    // for editing.
                    if (string.IsNullOrWhiteSpace(CurrentItem.DisplayName))
                    {
                        MessageBoxHelper.ShowMessage("请输入物流名称");
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(CurrentItem.ServiceName))
                    {
                        MessageBoxHelper.ShowMessage("请选择物流");
                        return false;
                    }

                    MemberAliLogisticsWayModel temp = CurrentItem;
                    temp.IsShow = true;
                    // CurrentItem is cleared before the remote call. It is restored only if the
                    // display name is rejected as a duplicate, so the user can change it. Other
                    // exceptions are not caught here.
                    CurrentItem = null;
                    try
                    {
                        // model is the same object as temp, so the SeqId given below is also seen
                        // by EnsureLocalLatest.
                        var model = temp as MemberAliLogisticsWay;
                        // Only user-defined entries are sent to the member API. System entries are
                        // updated only in local storage. CategoryName is not copied into the
                        // object that is sent.
                        if (temp.IsSystem == false)
                        {
                            var id = ApiClient.GetMemberClient().AddOrUpdateLogisticsWay(new MemberAliLogisticsWay()
                            {
                                DisplayName = temp.DisplayName,
                                IsSystem = temp.IsSystem,
                                IsDefault = temp.IsDefault,
                                IsShow = temp.IsShow,
                                MoreDisplayName = temp.MoreDisplayName,
                                Remark = temp.Remark,
                                SeqId = temp.SeqId,
                                ServiceName = temp.ServiceName,
                                TrackingNoRegex = temp.TrackingNoRegex,
                                TrackingWebSite = temp.TrackingWebSite,
                                LogisticsCarrier = temp.LogisticsCarrier,
                            });
                            // A SeqId of 0 marks a new entry, so it takes the id the server
                            // returned. An existing entry keeps its own id.
                            if (temp.SeqId == 0)
                                temp.SeqId = id;
                        }
                        _bll.EnsureLocalLatest(model);
                        int index = 0;
                        // The saved entry takes the place of the row with the same SeqId, at that
                        // row's index, or is added at the end if no row matches.
                        if ((index = Datas.IndexOfForThread(i => i.SeqId == temp.SeqId)) > -1)
                        {
                            Datas.RemoveAtForThread(index);
                            Datas.InsertForThread(index, temp);
                        }
                        else
                            Datas.AddForThread(temp);
                        return true;
                    }
                    catch (LogisticsRepeatDisplayNameException ex)
                    {
                        CurrentItem = temp;
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
                return false;
            }

            internal void Cancel()
            {
                CurrentItem = null;
            }

            internal void Refresh()
            {
                IsDownloading = true;
                ThreadProxy.Execute(RefreshData, LoadCallback);
            }
            /// <summary>
            /// 刷新在线数据
            /// </summary>
            /// <returns></returns>
            private MemberAliLogisticsWayModel[] RefreshData()
            {
                var onLineDatas = _bll.GetOnlineLogistics();
                List<MemberAliLogisticsWayModel> list = new List<MemberAliLogisticsWayModel>();
                foreach (var item in onLineDatas)
                {
                    list.Add(new MemberAliLogisticsWayModel(item) { ParentNode = Items.ToList().Find(i => i.ServiceName == item.ServiceName) });
                }
                return list.ToArray();
            }

            internal void Delete()
            {
                var isSucc = true;
                // A SeqId of 0 means the entry was never saved to the server, so the API call is
                // skipped and it is removed only locally. A failed server delete leaves it in both
                // places.
                if (CurrentItem.SeqId > 0)
                    isSucc = ApiClient.GetMemberClient().DeleteLogisticsWay(CurrentItem.SeqId);
                if (isSucc)
                {
                    _bll.Delete(CurrentItem);
                    Datas.RemoveForThread(CurrentItem);
                }
            }

            internal void SetDefault(MemberAliLogisticsWay item)
            {
                var source = Datas.ToList();
                source.ForEach(i =>
                {
                    // Exactly the rows whose SeqId equals the chosen entry's get IsDefault true.
                    // With rows 3, 5 and 7 and item 5 chosen, only row 5 is default.
                    i.IsDefault = i.SeqId == item.SeqId;
                });

                // The list is rebuilt into a new collection so that bindings read the changed
                // IsDefault values again.
                Datas = new ObservableCollection<MemberAliLogisticsWayModel>(source);
                _bll.SetDefault(item);
            }

            internal void SetIsShow(MemberAliLogisticsWay item)
            {
                // Only saves the IsShow value the entry already has. Callers set it first.
                _bll.SetIsShow(item);
            }
        }

        /// <summary>
        /// A list and edit wrapper for an entry. It copies the source's fields and adds a
        /// tracking-site flag and a link to the matching system entry.
        /// </summary>
        class MemberAliLogisticsWayModel : MemberAliLogisticsWay
        {
            public MemberAliLogisticsWayModel()
            {
            }

            public MemberAliLogisticsWayModel(MemberAliLogisticsWay model)
            {
                this.CategoryName = model.CategoryName;
                this.DisplayName = model.DisplayName;
                this.IsDefault = model.IsDefault;
                this.IsShow = model.IsShow;
                this.IsSystem = model.IsSystem;
                this.MoreDisplayName = model.MoreDisplayName;
                this.Remark = model.Remark;
                this.SeqId = model.SeqId;
                this.ServiceName = model.ServiceName;
                this.TrackingNoRegex = model.TrackingNoRegex;
                this.TrackingWebSite = model.TrackingWebSite;
                this.LogisticsCarrier = model.LogisticsCarrier;
            }

            /// <summary>
            /// Hides the base property so that changing ServiceName also raises a change for
            /// IsTrackingWebsite. Assignments through a MemberAliLogisticsWay-typed reference use
            /// the base setter and do not raise it.
            /// </summary>
            public new string ServiceName {
                get
                {
                    return base.ServiceName;
                }
                set
                {
                    if (base.ServiceName != value)
                    {
                        base.ServiceName = value;
                        base.OnPropertyChanged("IsTrackingWebsite");
                    }
                }
            }

            public bool IsTrackingWebsite
            {
                get
                {
                    if (string.IsNullOrEmpty(this.ServiceName)) return false;
                    // True only when ServiceName starts with "other", ignoring case, so
                    // "OtherCourier" gives true and "DHL" gives false. A null or empty name gives
                    // false.
                    if (this.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0) return true;
                    return false;
                }
            }

            public MemberAliLogisticsWay ParentNode { get; set; }
        }
    }
}
