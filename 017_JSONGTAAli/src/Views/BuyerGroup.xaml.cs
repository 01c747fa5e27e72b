/*
 * Edits or creates a buyer group in a dialog whose form binds to a working AliBuyerGroup. With no
 * group passed, a new group is made and the delete button hidden. Otherwise the group's stored
 * country codes are matched to CountryCode entries from CountryCodeBll, the form binds to the
 * object returned by Conle(), and the passed group is kept for Save. Save checks the name,
 * requires countries for auto groups and blocks countries already held by another group. It then
 * saves through BuyerBLL and, for auto groups, runs AutoMoveTo in the background before the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BuyerGroup.xaml 的交互逻辑
    /// </summary>
    public partial class BuyerGroup
    {
        /// <summary>
        /// Business layer that supplies the groups and buyer items and carries out the save, delete
        /// and auto-move operations.
        /// </summary>
        private readonly BuyerBLL _buyerBLL;
        /// <summary>
        /// The object the form binds to; edits land here until Save passes it on or copies its
        /// country settings out.
        /// </summary>
        private readonly AliBuyerGroup _buyerGroup;
        /// <summary>
        /// Stays null for a new group, and Save uses that to choose between saving the working
        /// object and updating this passed-in instance.
        /// </summary>
        private readonly AliBuyerGroup _buyerGroupOriginal;

        public BuyerGroup(BuyerBLL buyerBLL, AliBuyerGroup buyerGroup = null)
        {
            if (buyerBLL == null)
            {
                throw new ArgumentNullException("buyerBLL");
            }

            InitializeComponent();
            this._buyerBLL = buyerBLL;

            if (buyerGroup == null)
            {
                this.delete.Visibility = System.Windows.Visibility.Collapsed;
                this._buyerGroup = new AliBuyerGroup();
            }
            else
            {
                // Rebuilds ContainCountries from the stored code strings so the list can show
                // country entries; codes with no match in CountryCodeBll's list are dropped, and a
                // null or empty code list leaves ContainCountries as it was passed.
                if (buyerGroup.ContainCountryCodes != null && buyerGroup.ContainCountryCodes.Count > 0)
                {
                    var countryCodes = new List<string>();
                    buyerGroup.ContainCountryCodes.ForEach((t) =>
                    {
                        countryCodes.Add(t);
                    });
                    buyerGroup.ContainCountries = new System.Collections.ObjectModel.ObservableCollection<CountryCode>(CountryCodeBll.EnsureInstance().CountryCodes.Where((t) => countryCodes.Contains(t.Code)));
                }

                this._buyerGroup = buyerGroup.Conle();

                this._buyerGroupOriginal = buyerGroup;
            }
            // The whole form binds to the working group, so AddCountry, remove-all and the
            // per-item delete buttons change it directly.
            this.DataContext = this._buyerGroup;
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.groupName.Text))
            {
                MessageBoxHelper.ShowDialogMessage(RSEntity.GroupNameRequired);
                this.groupName.Focus();
                return;
            }

            // Only auto groups need at least one country; a manual group may be saved with none.
            if (_buyerGroup.IsAutoGroup)
            {
                if (_buyerGroup.ContainCountries == null || _buyerGroup.ContainCountries.Count < 1)
                {
                    MessageBoxHelper.ShowDialogMessage("分组国家不能为空");
                    return;
                }
            }

            List<string> ExistSameCountry = null;
            // Example: another group holds codes US and CA while this one holds CA and DE, so the
            // list is CA, the message shows CA's Chinese name, and nothing is saved.
            if (IsExistSameCountry(out ExistSameCountry))
            {
                if (ExistSameCountry != null && ExistSameCountry.Count > 0)
                {
                    var countryName = CountryCodeBll.EnsureInstance().CountryCodes.Where((t) => ExistSameCountry.Contains(t.Code)).ToList().Select((t) => t.CnName).ToList();
                    MessageBoxHelper.ShowDialogMessage(string.Format("国家【{0}】已存在在其他分组中，请先移除这些国家", string.Join("、", countryName.ToArray())));
                    return;                
                }
            }
            else
            {
                // Reached only when no country overlaps with another group.
                if (this._buyerGroupOriginal == null)
                {
                    this._buyerBLL.SaveGroup(this._buyerGroup, this.groupName.Text, this.groupDesc.Text);
                }
                else
                {
                    // For an existing group only the countries, codes and auto flag are copied
                    // onto the original; name and description reach SaveGroup as arguments.
                    this._buyerGroupOriginal.ContainCountries = this._buyerGroup.ContainCountries;
                    this._buyerGroupOriginal.ContainCountryCodes = this._buyerGroup.ContainCountryCodes;
                    this._buyerGroupOriginal.IsAutoGroup=this._buyerGroup.IsAutoGroup;
                    this._buyerBLL.SaveGroup(this._buyerGroupOriginal, this.groupName.Text, this.groupDesc.Text);
                }

                if (_buyerGroup.IsAutoGroup)
                {
                    // Runs AutoMoveTo on all current buyer items with this group through
                    // ThreadProxy, and the dialog stays open until AutoMoveToCallback sets
                    // DialogResult.
                    ThreadProxy.Execute(this._buyerBLL.AutoMoveTo, this._buyerBLL.Items.ToArray(), new AliBuyerGroup[] { _buyerGroup }, AutoMoveToCallback);
                    return;
                }
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Shows any error but still closes the dialog as saved, because the group itself was saved
        /// before the move started.
        /// </summary>
        private void AutoMoveToCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Returns true when any other group with a different GroupId shares a country code with
        /// this one, filling list with the shared codes without duplicates; when this group has no
        /// codes it returns false with an empty list.
        /// </summary>
        private bool IsExistSameCountry(out List<string> list)
        {
            list = new List<string>();
            if (_buyerGroup.ContainCountryCodes == null || _buyerGroup.ContainCountryCodes.Count < 1)
                return false;
            foreach (AliBuyerGroup data in _buyerBLL.Groups)
            {
                // Skipping the same GroupId keeps an edited group from clashing with its own
                // stored entry.
                if (data.GroupId != _buyerGroup.GroupId)
                {
                    if (data.ContainCountryCodes != null && data.ContainCountryCodes.Count >= 1)
                    {
                        List<string> codeList = data.ContainCountryCodes.Intersect(_buyerGroup.ContainCountryCodes).ToList();
                        if (codeList != null && codeList.Count > 0)
                        {
                            list.AddRange(codeList);
                            list = list.Distinct().ToList();
                        }
                    }
                }
            }
            if (list != null && list.Count > 0)
            {
                return true;
            }
            return false;
        }

        private void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A failed delete shows the exception message and leaves the dialog open.
            if (MessageBoxHelper.Confirm(Confirms.DeleteItem))
            {
                try
                {
                    this._buyerBLL.DeleteGroup(_buyerGroup);
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.Message);
                }
            }
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 添加国家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCountry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes the current countries to the selector; on confirmation the list is replaced
            // by a new collection of the chosen countries.
            SelectCountry window = new SelectCountry(this._buyerGroup.ContainCountries);

            if (window.ShowDialog() == true)
            {
                this._buyerGroup.ContainCountries = new System.Collections.ObjectModel.ObservableCollection<CountryCode>(window.CountryList);
            }
        }

        /// <summary>
        /// 移除所有国家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RmoveAllCountry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                this._buyerGroup.ContainCountries.Clear();
            }
        }

        /// <summary>
        ///  删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes one country from the list: the button's CommandTarget is the list control,
            // and its CommandParameter is the item taken out of the bound source collection.
            var btn = (System.Windows.Controls.Button)sender;
            var lb = (System.Windows.Controls.ItemsControl)btn.CommandTarget;
            var items = (System.Collections.IList)lb.ItemsSource;
            items.Remove(btn.CommandParameter);
        }
    }
}
