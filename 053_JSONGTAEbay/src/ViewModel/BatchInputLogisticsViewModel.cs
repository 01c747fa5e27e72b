/*
 * Holds the editable logistics rows for a batch of packages. CheckNewRecordIsComplete guards
 * leaving a newly added row, and RemoveItem deletes a row after confirmation. SaveLogistics copies
 * each row onto its package and saves it through OrderBLL.UpdatePackage. Failed package ids are
 * collected into one message, and SaveFinish is raised only when no row failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;

namespace JSON.GTA.Ebay.ViewModel
{
    /// <summary>
    /// 批量录入物流（BatchInputLogistics）：每行一个包裹的运单号、运输方式、重量、运费、备注和邮政账户；
    /// 保存时逐个写回包裹，全部成功才引发 SaveFinish
    /// </summary>
    public class BatchInputLogisticsViewModel : INotifyPropertyChanged
    {
        private readonly OrderBLL _orderBll;
        private LogisticsInfo _selectedItem;

        /// <summary>
        /// logisticsInfoList 为空时是空表（新录入），否则编辑这些行
        /// </summary>
        public BatchInputLogisticsViewModel(OrderBLL orderBll, IList<LogisticsInfo> logisticsInfoList)
        {
            if (orderBll == null)
                throw new ArgumentNullException("orderBll");
            _orderBll = orderBll;
            // The rows are copied into a new collection, so adding or removing rows does not
            // change the caller's list.
            Items = new ObservableCollection<LogisticsInfo>(logisticsInfoList ?? new LogisticsInfo[0]);
        }

        public ObservableCollection<LogisticsInfo> Items { get; private set; }

        public LogisticsInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public event EventHandler SaveFinish;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 选中的新行（IsPartVerify）没有包裹号时问是否删除，有错误时提示并返回 false；否则该行通过校验
        /// </summary>
        public bool CheckNewRecordIsComplete()
        {
            var item = SelectedItem;
            // Passes without checks when nothing is selected, when the row is not a new one
            // awaiting verification, or when it was already removed.
            if (item == null || !item.IsPartVerify || !Items.Contains(item))
                return true;
            // A new row without a package id is removed only if the user answers Yes. On No it
            // goes on to normal validation.
            if (string.IsNullOrWhiteSpace(item.PackageId) && MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
            {
                Items.Remove(item);
                return true;
            }
            string error = item.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
            // Clearing the flag marks the row as verified, so later calls pass it straight
            // through.
            item.IsPartVerify = false;
            return true;
        }

        public void RemoveItem(LogisticsInfo item)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
                Items.Remove(item);
        }

        /// <summary>
        /// 把每行的物流信息写入其包裹并保存；失败的包裹号一并提示，全部成功时引发 SaveFinish
        /// </summary>
        public void SaveLogistics()
        {
            var errors = new List<string>();
            // A snapshot is iterated so the collection can change while saving without breaking
            // the loop.
            foreach (var item in Items.ToArray())
            {
                var package = item.Data;
                if (package == null)
                {
                    // A row without package data cannot be saved and is reported as failed.
                    errors.Add(item.PackageId);
                    continue;
                }
                try
                {
                    package.TrackingNumber = item.TrackingNumber;
                    package.ShippingCarrierUsed = item.BuyerSelectLogistics;
                    package.GrossWeight = item.Weight;
                    // Freight and memo only overwrite the package when the row provides them.
                    if (item.Freight.HasValue)
                        package.ShippingServiceCost = item.Freight.Value;
                    if (item.Memo != null)
                        package.LocalShippingRemark = item.Memo;
                    _orderBll.UpdatePackage(package.OwnerInvoice, package, item.PostAccountId, item.PostAccountName, item.PostAccountAddress, item.ReturnPostOffice);
                }
                catch (Exception)
                {
                    // A failure is recorded and the remaining rows are still saved. Fields already
                    // assigned to the package object before the failure stay assigned.
                    errors.Add(item.PackageId);
                }
            }
            if (errors.Count > 0)
            {
                // The failed ids are listed in one message, joined with "、". For example, failures
                // on P1 and P2 show "P1、P2".
                MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail, string.Join("、", errors)));
                return;
            }
            // Raised only after every row saved without error.
            if (SaveFinish != null)
                SaveFinish(this, EventArgs.Empty);
        }
    }
}
