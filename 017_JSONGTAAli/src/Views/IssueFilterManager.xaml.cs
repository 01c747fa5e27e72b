/*
 * Provides the window for creating, editing, copying and deleting an issue filter, along with a
 * small ICommand implementation. The constructor builds an IssueFilterViewModel from the optional
 * filter and sets it as the DataContext. It then preselects the filter's statuses in downloadShop
 * by display name. Saving checks the view model's Error text, converts the selected display names
 * back to AliIssueStatusEnum values and passes them to SaveOrEditorFilterFile, closing only on
 * success. The other handlers edit the view model's collections through text input dialogs,
 * selection dialogs, per-item removal or clear-all.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ICommand whose behaviour comes from two assignable delegates; CanExecuteChanged is raised
    /// only when RaiseCanExecuteChanged is called, so callers must call it after anything the
    /// CanExecuteCommand predicate depends on changes.
    /// </summary>
    internal class DelegateCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public Action<object> ExecuteCommand;
        public Func<object, bool> CanExecuteCommand;

        public bool CanExecute(object parameter)
        {
            // With no predicate assigned the command always reports that it can execute.
            return CanExecuteCommand == null ? true : CanExecuteCommand(parameter);
        }

        public void Execute(object parameter)
        {
            // Executing with no action assigned does nothing.
            if (ExecuteCommand != null)
            {
                ExecuteCommand(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// IssueFilterManager.xaml 的交互逻辑
    /// </summary>
    public partial class IssueFilterManager : BaseWindow
    {
        IssueFilterViewModel _viewModel;
        /// <summary>
        /// Set only when an existing filter is passed in; it stays null for a new filter.
        /// </summary>
        IssueFilter model;
        public IssueFilterManager(IssueFilter filter = null)
        {
            this.DataContext = _viewModel = new IssueFilterViewModel(filter);
            InitializeComponent();
            if (filter != null)
            {
                this.model = filter;
                // Statuses are stored as enum values but downloadShop shows display names, so each
                // value is converted before being preselected; Save_Click performs the reverse
                // lookup.
                var status = new List<string>();
                filter.IssueStatus.ToList().ForEach(i =>
                {
                    status.Add(DisplayHelper.GetDisplayName(i));
                });
                downloadShop.SelectedItems = status;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Error joins every non-empty validation message, so an empty or whitespace result
                // means every checked field passed.
                if (string.IsNullOrWhiteSpace(_viewModel.Error))
                {
                    var status = new List<AliIssueStatusEnum>();
                    if (downloadShop.SelectedItems != null)
                    {
                        var tator = downloadShop.SelectedItems.GetEnumerator();
                        // Maps each status's display name back to its enum value; ToDictionary
                        // throws if two values share a display name, and the catch below shows
                        // that message.
                        var dict = ((AliIssueStatusEnum[])Enum.GetValues(typeof(AliIssueStatusEnum))).Select(item => item).ToDictionary(k => DisplayHelper.GetDisplayName(k), x => x);
                        while (tator.MoveNext())
                        {
                            // Selected items whose text matches no display name are skipped
                            // instead of failing the save.
                            if (dict.Keys.Contains(tator.Current.ToString()))
                            {
                                status.Add(dict[tator.Current.ToString()]);
                            }

                        }
                    }
                    // When the business layer reports failure the window stays open with the
                    // user's input intact.
                    if (_viewModel.SaveOrEditorFilterFile(status.ToArray()))
                    {
                        this.Close();
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, _viewModel.Error));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the conversion or the save is shown in a message box instead
                // of leaving the click handler.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(string.Format("确定删除 <b>{0}</b> ", _viewModel.FilterName)))
            {
                // Deletion uses the Id of the filter that was passed to the constructor.
                _viewModel.DeleteFilterFile(model.Id);
                this.Close();
            }
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确认另存为新的模版"))
            {
                // Only a filter loaded with an Id gets the suffix appended to its name, and the
                // save then runs through the same validation and save path as Save_Click.
                if (_viewModel.HasId)
                {
                    _viewModel.FilterName += "_另存";
                }
                Save_Click(sender, e);
            }
        }

        private void SelAllIssue_Click(object sender, RoutedEventArgs e)
        {
            this.downloadShop.SelectAll();
        }

        /// <summary>
        /// Inverts the selection: every item not currently selected becomes the new selection and
        /// every selected item is dropped, so items A, B and C with B selected end with A and C
        /// selected.
        /// </summary>
        private void UnSelAllIssue_Click(object sender, RoutedEventArgs e)
        {
            var unselect = new List<string>();
            foreach (var item in this.downloadShop.Items)
            {
                var falg = true;
                foreach (var select in downloadShop.SelectedItems)
                {
                    if (select == item)
                    {
                        falg = false;
                        break;
                    }
                }
                if (falg)
                {
                    unselect.Add(item.ToString());
                }
            }
            downloadShop.SelectedItems = unselect;
        }

        private void AddSkuProperties_Click(object sender, RoutedEventArgs e)
        {
            var text = string.Empty;
            if (InputDialog.ShowInputDialog("请输入属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true, ref text))
            {
                // Each non-empty line becomes one entry, with no trimming; a value already in the
                // list or earlier in the same input is added once, so lines a, b, a add only a and
                // b.
                var list = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in list)
                {
                    if (!_viewModel.SkuProperties.Contains(item))
                    {
                        _viewModel.SkuProperties.Add(item);
                    }
                }
            }
        }

        private void RmoveAllSkuProperties_Click(object sender, RoutedEventArgs e)
        {
            // No confirmation is asked when the list is already empty.
            if (_viewModel.SkuProperties.Count > 0 && MessageBoxHelper.Confirm("确定移除所有属性？"))
            {
                _viewModel.SkuProperties.Clear();
            }
        }

        private void AddSkuCode_Click(object sender, RoutedEventArgs e)
        {
            var text = string.Empty;
            if (InputDialog.ShowInputDialog("请输入商家编码(每个单独一行)", true, ref text))
            {
                // Uses the same line splitting and duplicate skipping as the SKU property input.
                var list = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in list)
                {
                    if (!_viewModel.SkuCode.Contains(item))
                    {
                        _viewModel.SkuCode.Add(item);
                    }
                }
            }
        }

        private void RmoveAllSkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SkuCode.Count > 0 && MessageBoxHelper.Confirm("确定移除所有商家编码？"))
            {
                _viewModel.SkuCode.Clear();
            }
        }

        private void AddCountryName_Click(object sender, RoutedEventArgs e)
        {
            var window = new SelectCountry(_viewModel.CountryName);
            if (window.ShowDialog() == true)
            {
                // The dialog receives the current countries, and on OK its result replaces the
                // whole collection, so the setter raises a change notification for the new
                // instance.
                _viewModel.CountryName = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.CountryCode>(window.CountryList);
            }
        }

        private void RmoveAllCountryName_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CountryName.Count > 0 && MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                _viewModel.CountryName.Clear();
            }
        }

        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            var window = new SelectShops(_viewModel.Shops);
            if (window.ShowDialog() == true)
            {
                // Follows the same replace-on-OK pattern as the country selection.
                _viewModel.Shops = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.OnlineShop>(window.Shops);
            }
        }

        private void RmoveAllShop_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Shops.Count > 0 && MessageBoxHelper.Confirm("确定移除所有店铺？"))
            {
                _viewModel.Shops.Clear();
            }
        }

        /// <summary>
        /// Removes one entry from whichever list the clicked button targets; the XAML must set
        /// CommandTarget to the ItemsControl and CommandParameter to the item, and that ItemsSource
        /// must implement IList, as the ObservableCollection properties do.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            //删除
            var item = sender as Button;
            ((item.CommandTarget as ItemsControl).ItemsSource as IList).Remove(item.CommandParameter);
        }



    }
}
