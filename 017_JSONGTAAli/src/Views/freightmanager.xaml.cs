/*
 * Manages the list of freight templates through QuickTemplateBLL, which is also the data context
 * and holds the IsWaiting and WaitMessage values the window shows. Each long action sets those
 * values, runs the BLL call through ThreadProxy.Execute and clears them in the callback. Add and
 * Update open CustomFreight. Delete and Copy act on the LogisticsFreight stored in the clicked
 * link's Tag.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity.Logistics;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 自定义运费模板
    /// </summary>
    public partial class FreightManager : ControlLibrary.BaseWindow
    {
        #region - Field -
        /// <summary>
        /// 运费设置
        /// </summary>
        private QuickTemplateBLL _quickTemplate;
        #endregion
        #region - Constructs -
        public FreightManager()
        {
            InitializeComponent();
            this.DataContext = _quickTemplate = QuickTemplateBLL.CreateInstances();
            // Loads the list at once unless Freights.IsEmptyAndGreaterThanZero() returns true for
            // the collection the instance already holds.
            if (!_quickTemplate.Freights.IsEmptyAndGreaterThanZero()) this.Refresh();
        }
        #endregion
        #region - Event Handle -
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's result is not used and the list is not reloaded afterwards;
            // Refresh_Click reloads it.
            CustomFreight f = new CustomFreight();
            f.ShowDialog();
        }
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            LogisticsFreight freight = (sender as Hyperlink).Tag as LogisticsFreight;
            // The listed object itself is passed, so a template with MemberId 0 opens read-only.
            CustomFreight f = new CustomFreight(freight);
            f.ShowDialog();
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var content = sender as Hyperlink;
            LogisticsFreight freight = content.Tag as LogisticsFreight;
            if (ControlLibrary.MessageBoxHelper.ConfirmYesNo("确定删除(" + freight.Name + ")?"))
            {
                _quickTemplate.IsWaiting = true;
                _quickTemplate.WaitMessage = "正在删除，请稍后";
                // DeleteFreight takes the template's SeqId; the success message shows only for a
                // true result, and the list is not reloaded here.
                ThreadProxy.Execute<bool>(
                       () => _quickTemplate.DeleteFreight(freight.SeqId),
                       (result) =>
                       {
                           _quickTemplate.IsWaiting = false;
                           _quickTemplate.WaitMessage = String.Empty;
                           if (result.HasError)
                           {
                               ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                               return;
                           }
                           if (result.Result is Boolean && (result.Result as Boolean?) == true)
                           {
                               ControlLibrary.MessageBoxHelper.ShowMessage("删除成功");
                           }
                       });
            }
        }
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }
        /// <summary>
        /// Replaces the whole collection with a new ObservableCollection built from GetFreights
        /// rather than editing it in place; the callback only clears the wait state and shows no
        /// error.
        /// </summary>
        public void Refresh()
        {
            _quickTemplate.IsWaiting = true;
            _quickTemplate.WaitMessage = "正在加载，请稍后...";
            ThreadProxy.Execute(
                   () => { _quickTemplate.Freights = new System.Collections.ObjectModel.ObservableCollection<LogisticsFreight>(_quickTemplate.GetFreights()); },
                   (result) =>
                   {
                       _quickTemplate.IsWaiting = false;
                       _quickTemplate.WaitMessage = String.Empty;
                   });
        }
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var content = sender as Hyperlink;
            LogisticsFreight freight = content.Tag as LogisticsFreight;
            String name = String.Empty;
            // Nothing changes if the name dialog is not confirmed.
            if (ControlLibrary.InputDialog.ShowInputDialog("模版名称", ref name))
            {
                // The clicked row's own object gets SeqId 0 and the new name before
                // SaveFreightData. On success the reload replaces the whole list with fresh items.
                freight.SeqId = 0;
                freight.Name = name;

                _quickTemplate.IsWaiting = true;
                _quickTemplate.WaitMessage = "正在加载，请稍后...";

                ThreadProxy.Execute(
                    () =>
                    {
                        var isSuccess = _quickTemplate.SaveFreightData(freight);
                        if (isSuccess)
                        {
                            _quickTemplate.Freights = new System.Collections.ObjectModel.ObservableCollection<LogisticsFreight>(_quickTemplate.GetFreights());
                        }
                    },
                    (result) =>
                    {
                        _quickTemplate.IsWaiting = false;
                        _quickTemplate.WaitMessage = String.Empty;
                        // A false result from SaveFreightData neither reloads nor shows a message;
                        // only exceptions are reported.
                        if (result.HasError) ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                    });
            }
        }
        #endregion

    }
}
