/*
 * Shows a dialog for choosing how far back orders are taken and whether finished orders are
 * archived. The chosen period is turned into a cutoff date by SelectDateTime. The period is stored
 * as an enum name under the key SettingFileName and restored by GetSetting when the dialog opens.
 * The archive flag is stored under its own key as soon as its checkbox handler runs, independently
 * of OK or Cancel.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SeparateOrderSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SeparateOrderSetting : BaseWindow
    {
        private const string SettingFileName = "SeparateOrderSetting.txt";

        public SeparateOrderSetting()
        {
            InitializeComponent();
            // The stored archive flag is read through ToBoolean(true) when the dialog opens.
            this.isArchiveEndOrder.IsChecked = AppUtility.ReadForSetting("IsArchiveEndOrder").ToBoolean(true);
            // The order of these items matters: GetSetting's fallback index 1 selects Month6.
            this.cbxDateTime.ItemsSource = new SeparateOrderTime[] { SeparateOrderTime.Year1, SeparateOrderTime.Month6, SeparateOrderTime.Month3, SeparateOrderTime.Month1, SeparateOrderTime.Day10, SeparateOrderTime.All };
            this.GetSetting();
        }

        #region 公开属性
        /// <summary>
        /// 获取选择的时间日期
        /// </summary>
        public DateTime? SelectDateTime
        {
            get
            {
                DateTime dateTimeNow = DateTime.Now;
                switch (((SeparateOrderTime)this.cbxDateTime.SelectedItem))
                {
                    case SeparateOrderTime.All: return null;
                    case SeparateOrderTime.Day10:
                        {
                            // The cutoff is today's midnight minus ten days. For example, on 15
                            // May it gives 5 May 00:00.
                            return new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day).AddDays(-10);
                        }
                    case SeparateOrderTime.Month1:
                        {
                            // Month-based periods count back from the first of the current month.
                            // For example, on 15 May, Month3 gives 1 February and Year1 gives 1
                            // May of the previous year.
                            return new DateTime(dateTimeNow.Year, dateTimeNow.Month, 1).AddMonths(-1);
                        }
                    case SeparateOrderTime.Month3:
                        {
                            return new DateTime(dateTimeNow.Year, dateTimeNow.Month, 1).AddMonths(-3);
                        }
                    case SeparateOrderTime.Month6:
                        {
                            return new DateTime(dateTimeNow.Year, dateTimeNow.Month, 1).AddMonths(-6);
                        }

                    case SeparateOrderTime.Year1:
                        {
                            return new DateTime(dateTimeNow.Year, dateTimeNow.Month, 1).AddMonths(-12);
                        }


                    // All, and any value without a case here, means there is no cutoff date.
                    default: return null;
                }
            }
        }

        /// <summary>
        /// 获取 一键转单后是否显示
        /// </summary>
        public bool IsShow
        {
            get
            {
                // Comparing with true makes an unchecked or indeterminate checkbox read as false.
                return this.isShow.IsChecked == true;
            }
        }

        /// <summary>
        /// 是否归档完成的订单
        /// </summary>
        public bool IsArchiveEndOrder
        {
            get
            {
                return this.isArchiveEndOrder.IsChecked == true;
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 获取设置
        /// </summary>
        private void GetSetting()
        {
            try
            {
                // The stored text must be an exact enum name. Enum.Parse throws on empty or
                // unknown text, and the catch then selects Month6.
                this.cbxDateTime.SelectedItem = (SeparateOrderTime)Enum.Parse(typeof(SeparateOrderTime), AppUtility.ReadForSetting(SettingFileName));
            }
            catch
            {
                this.cbxDateTime.SelectedIndex = 1;
            }
        }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The enum name saved here is the form GetSetting parses back. A failed save is
                // ignored and the dialog still confirms.
                AppUtility.SaveForSetting(SettingFileName, this.cbxDateTime.SelectedItem.ToString());
            }
            catch { }
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        private void isArchiveEndOrder_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is saved the moment this handler runs, so Cancel does not undo it.
                AppUtility.SaveForSetting("IsArchiveEndOrder", (this.isArchiveEndOrder.IsChecked == true).ToString());
            }
            catch { }
        }
        #endregion
    }
}
