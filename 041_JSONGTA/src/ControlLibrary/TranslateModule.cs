/*
 * Holds one translation module's usage for a chosen time and loads its per-day breakdown on
 * request. The constructor wires SelectDetails to a handler that calls GetList with
 * HwApiHelper.loginApi and AppContext.AccountId. GetList fetches records through UsageDetails,
 * sums quantities per day and assigns the non-zero days to EveryDayCount, whose setter raises
 * PropertyChanged for bound views.
 */
using GTA.AliTranslate.Models;
using GTA.AliTranslate.Models.Enums;
using JSON.GTA.ControlLibrary.UserUsageDetails;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex;

namespace JSON.GTA.ControlLibrary
{
    public class TranslateModule : INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so that subscribed handlers are left out when the object is
        /// serialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public TranslateModule(TranslateEnum enumTrans, int chara, DateTime dateTime)
        {
            this.Module = enumTrans;
            this.Consumption = chara;
            this.SelectTime = dateTime;
            this.SelectDetails = new SimpleCommand(ExecuteCancelAggregate);
        }
        /// <summary>
        /// This is a public backing field, so assigning it directly bypasses the setter and raises
        /// no change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ShowDeatils> _everyDayCount;
        public ObservableCollection<ShowDeatils> EveryDayCount
        {
            get { return _everyDayCount; }
            set
            {
                if (_everyDayCount != value)
                {
                    _everyDayCount = value;
                    this.OnPropertyChanged("EveryDayCount");
                }
            }
        }
        /// <summary>
        /// The command parameter is ignored, and the module and time come from this instance.
        /// </summary>
        private void ExecuteCancelAggregate(object parameter)
        {
            this.GetList(HwApiHelper.loginApi, AppContext.AccountId, this.Module, this.SelectTime);
        }

        public void GetList(string url, int userId, TranslateEnum translateEnum, DateTime time)
        {

            // Gets the number of days in time's month: go to the first of the month, add one
            // month, then step back one day to reach the last day. Example: 10 Feb 2024 → 1 Feb →
            // 1 Mar → 29 Feb, giving 29.
            int days = time.AddDays(1 - time.Day).AddMonths(1).AddDays(-1).Day;

            List<SummaryModel> trans = UsageDetails.SelectEveryDayDetails(url, userId, translateEnum, time).OrderBy(x => x.Time).ToList();
            List<SummaryModel> eby = new List<SummaryModel>();
            if (translateEnum == TranslateEnum.Translate)
            {
                // For the Translate module, Ebay records are fetched as well and added into the
                // same daily totals.
                eby = UsageDetails.SelectEveryDayDetails(url, userId, TranslateEnum.Ebay, time).OrderBy(x => x.Time).ToList();
            }
            List<ShowDeatils> mbtpCountList = new List<ShowDeatils>();
            for (int i = 0; i < days; i++)
            {
                ShowDeatils SD = new ShowDeatils();
                DateTime dateTime = new DateTime(time.Year, time.Month, time.Day);
                // Windows run backwards from the date part of time: i=0 covers dateTime+(days-1)
                // to dateTime+days, and the last i covers dateTime itself. With time on 1 Feb 2024
                // and 29 days, the list runs from 29 Feb down to 1 Feb.
                List<SummaryModel> summaryModel = trans.FindAll(x => x.Time >= dateTime.AddDays(days - i - 1) && x.Time < dateTime.AddDays(days - i)).ToList();
                SD.CountTime = dateTime.AddDays(days - i - 1).ToShortDateString();
                int count = 0;
                if (summaryModel != null && summaryModel.Count > 0)
                {
                    // Only records whose Type matches the requested module are counted, and a day
                    // with no records stays at 0.
                    count = summaryModel.Where(x => x.Type == translateEnum).Sum(x => x.Quantity);
                }
                SD.CountCharacter = count;
                if (translateEnum == TranslateEnum.Translate)
                {
                    List<SummaryModel> ebys = eby.FindAll(x => x.Time >= dateTime.AddDays(days - i - 1) && x.Time < dateTime.AddDays(days - i)).ToList();
                    if (ebys != null && ebys.Count > 0)
                    {
                        count += ebys.Where(x => x.Type == TranslateEnum.Ebay).Sum(x => x.Quantity);
                    }
                    SD.CountCharacter = count;
                }
                mbtpCountList.Add(SD);

            }
            // Days whose total is not above zero are dropped, and a new collection is assigned so
            // that the setter notifies.
            this.EveryDayCount = new ObservableCollection<ShowDeatils>(mbtpCountList.FindAll(x => x.CountCharacter > 0).ToList());
        }

        public DateTime SelectTime { get; set; }

        public TranslateEnum Module { get; set; }
        /// <summary>
        /// 字符数
        /// </summary>
        public int Consumption { get; set; }

        public SimpleCommand SelectDetails { get; private set; }
    }

}
