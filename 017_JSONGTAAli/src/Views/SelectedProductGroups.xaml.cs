/*
 * Wraps a product group list control in a dialog. The constructor hands the control the shop, the
 * preselected IDs and the restriction flag, and shows the message only when it is not empty.
 * GroupIds holds the initial IDs until OK replaces them with the control's current selection;
 * Cancel leaves GroupIds as the constructor set it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 选择店铺的产品分组（017 ProductGroups 的“选择分组”、ProductsManage 导入到店铺时）：列出店铺的分组，
    /// 打开时勾上 groupIds；message 显示在列表上方；astrict 交给分组列表（限制可选的分组）。确定后 GroupIds 为勾选的分组
    /// </summary>
    public partial class SelectedProductGroups : BaseWindow
    {
        public SelectedProductGroups(OnlineShop currentShop, IEnumerable<long> groupIds, string message, bool astrict)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(message))
            {
                txtMessage.Text = message;
                txtMessage.Visibility = Visibility.Visible;
            }
            groups.Astrict = astrict;
            groups.CurrentShop = currentShop;
            groups.SelectedGroupIds = groupIds;
            // When groupIds is null, GroupIds stays null, so after Cancel the caller gets null
            // rather than an empty collection.
            if (groupIds != null)
                GroupIds = new SortReadOnlyCollection<long>(groupIds.ToList());
        }

        /// <summary>
        /// 选中的分组编号
        /// </summary>
        public SortReadOnlyCollection<long> GroupIds { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // A null selection becomes an empty collection, so after OK GroupIds is never null.
            GroupIds = new SortReadOnlyCollection<long>((groups.SelectedGroupIds ?? new long[0]).ToList());
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
