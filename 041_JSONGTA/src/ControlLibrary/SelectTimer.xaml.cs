/*
 * Dialog for choosing a scheduled publish time, a time zone and an interval. The constructor fills
 * the zone list from DateTimeType and restores the last zone and interval from a settings file.
 * Ok_Click validates the time, converts an American time with UsTimeToCnTimeConverter, saves the
 * zone and interval back to the same file and closes with true. The caller then reads SelectTime,
 * IntervalTime and TimeZone.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectTimer.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTimer : BaseWindow
    {
        public SelectTimer()
        {
            {
                InitializeComponent();


                this.Types = Enum.GetValues(typeof(DateTimeType)).OfType<DateTimeType>().ToArray();

                this.timezone.ItemsSource = this.Types;
                // These defaults apply until the saved settings below override them: the second
                // DateTimeType value and an interval of 0.
                this.timezone.SelectedIndex = 1;
                this.intervaltime.Text = "0";

                List<string> printSetting = new List<string>();
                try
                {
                    // The file holds a two-entry list, zone name then interval, in the order
                    // Ok_Click writes it. Any exception, such as a missing file or a list with too
                    // few entries, is swallowed and leaves whatever defaults or values were
                    // already set.
                    printSetting = SerializeHelper.Deserialize<List<string>>(System.IO.Path.Combine(AppUtility.SettingsPath, "ScheduledPublishingSettings.txt"), SerializeType.ForSetting);

                    if (printSetting != null)
                    {
                        timezone.SelectedValue = Types.FirstOrDefault(o => o.ToString() == printSetting[0]);
                    }
                    this.intervaltime.Text = printSetting[1].ToString();
                }
                catch
                {

                }
            }
        }
        /// <summary>发布时间</summary>
        public DateTime? SelectTime { get; private set; }

        /// <summary>间隔时间</summary>
        public int? IntervalTime { get; private set; }
        /// <summary>时区</summary>
        public string TimeZone { get; private set; }

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.SelectTime = this.timer.SelectedDateTime;
            this.IntervalTime = this.intervaltime.Text.ToInt32();
            this.TimeZone = timezone.SelectedItem.ToString();

            if (this.SelectTime == null)
            {
                MessageBoxHelper.ShowMessage("请选择发布时间！");
                return;
            }
            // Both limits are checked against local DateTime.Now before any zone conversion; at
            // 10:00, 11:00 is rejected, 11:01 is accepted, and anything later than 10:00 thirty
            // days on is rejected.
            if (this.SelectTime <= DateTime.Now.AddHours(1))
            {
                MessageBoxHelper.ShowMessage("请选择大于当前一个小时的时间！");
                return;
            }
            if (this.SelectTime > DateTime.Now.AddDays(30))
            {
                MessageBoxHelper.ShowMessage("请选择最近30天内的时间！");
                return;
            }



            // TimeZone is the enum name produced by ToString, so the cases must match DateTimeType
            // member names; any other value leaves SelectTime unchanged.
            switch (TimeZone)
            {
                case "AmericanTime":
                    this.SelectTime = SelectTime.UsTimeToCnTimeConverter();
                    break;
                case "BeijingTime":
                    this.SelectTime = SelectTime;
                    break;
                default:
                    break;
            }
            // The settings are saved only after validation succeeds, so a rejected attempt does
            // not change the remembered zone and interval.
            var list = new List<string>() { TimeZone, IntervalTime.ToString() };
            AppUtility.SaveForSetting("ScheduledPublishingSettings.txt", SerializeHelper.Serialize(list, SerializeType.ForSetting));

            this.DialogResult = true;


        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        DateTimeType[] _types;
        public DateTimeType[] Types
        {
            get { return _types; }
            set
            {
                // Change notification is raised only when a different array is assigned.
                if (_types != value)
                {
                    _types = value;
                    OnPropertyChanged("Types");
                }
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanged, excluded from serialization.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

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
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
