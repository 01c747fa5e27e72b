/*
 * Edits one set of customs-clearance logistics details and manages a list of saved templates of
 * such details. The view model holds the details being edited, the restricted-flag choices and the
 * template list. Save validates and closes with DialogResult true, leaving the result in
 * LogisticsDetails for the caller. The other actions (save as template, edit, reference, delete)
 * act on templates. Save-as, update and delete run through ThreadProxy, and each success reloads
 * the template list with GetLogisticsDetails.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// CustomsClearance.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsClearance : BaseWindow
    {
        CustomsClearanceViewModels viewModels;
        /// <summary>
        /// With IsUdpateTemplate the same window serves as a template editor: the first grid row is
        /// collapsed, the title shows the template name and the width is fixed at 850.
        /// </summary>
        public CustomsClearance(LogisticsDetails logisticsDetails, bool IsUdpateTemplate = false)
        {
            InitializeComponent();
            if (IsUdpateTemplate)
            {
                _row0.Height = new GridLength(0);
                this.Title = "正在编辑模版:"+logisticsDetails.TemplateName;
                this.Width = 850;
            }
            this.DataContext = viewModels = new CustomsClearanceViewModels(logisticsDetails);
        }

        private void SaveAsOption_Click(object sender, RoutedEventArgs e)
        {
            // LogisticsDetails refers to the view model's object, and its restricted flags are
            // rebuilt from the checked entries before validation.
            LogisticsDetails = viewModels.LogisticsDetails;
            LogisticsDetails.RestrictedFlags = viewModels.RestrictedFlagDatas.Where(o => o.IsChecked).Select(o => o.RestrictedFlag).ToArray();
            if (string.IsNullOrWhiteSpace(viewModels.LogisticsDetails.Error))
            {
                string name = string.Empty;
                // The template name comes in through ref; nothing is saved if the dialog does not
                // return true.
                if (InputDialog.ShowInputDialog("请输入模版名", ref name))
                {
                    viewModels.LogisticsDetails.TemplateName = name;
                    ThreadProxy.Execute(viewModels.Save, viewModels.LogisticsDetails, (obj) =>
                        {
                            if (obj.HasError)
                            {
                                MessageBoxHelper.ShowMessage(obj.Error);
                            }
                            else 
                            {
                                MessageBoxHelper.ShowMessage("保存成功");
                                viewModels.GetLogisticsDetails();
                            }
                        });
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(viewModels.LogisticsDetails.Error);
            }
        }

        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            LogisticsDetails = viewModels.LogisticsDetails;
            LogisticsDetails.RestrictedFlags = viewModels.RestrictedFlagDatas.Where(o => o.IsChecked).Select(o => o.RestrictedFlag).ToArray();
            if (string.IsNullOrWhiteSpace(viewModels.LogisticsDetails.Error))
            {
                // Setting DialogResult closes the modal window; the caller reads LogisticsDetails
                // afterwards.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(viewModels.LogisticsDetails.Error);
            }
        }

        public LogisticsDetails LogisticsDetails { get; set; }

        /// <summary>
        /// Only blank text is handled here. The TextBox Tag ("1" to "9") picks which field is reset
        /// to null, e.g. clearing the box tagged "6" sets Length to null.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                switch (tb.Tag as string)
                {
                    //件数
                    case "1": viewModels.LogisticsDetails.Pieces = null; break;
                    //申报
                    case "2": viewModels.LogisticsDetails.DeclaredName = null; break;
                    //当地名称
                    case "3": viewModels.LogisticsDetails.DeclaredLocalName = null; break;
                    //金额
                    case "4": viewModels.LogisticsDetails.CustomsDeclaredValue = null; break;
                    //海关编号
                    case "5": viewModels.LogisticsDetails.CustomsHsCode = null; break;
                    //长
                    case "6": viewModels.LogisticsDetails.Length = null; break;
                    //宽
                    case "7": viewModels.LogisticsDetails.Width = null; break;
                    //高
                    case "8": viewModels.LogisticsDetails.Height = null; break;
                    //重量
                    case "9": viewModels.LogisticsDetails.Weight = null; break;
                }
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            LogisticsDetails logisticsDetails = (sender as Hyperlink).Tag as LogisticsDetails;
            // The nested editor works on a copy, so cancelling leaves the listed template
            // untouched. TemplateName is set on the copy so that window's title can show it.
            LogisticsDetails logisticsDetailsCopy = logisticsDetails.Copy();
            logisticsDetailsCopy.TemplateName = logisticsDetails.TemplateName;
            CustomsClearance cc = new CustomsClearance(logisticsDetailsCopy, true);
            if (cc.ShowDialog() == true)
            {
                // The template name and SeqID from the listed template are put back on the edited
                // result, so the update carries that template's identity.
                cc.LogisticsDetails.TemplateName = logisticsDetails.TemplateName;
                cc.LogisticsDetails.SeqID = logisticsDetails.SeqID;
                ThreadProxy.Execute(viewModels.Update, cc.LogisticsDetails, (obj) => 
                    {
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error);
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("更新成功");
                            viewModels.GetLogisticsDetails();
                        }
                    });
            }
        }

        private void Reference_Click(object sender, RoutedEventArgs e)
        {
            LogisticsDetails logisticsDetails = (sender as Hyperlink).Tag as LogisticsDetails;
            // Loads a copy of the chosen template into the form, so later edits do not change the
            // listed template; restricte is then called on the view model.
            viewModels.LogisticsDetails = logisticsDetails.Copy();
            viewModels.restricte();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            LogisticsDetails logisticsDetails = (sender as Hyperlink).Tag as LogisticsDetails;
            // Deletes without a confirmation prompt; the list is reloaded only when the delete
            // succeeds.
            ThreadProxy.Execute(viewModels.Delete, logisticsDetails, (obj) =>
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("删除成功");
                    viewModels.GetLogisticsDetails();
                }
            });
        }

        /// <summary>
        /// Same handling as the inline callback in SaveAsOption_Click: it shows the error, or shows
        /// success and reloads the template list.
        /// </summary>
        private void SaveTemplateCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error);
            }
            else 
            {
                MessageBoxHelper.ShowMessage("保存成功");
                viewModels.GetLogisticsDetails();
            }
        }
    }
}
