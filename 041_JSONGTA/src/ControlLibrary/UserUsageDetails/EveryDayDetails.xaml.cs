/*
 * Shows one translation type's per-day usage totals for a month in a window. The constructor
 * builds an EverydayViewModel as DataContext, raises IsWaiting, and hands GetList to ThreadProxy
 * with the login API address, the current account id, the type and the date; QueryPackageCallback
 * then lowers IsWaiting. GetList fetches the summary records, buckets them into one row per
 * calendar day and publishes the non-empty rows through EveryDayCount, which the view binds to.
 */
namespace JSON.GTA.ControlLibrary.UserUsageDetails
{
    using global::GTA.AliTranslate.Models;
    using global::GTA.AliTranslate.Models.Enums;
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.BasicLibrary.MelroDex;
    using AppContext = JSON.GTA.AppContext;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    /// <summary>
    /// <para>功能：翻译每日详情</para>  
    /// </summary>
    public partial class EveryDayDetails : BaseWindow
    {
        /// <summary>
        /// Bound as DataContext in the constructor; GetList and the callback update this same
        /// instance, so the view sees their changes through its change notifications.
        /// </summary>
        private EverydayViewModel _viewModel;
        /// <summary>
        /// GetList filters rows by this field, while its query uses the translateEnum parameter;
        /// the constructor passes this same field as that argument.
        /// </summary>
        private TranslateEnum _translateEnum;

        public EveryDayDetails(TranslateEnum translateEnum,DateTime dateTime)
        {
            this.InitializeComponent();
            //初始化
            this._viewModel = new EverydayViewModel();
            this._translateEnum = translateEnum;
            this.DataContext = this._viewModel;
            // Raised before the background query starts and lowered only in QueryPackageCallback.
            this._viewModel.IsWaiting = true;
            ThreadProxy.Execute<string,int,TranslateEnum,DateTime>(this.GetList, HwApiHelper.loginApi, JSON.GTA.AppContext.AccountId, this._translateEnum, dateTime, this.QueryPackageCallback, null);       
        }

        /// <summary>
        /// 每一月中每一天统计列表
        /// </summary>
        public void GetList(string url, int userId, TranslateEnum translateEnum,DateTime time)
        {
            // First day of the month, plus one month, minus one day gives the month's last day.
            // Example: 10 Feb 2024 -> 1 Feb -> 1 Mar -> 29 Feb, so days is 29.
            DateTime lastTime = time.AddDays(1 - time.Day).AddMonths(1).AddDays(-1);
            int days = lastTime.Day;
            List<SummaryModel> tt = UsageDetails.SelectEveryDayDetails(url, userId, translateEnum, time).OrderBy(x=>x.Time).ToList();
            List<ShowDeatils> showCount = new List<ShowDeatils>();

            for(int i = 0; i < days; i++)
            {
                ShowDeatils showDeatilss = new ShowDeatils();
                // Drops the time of day so each window starts at midnight.
                DateTime temp = new DateTime(time.Year, time.Month, time.Day);
                // Half-open window [temp + days-i-1, temp + days-i): i = 0 takes the latest date
                // and the last pass takes temp itself, so rows come out newest first. With time on
                // 1 Feb 2024 and days 29, i = 0 covers 29 Feb.
                List<SummaryModel> capacity = tt.FindAll(x => x.Time >= temp.AddDays(days - i - 1) && x.Time < temp.AddDays(days - i)).ToList();
                showDeatilss.CountTime = temp.AddDays(days - i - 1).ToShortDateString();
                int count = 0;
                if(capacity != null && capacity.Count > 0)
                {
                    // Sums only records whose Type matches the stored type; a day with no records
                    // keeps 0.
                    count = capacity.Where(x => x.Type == this._translateEnum).Sum(x => x.Quantity);
                }
                showDeatilss.CountCharacter = count;
                showCount.Add(showDeatilss);
            }
            // Days whose total is 0 are dropped, so the list can hold fewer rows than the month
            // has days, or none at all.
            this._viewModel.EveryDayCount = new ObservableCollection<ShowDeatils>(showCount.FindAll(x=>x.CountCharacter>0).ToList());
        }

        /// <summary>
        /// 线程回调
        /// </summary>
        /// <param name="obj"></param>
        private void QueryPackageCallback(ThreadProxyCallbackResult obj)
        {
            // Runs once the background GetList ends and lowers the wait flag without looking at
            // whether the call reported an error.
            this._viewModel.IsWaiting = false;
        }
    }

    /// <summary>
    /// One row of the daily list: the date as a short date string and the summed quantity.
    /// </summary>
    public class ShowDeatils
    {
        public string CountTime { get; set; }
        public int CountCharacter { get; set; }
    }

    /// <summary>
    /// 视图模型
    /// </summary>
    public class EverydayViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for the PropertyChanged event, whose accessors combine and remove handlers
        /// on it explicitly.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        
        /// <summary>
        /// 1.正在等待中的属性
        /// </summary>
        private bool _isWaiting;
        public bool IsWaiting
        {
            get{ return this._isWaiting;}
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 2.等待信息属性
        /// </summary>
        private string _waitMessage;
        public string WaitMessage
        {
            get {return this._waitMessage;}
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        //绑定数据列表属性
        public ObservableCollection<TranslationDetails> _translationDetails;
        public ObservableCollection<TranslationDetails> TranslationDetails
        {
            get 
            {
                return this._translationDetails;
            }
            set
            {
                if (this._translationDetails != value)
                {
                    this._translationDetails = value;
                    OnPropertyChanged("TranslationDetails");
                }
            }
        }

        //绑定数据列表属性每一天统计列表
        public ObservableCollection<ShowDeatils> _everyDayCount;
        /// <summary>
        /// Replaced wholesale by GetList; the notification fires only when a different collection
        /// reference is assigned.
        /// </summary>
        public ObservableCollection<ShowDeatils> EveryDayCount
        {
            get
            {
                return this._everyDayCount;
            }
            set
            {
                if (this._everyDayCount != value)
                {
                    this._everyDayCount = value;
                    OnPropertyChanged("EveryDayCount");
                }
            }
        }

        // Events
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first so a handler removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler changedEvent = this._propertyChanged;
            if (changedEvent != null)
            {
                changedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
