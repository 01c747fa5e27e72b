/*
 * Builds and keeps the ordered list of logistics entries for the manager dialog, raising
 * PropertyChanged for IsWaiting and Datas so bindings follow. The constructor fills Datas through
 * ThreadProxy.Execute, keeping IsWaiting true until the callback runs, and subscribes to each
 * item's ActionEvent. Drag moves an item within Datas and renumbers Sort in place. An ActionEvent
 * instead has ColumnConverts build a new collection ordered by Sort, which CallbackMethod then
 * sets as Datas. The isConvert flag stays set during both paths so events raised while renumbering
 * are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public class ThirdpartyLogisticsManagerViewModel : INotifyPropertyChanged
    {

        #region 字段
        /// <summary>
        /// The backing delegate is excluded from serialization, so subscribers are not serialized
        /// with the view model.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        bool isConvert = false;
        bool _isWaiting;

        private ObservableCollection<LogisticsConfigItem> _datas;
        private List<LogisticsConfigItem> _displayDatas;
        #endregion
        #region 属性
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        public ThirdpartyLogisticsManagerViewModel(ObservableCollection<LogisticsConfigItem> datas, ObservableCollection<LogisticsConfigItem> displayItems)
        {
            Datas = new ObservableCollection<LogisticsConfigItem>();
            var items = new List<LogisticsConfigItem>();
            IsWaiting = true;
            {
                ThreadProxy.Execute(() =>
                {
                    //重载列表
                    foreach (var item in datas)
                    {
                        // Items whose DisplayName matches one of displayItems start selected.
                        // Every item is kept either way.
                        if (displayItems.IsEmptyAndGreaterThanZero() && displayItems.Contains(s => s.DisplayName == item.DisplayName))
                        {
                            item.IsSelect = true;
                            items.Add(item);
                        }
                        else
                        {
                            items.Add(item);
                        }
                    }
                    //基础模型
                    if (LogisticsConfig.Current.AllLogisticsFile.IsEmptyAndGreaterThanZero())
                    {
                        // Items whose Value appears in AllLogisticsFile come first, in that list's
                        // order, with Sort set to their 1-based position in it. A file entry
                        // without a matching item therefore leaves a gap in the numbering. Each
                        // placed item is removed from items so it is not added again below.
                        for (int i = 0; i < LogisticsConfig.Current.AllLogisticsFile.Count; i++)
                        {
                            if (items.Contains(item => item.Value == LogisticsConfig.Current.AllLogisticsFile[i]))
                            {
                                var itm = items.FirstOrDefault(s => s.Value == LogisticsConfig.Current.AllLogisticsFile[i]);
                                itm.Sort = i + 1;//排序
                                itm.ActionEvent += Item_ActionEvent;
                                Datas.AddForThread(itm);
                                items.Remove(itm);
                            }
                        }
                    }
                    // Remaining items are appended in their input order, with Sort continuing from
                    // the number already placed. With two placed items, the first leftover gets 3.
                    var sort = Datas.Count();
                    foreach (var item in items)
                    {
                        sort++;
                        item.Sort = sort;
                        item.ActionEvent += Item_ActionEvent;
                        Datas.AddForThread(item);
                    }
                }, (callBack) =>
                {
                    IsWaiting = false;
                }, null);
            }

        }
        #endregion




        public void Drag(LogisticsConfigItem dragData, LogisticsConfigItem targetData)
        {
            if (dragData != targetData)
            {
                isConvert = true;
                // The target index is taken before removal. Dragging down therefore lands the item
                // after the target, and dragging up lands it before. In [A,B,C,D], dropping A on C
                // gives [B,C,A,D], and dropping D on B gives [A,D,B,C]. ReSort then numbers the
                // items 1 to 4.
                var targetIndex = Datas.IndexOf(targetData);
                if (targetIndex >= 0)
                {
                    if (Datas.Remove(dragData))//移除原来的数据
                    {
                        Datas.Insert(targetIndex, dragData);//插入到拖放的目标
                        ReSort(Datas);
                    }
                }
                isConvert = false;
            }
        }
        void Item_ActionEvent(object sender, System.EventArgs e)
        {
            // Ignored while a drag or a previous conversion is running. The flag stays set until
            // CallbackMethod runs, so ActionEvents raised while the new list is renumbered do not
            // start another conversion.
            if (isConvert) return;
            isConvert = true;
            IsWaiting = true;
            ThreadProxy.Execute<ObservableCollection<LogisticsConfigItem>>(new System.Func<ObservableCollection<LogisticsConfigItem>>(ColumnConverts), new System.Action<ThreadProxyCallbackResult>(CallbackMethod), null);
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            isConvert = false;
            // On error the message is shown and the current Datas is kept. Otherwise the
            // renumbered collection replaces Datas and raises PropertyChanged.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var items = obj.Result as ObservableCollection<LogisticsConfigItem>;
            Datas = items;
        }


        public ObservableCollection<LogisticsConfigItem> ColumnConverts()
        {
            // OrderBy is stable, so items with equal Sort keep their relative order. Sorts
            // 1,2,6,4,5 are reordered as 1,2,4,5,6 and renumbered 1 to 5. The new collection holds
            // the same item objects, so ReSort also changes Sort on those items in the old Datas.
            var itemsdata = new ObservableCollection<LogisticsConfigItem>(Datas.OrderBy(o => o.Sort));
            ReSort(itemsdata);
            return itemsdata;
        }
        /// <summary>
        /// Numbers the items 1, 2, 3 and onward in collection order.
        /// </summary>
        private void ReSort(ObservableCollection<LogisticsConfigItem> itemsdata)
        {
            int sort = 1;
            foreach (var columnItem in itemsdata)
            {
                columnItem.Sort = sort;
                sort++;
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            // Setters raise PropertyChanged only when the value changes. Collections compare by
            // reference, so assigning the same collection raises nothing.
            set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } }
        }

        public ObservableCollection<LogisticsConfigItem> Datas
        {
            get { return _datas; }
            set { if (_datas != value) { _datas = value; OnPropertyChanged("Datas"); } }
        }
        public List<LogisticsConfigItem> DisplayDatas
        {
            get { return _displayDatas; }
            set { if (_displayDatas != value) { _displayDatas = value; OnPropertyChanged("DisplayDatas"); } }
        }
    }
}
