/*
 * Collects filter settings for downloading eBay orders and exposes them as properties after the
 * dialog returns true. The user chooses whether the date range applies to modification time or
 * creation time. OK_Click then fills either the modification pair or the creation pair, nulling
 * the other. Status is read live from the list box: the chosen statuses when Assign is selected,
 * or a single All value otherwise. statusKind_SelectionChanged remembers the assigned selection in
 * a field while All is chosen and restores it on switching back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// DownloadOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadOrder : BaseWindow
    {
        public DownloadOrder()
        {
            InitializeComponent();

            statusKind.ItemsSource = Enum.GetValues(typeof(StatusKind));
            OrderLoadTime.ItemsSource = Enum.GetValues(typeof(OrderTime));
            // Only these four statuses are offered for manual selection.
            orderStatus.ItemsSource = new EbayOrderStatusCodeType[] 
			{
                EbayOrderStatusCodeType.Active, 
				EbayOrderStatusCodeType.Cancelled, 
				EbayOrderStatusCodeType.Completed, 
				EbayOrderStatusCodeType.Inactive 
			};

            // The defaults are Assign for the status mode and modification time for the date
            // range.
            statusKind.SelectedItem = StatusKind.Assign;
            OrderLoadTime.SelectedItem = OrderTime.ModTime;
        }

        /// <summary>
        /// Set by OK_Click only when modification time is chosen, and null after OK when creation
        /// time is chosen.
        /// </summary>
        public DateTime? ModStartTime
        {
            get;
            private set;
        }

        public DateTime? ModEndTime
        {
            get;
            private set;
        }

        /// <summary>
        /// The creation-time range, set only when creation time is chosen, and null after OK when
        /// modification time is chosen.
        /// </summary>
        public DateTime? StartTime
        {
            get;
            private set;
        }

        public DateTime? EndTime
        {
            get;
            private set;
        }

        public EbayOrderStatusCodeType[] Status
        {
            get
            {
                // The value is evaluated on each read, so it reflects the list box at that moment
                // rather than a value captured at OK.
                if (statusKind.SelectedItem as StatusKind? == StatusKind.Assign)
                    return orderStatus.SelectedItems.Cast<EbayOrderStatusCodeType>().ToArray();

                return new EbayOrderStatusCodeType[] { EbayOrderStatusCodeType.All };
            }
        }


        /// <summary>
        /// Holds the assigned statuses while All is selected. It starts as just Active, which is
        /// what Assign restores the first time.
        /// </summary>
        private EbayOrderStatusCodeType[] status = new EbayOrderStatusCodeType[] 
		{ 
			EbayOrderStatusCodeType.Active
		};

        private enum OrderTime
        {
            [Display(ResourceType = typeof(Keywords), Name = "OrderModTime")]
            ModTime,
            [Display(ResourceType = typeof(Keywords), Name = "OrderCreateTime")]
            CreateTime
        }

        private enum StatusKind
        {
            [Display(ResourceType = typeof(Keywords), Name = "EbayStatusKindForAll")]
            All,
            [Display(ResourceType = typeof(Keywords), Name = "StatusKindForAssign")]
            Assign
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            OrderTime? orderType = OrderLoadTime.SelectedItem as OrderTime?;

            if (orderType.HasValue)
            {
                if (orderType == OrderTime.ModTime)
                {
                    // Missing ends default to a range from 29 days ago up to now, which stays
                    // under the 30-day limit checked below.
                    if (dateTimeRangKind.StartDateTime != null)
                        ModStartTime = dateTimeRangKind.StartDateTime;
                    else
                        ModStartTime = DateTime.Now.AddDays(-29);


                    if (dateTimeRangKind.EndDateTime != null)
                        ModEndTime = dateTimeRangKind.EndDateTime;
                    else
                        ModEndTime = DateTime.Now;

                    StartTime = null;
                    EndTime = null;
                }
                else
                {
                    if (dateTimeRangKind.StartDateTime != null)
                        StartTime = dateTimeRangKind.StartDateTime;
                    else
                        StartTime = new DateTime(1990, 1, 1, 0, 0, 0);

                    if (dateTimeRangKind.EndDateTime != null)
                        EndTime = dateTimeRangKind.EndDateTime;
                    else
                        EndTime = DateTime.Now;

                    ModStartTime = null;
                    ModEndTime = null;
                }
            }

            StatusKind? kind = statusKind.SelectedItem as StatusKind?;
            // Status is validated after the time properties are assigned, so they stay set even
            // when this check rejects the input.
            if (!kind.HasValue || (kind == StatusKind.Assign && orderStatus.SelectedItems.Count <= 0))
            {
                MessageBoxHelper.ShowDialogMessage(Lang.MustSelectedOrderStatus);
                return;
            }

            if (ModStartTime != null && ModEndTime != null)
            {
                // A modification range longer than 30 days is rejected; for example, 30.5 days
                // fails while exactly 30 passes.
                if ((Convert.ToDateTime(ModEndTime) - Convert.ToDateTime(ModStartTime)).TotalDays > 30)
                {
                    MessageBoxHelper.ShowDialogMessage(lang.OrderSpan);
                    return;
                }
            }

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void statusKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatusKind? kind = statusKind.SelectedItem as StatusKind?;

            // With no kind selected, the box is set back to Assign.
            if (kind.HasValue)
            {
                if (kind == StatusKind.Assign)
                {
                    // Switching to Assign replaces any selection with the remembered statuses and
                    // enables the list.
                    orderStatus.SelectedItems.Clear();
                    foreach (EbayOrderStatusCodeType st in status)
                        orderStatus.SelectedItems.Add(st);
                    orderStatus.IsEnabled = true;
                }
                else
                {
                    // Switching to All stores the current selection before clearing it, so a later
                    // switch back restores it.
                    status = orderStatus.SelectedItems.Cast<EbayOrderStatusCodeType>().ToArray();
                    orderStatus.SelectedItems.Clear();

                    orderStatus.IsEnabled = false;
                }

            }
            else
                statusKind.SelectedItem = StatusKind.Assign;
        }
    }
}
