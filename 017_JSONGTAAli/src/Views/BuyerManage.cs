/*
 * Manages the current shop's buyers: a tree of buyer groups and a search box together filter a
 * list of buyers, and toolbar actions work on the buyers selected in that list. A BuyerBLL built
 * from the shop is the window's data context and carries out the refresh, move, update, upload and
 * export actions. Moves, message-count and level updates, and auto-grouping run through
 * ThreadProxy.Execute, with a callback that shows any error where one is passed. The chosen tree
 * group and the split search terms live in fields that listView_Filter reads, so SearchM must
 * refresh the list after either changes.
 */
namespace JSON.GTA.Ali.Views {
    using AppContext = JSON.GTA.AppContext;
    using HtmlAgilityPack;
    using JSON.DataTableConverter;
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using Microsoft.Win32;
    using NPOI;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;
    using NPOI.XSSF.UserModel;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    public partial class BuyerManage : BaseWindow {

        /// <summary>
        /// Holds the Groups and Items the window works on; since it is also the DataContext, XAML
        /// bindings read the same instance.
        /// </summary>
        private BuyerBLL _bll;

        /// <summary>
        /// Null means no group filter, for example when the tree's selected node is not an
        /// AliBuyerGroup.
        /// </summary>
        private AliBuyerGroup _selectedGroup;
        /// <summary>
        /// Name fragments from the search box; a buyer passes if its name contains any of them, and
        /// null is treated as an empty array.
        /// </summary>
        private string[] buyerNames;

        public BuyerManage(OnlineShop currentShop) {
            this.InitializeComponent();
            this.DataContext = this._bll = new BuyerBLL(currentShop);
            // Any special key from the global hook reaches this window, but the handler acts only
            // when the hook node's Sender is an AliBuyerGroup, and then moves the selected buyers
            // there.
            KeyHookBLL.Current.KeyHookSpecialEvent += this.Current_KeyHookSpecialEvent;
        }

        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, KeyEventArgs e) {
            AliBuyerGroup group = sender.Sender as AliBuyerGroup;
            if (group != null) {
                this.MoveTo(group);
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_Refresh);
            // Reload first so that AsyncAutoMove reads the fresh Groups and Items.
            this._bll.LoadDatas();
            this.AsyncAutoMove();
        }

        /// <summary>
        /// 异步自动移动买家分组
        /// </summary>
        private void AsyncAutoMove() {
            var groups = this._bll.Groups.Where(x => x.IsAutoGroup).ToArray();
            // Only buyers whose current group is one of the auto groups are passed on, together
            // with those groups.
            var items = this._bll.Items.Where(x => groups.Contains(g => g.GroupId == x.Group.GroupId)).ToArray();
            // Runs _bll.AutoMoveTo(items, groups) through ThreadProxy; any error is reported by
            // AutoMoveToCallback in a dialog.
            ThreadProxy.Execute(
                this._bll.AutoMoveTo,
                items, groups,
                this.AutoMoveToCallback);
        }

        private void AutoMoveToCallback(ThreadProxyCallbackResult obj) {
            if (obj.HasError) {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
            }
        }
        /// <summary>
        /// 群发邮件
        /// </summary>
        private void SendEmail_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_SendEmail);
            if (this.CheckIsSelelcted()) {
                // One Data entry per selected buyer, copying only Email and Name in selection
                // order; each selected item is cast to BuyerPersonInfo.
                SendEmailTask.Data[] items = new SendEmailTask.Data[listView.SelectedItems.Count];
                for (int i = 0; i < items.Length; i++) {
                    BuyerPersonInfo item = (BuyerPersonInfo)listView.SelectedItems[i];
                    items[i] = new SendEmailTask.Data();
                    items[i].Email = item.Email;
                    items[i].Name = item.Name;
                }
                SendEmailTaskView view = new SendEmailTaskView(items, EmailParameters.AliBuyerManage) {
                    Owner = Window.GetWindow(this)
                };
                view.ShowDialog();
            }
        }

        private void EmailAccountSet_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_EmailAccountSet);
            EmailAccountSet.ShowDialog(Window.GetWindow(this));
        }

        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_EmailTemplateSet);
            EmailTemplateSet.ShowDialog(null, Window.GetWindow(this));
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e) {
            // IsChecked is nullable; only true selects all, while false or an indeterminate null
            // clears the selection.
            if (((CheckBox)sender).IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        /// <summary>
        /// Gate used by every selection-based action: true if at least one buyer is selected,
        /// otherwise it shows a message and returns false so the caller stops.
        /// </summary>
        private bool CheckIsSelelcted() {
            if (this.listView.SelectedItem != null) {
                return true;
            } else {
                MessageBoxHelper.ShowMessage(GTA.Ali.lang.NoSelectItemsMessage);
                return false;
            }
        }

        /// <summary>
        /// 更新选中买家留言次数
        /// </summary>
        private void UpdateSelectBuyerMsgCount_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_UpdateMsgCount);
            if (this.CheckIsSelelcted()) {
                // The selected buyers are taken as an array here and handed to UpdateBuyerMsgCount
                // through ThreadProxy.
                ThreadProxy.Execute(this._bll.UpdateBuyerMsgCount, this.listView.GetSelectedItems<BuyerPersonInfo>(), this.DefulatCallback);
            }
        }

        private void AddGroup_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_AddGroup);
            // A null group opens the group dialog without an existing group; EditGroup_Click
            // passes the group stored in the hyperlink's Tag.
            BuyerGroup wind = new BuyerGroup(this._bll, null) {
                Owner = Window.GetWindow(this)
            };
            wind.ShowDialog();
        }

        private void EditGroup_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_RenameGroup);
            BuyerGroup wind = new BuyerGroup(
                this._bll, (AliBuyerGroup)((Hyperlink)sender).Tag) {
                Owner = Window.GetWindow(this)
            };
            wind.ShowDialog();
        }

        private void MoveTo_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_MoveTo);
            // The clicked menu item's DataContext is the target group; the as-cast yields null if
            // it is something else.
            AliBuyerGroup group = ((MenuItem)e.OriginalSource).DataContext as AliBuyerGroup;
            this.MoveTo(group);
        }

        private void MoveTo(AliBuyerGroup group) {
            if (this.CheckIsSelelcted()) {
                var items = this.listView.GetSelectedItems<BuyerPersonInfo>();
                // The prompt is formatted with the number of selected buyers and the target
                // group's name, and the move starts only if the user confirms.
                if (MessageBoxHelper.Confirm(string.Format(GTA.Ali.Confirms.MoveToSelectItemsFormat, items.Length, group.GroupName))) {
                    ThreadProxy.Execute(this._bll.MoveTo, items, group, this.DefulatCallback);
                }
            }
        }

        /// <summary>
        /// Shared callback for moves and message-count updates; it uses ShowMessage, whereas
        /// AutoMoveToCallback uses ShowDialogMessage.
        /// </summary>
        private void DefulatCallback(ThreadProxyCallbackResult obj) {
            if (obj.HasError) {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // Store the group first, because SearchM's refresh re-runs the filter, which reads
            // this field.
            this._selectedGroup = treeView.SelectedItem as AliBuyerGroup;
            this.SearchM();
        }

        private void listView_Filter(object sender, GTA.Controls.FilterEventArgs e) {
            BuyerPersonInfo item = e.Item as BuyerPersonInfo;
            // The filter can run before SearchM has ever set the terms, so null becomes an empty
            // array.
            if (this.buyerNames == null) {
                this.buyerNames = new string[] { };
            }
            bool accepted = true;
            if (item != null) {
                // With no group and no search terms, every buyer is shown.
                if (this._selectedGroup == null && this.buyerNames.Length == 0) {
                    accepted = true;
                } else {
                    if (this._selectedGroup != null) {
                        // Buyers with no Group match only when the Ungrouped sentinel is selected;
                        // all others must have the same GroupId.
                        accepted = (
                              item.Group == null
                              && this._selectedGroup.GroupId == AliBuyerGroup.Ungrouped.GroupId
                            ) || (item.Group != null && item.Group.GroupId == this._selectedGroup.GroupId);
                    }
                    // The name test applies only to buyers that passed the group test; it is a
                    // case-insensitive substring match, and one matching term is enough, e.g.
                    // terms "tom" and "ann" accept "Annie".
                    if (accepted && this.buyerNames.Length > 0) {
                        accepted = false;
                        foreach (string name in this.buyerNames) {
                            if (item.Name.IndexOf(name, StringComparison.CurrentCultureIgnoreCase) != -1) {
                                accepted = true;
                                break;
                            }
                        }
                    }
                }
            } else {
                // Items that are not BuyerPersonInfo are always hidden.
                accepted = false;
            }
            e.Accepted = accepted;
        }

        private void Search_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_SearchMemberName);
            this.SearchM();
        }

        private void SearchM() {
            // Does nothing before the window has finished initializing.
            if (this.IsInitialized) {
                if (string.IsNullOrWhiteSpace(this.txtSearch.Text)) {
                    this.buyerNames = new string[] { };
                } else {
                    // Splits on both the full-width and the ASCII comma and drops empty entries,
                    // so "tom,,ann" gives "tom" and "ann"; terms are not trimmed.
                    this.buyerNames = this.txtSearch.Text.Split(new char[] { '，', ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                // Refresh makes the list run listView_Filter again over its items with the new
                // terms.
                this.listView?.Refresh();
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                this.SearchM();
            }
        }

        private void Search_Changed(object sender, TextChangedEventArgs e) {
            // Typing re-filters only once the box is cleared; other text takes effect on Enter or
            // the Search button.
            if (string.IsNullOrWhiteSpace(this.txtSearch.Text)) {
                this.SearchM();
            }
        }

        private void UpdateLevel_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_RefreshLevel);
            if (this.CheckIsSelelcted()) {
                // No callback is passed, so errors from UpdateLevel are not shown by this window.
                ThreadProxy.Execute(this._bll.UpdateLevel, this.listView.GetSelectedItems<BuyerPersonInfo>(), null);
            }
        }

        /// <summary>
        /// 导出选中买家
        /// </summary>
        private void ExportExcel_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record(GtaFunctions.AliBuyerManage_ExportExcel);
            if (this.CheckIsSelelcted()) {
                // A secondary password must be verified before any buyer data is exported.
                if (!VerifySecondaryPassword.Verify(this, false))
                    return;

                string[] files = null;
                try {
                    // On failure the message is shown and files stays null, so the export simply
                    // ends.
                    files = Directory.GetFiles(Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates", "Buyer"), "*.xls");
                } catch (Exception ex) {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
                if (files != null && files.Length > 0) {
                    // The first .xls found in the Buyer template folder is the template.
                    var templateInfo = new ExcelTemplateInfo(files[0], (int)AppContext.CurrentShop.ShopType, null);
                    // The column picker gets a .config path beside the template, e.g. Buyer.xls
                    // becomes Buyer.config.
                    var configFileName = Path.ChangeExtension(templateInfo.TemplateFile, ".config");
                    var exportTemplateInfo = GTA.BLL.ExcelTemplate.GetTemplateColumns(templateInfo);
                    var window = new SelectExportColumns(exportTemplateInfo.ExcelColumns, configFileName) {
                        Owner = Window.GetWindow(this)
                    };
                    if (window.ShowDialog() == true) {
                        // The chosen columns are stored on the template info before the save path
                        // is asked for, so ExportBuyerInfo receives both.
                        exportTemplateInfo.SelectedColumns = window.SelectedColumns;
                        var fileDialog = new SaveFileDialog();
                        fileDialog.CheckPathExists = true;
                        fileDialog.FileName = Path.GetFileName(templateInfo.TemplateFile);
                        fileDialog.DefaultExt = Path.GetExtension(templateInfo.TemplateFile);
                        fileDialog.Filter = string.Format("{0}|*.{0}", fileDialog.DefaultExt);
                        if (fileDialog.ShowDialog() == true) {
                            // Called directly, not through ThreadProxy.
                            this._bll.ExportBuyerInfo(
                                exportTemplateInfo,
                                fileDialog.FileName,
                                this.listView.GetSelectedItems<BuyerPersonInfo>());
                        }
                    }
                }
            }
        }

        private void UploadSelect_Click(object sender, RoutedEventArgs e) {
            if (this.CheckIsSelelcted()) {
                // Hands the selected buyers straight to UploadBuyers; unlike the other actions, no
                // function use is recorded.
                this._bll.UploadBuyers(this.listView.GetSelectedItems<BuyerPersonInfo>());
            }
        }
    }
}
