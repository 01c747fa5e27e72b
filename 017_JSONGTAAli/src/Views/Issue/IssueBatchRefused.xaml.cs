/*
 * Window for refusing disputes in a batch; every button handler passes the work on to
 * IssueBatchRefusedViewModel, which holds the rows. Buttons on a row carry that row's key in their
 * Tag, converted to a string, and the view model finds the row from that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views.Issue
{
    /// <summary>
    /// 批量拒绝纠纷：每个未达成的对方方案一行，填写卖家方案（退款或退货退款、金额、说明、证据图片、退货地址）后逐行或全部提交
    /// </summary>
    public partial class IssueBatchRefused : BaseWindow
    {
        private readonly IssueBatchRefusedViewModel _viewModel;

        public IssueBatchRefused(AliIssueInfo[] infos)
        {
            InitializeComponent();
            DataContext = _viewModel = new IssueBatchRefusedViewModel(infos);
        }

        private void BatchSubmit_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.BatchSubmitExecute();
        }

        private void RemoveSubmiteds_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveSubmiteds();
        }

        private void BatchFill_Click(object sender, RoutedEventArgs e)
        {
            // Batch fill applies only to ticked rows. The clicked button's Tag names what to fill,
            // and it becomes null when the Tag is not a string.
            var selected = listView.SelectedItems.Cast<IssueRefused>().ToArray();
            if (selected.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请勾选选中项!");
                return;
            }
            _viewModel.BatchFillSelect(selected, ((FrameworkElement)sender).Tag as string);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SubmitExecute(Convert.ToString(((FrameworkElement)sender).Tag));
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ResetIssuceInfo(Convert.ToString(((FrameworkElement)sender).Tag));
        }

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> images;
            // When the picker returns false nothing is passed on. Otherwise each chosen image goes
            // to the row named by the Tag as its absolute URI string.
            if (SelectImageHelper.SelectLocalImages(out images, true, true, true))
                _viewModel.UpdateImages(images.Select(i => i.AbsoluteUri).ToArray(), Convert.ToString(((FrameworkElement)sender).Tag));
        }

        private void RemoveImage_Click(object sender, RoutedEventArgs e)
        {
            // The remove button's Tag holds the evidence image itself; any other Tag is ignored.
            var image = ((FrameworkElement)sender).Tag as EvidenceImages;
            if (image != null)
                _viewModel.RemoveImage(image);
        }
    }
}
