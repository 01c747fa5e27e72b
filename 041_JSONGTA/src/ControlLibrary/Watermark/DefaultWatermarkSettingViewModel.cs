/*
 * View models for a list that shows each shop's default watermark template name and its update
 * time. The constructor enters the wait state and runs Load through ThreadProxy.Execute. Load
 * makes sure every associated shop has a WatermarkTemplateDefaultBLL instance. The callback then
 * reads WatermarkTemplateDefaultBLL._instances and resolves each template id against the data of
 * WatermarkTemplateDatasBLL. It builds one numbered DefaultWatermarkSettingData row per entry and
 * assigns the same list to both Datas and DisplayDatas.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary.Watermark
{
    public class DefaultWatermarkSettingViewModel : INotifyPropertyChanged
    {
        #region 界面绑定方法及数据

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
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
                    OnPropertyChanged("IsWaiting");
                    if (!_isWaiting)
                    {
                        WaitMessage = null;
                    }
                }
            }
        }

        private string _waitMessage;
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

        private List<DefaultWatermarkSettingData> _datas;
        public List<DefaultWatermarkSettingData> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        private List<DefaultWatermarkSettingData> _displayDatas;
        public List<DefaultWatermarkSettingData> DisplayDatas
        {
            set 
            {
                if (_displayDatas != value)
                {
                    _displayDatas = value;
                    OnPropertyChanged("DisplayDatas");
                }
            }
            get 
            {
                return _displayDatas;
            }
        }
        #endregion
        public OnlineShop Shop;

        public DefaultWatermarkSettingViewModel(OnlineShop shop)
        {
            Shop = shop;
            this.IsWaiting = true;
            this.WaitMessage = "正在加载中....";
            ThreadProxy.Execute(Load, delegate(ThreadProxyCallbackResult obj)
            {
                // Setting IsWaiting to false also clears WaitMessage through its setter.
                this.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                // Rows are numbered from 1 in the order _instances yields its entries, so three
                // entries give rows 1, 2 and 3.
                int Index = 1;
                List<DefaultWatermarkSettingData> list = new List<DefaultWatermarkSettingData>();
                // Rows come from whatever the static _instances collection holds, keyed by shop,
                // not from AppContext.AssociatedShops directly.
                foreach (var item in WatermarkTemplateDefaultBLL._instances)
                {
                    string name = null;
                    var bll = item.Value;
                    // A null bll or a null SettingDefault makes the lifted comparison with 0
                    // false, so name stays null without any lookup.
                    if (bll?.SettingDefault?.WatermarkTemplateId > 0 && WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero()) 
                    {
                        // When no template has a matching Id, FirstOrDefault returns null and the
                        // ?. operator leaves the name null instead of throwing.
                        name = WatermarkTemplateDatasBLL.EnsureInstance().Datas.FirstOrDefault(o=>o.Id== bll.SettingDefault.WatermarkTemplateId)?.TemplateName;
                    }
                    // Shops without a default still get a row, with DefaultSetting null and
                    // UpdateTime set to default(DateTime), which is DateTime.MinValue.
                    list.Add(new DefaultWatermarkSettingData() { DefaultSetting = item.Value?.SettingDefault, DefaultTemplateName= name, Shop=item.Key, Index=Index, 
                        UpdateTime =item.Value?.SettingDefault?.UpdateTime??default(DateTime) });
                    Index++;
                }
                // Both properties refer to the same list object, so a change to its contents shows
                // through either one until one of them is reassigned.
                DisplayDatas=Datas = list; 
            });
        }

        /// <summary>
        /// 重新加载数据
        /// </summary>
        public void Load()
        {
            // The return value is discarded here; the constructor's callback reads the instances
            // back from WatermarkTemplateDefaultBLL._instances.
            foreach (OnlineShop item in AppContext.AssociatedShops)
            {
                WatermarkTemplateDefaultBLL.EnsureInstance(item);
            }
        }
    }

    /// <summary>
    /// A single row of the list. Only DefaultTemplateName and DefaultSetting raise change
    /// notifications, so later edits to Index, Shop or UpdateTime do not reach bound controls.
    /// </summary>
    public class DefaultWatermarkSettingData : INotifyPropertyChanged
    {
        //显示的名称
        private string _defaultTemplateName;
        public string DefaultTemplateName
        {
            get { return _defaultTemplateName; }
            set
            {
                if (_defaultTemplateName != value)
                {
                    _defaultTemplateName = value;
                    OnPropertyChanged("DefaultTemplateName");
                }
            }
        }

        public int Index { get; set; }

        private WatermarkTemplate.WatermarkSettingDefault _defaultSetting;
        public WatermarkTemplate.WatermarkSettingDefault DefaultSetting
        {
            get { return _defaultSetting; }
            set
            {
                if (_defaultSetting != value)
                {
                    _defaultSetting = value;
                    OnPropertyChanged("DefaultSetting");
                }
            }
        }

        public OnlineShop Shop { get; set; }

        public DateTime UpdateTime { get; set; }

        #region INotifyPropertyChanged成员

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
