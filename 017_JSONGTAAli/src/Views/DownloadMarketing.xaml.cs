/*
 * Dialog for choosing which promotion types to download. It lists every PromotionType except None,
 * all checked at the start. On OK it collects the checked ones into PromotionTypes and will not
 * close while none are checked.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载营销活动：选择要下载的活动类型（营销活动管理的“下载活动”）
    /// </summary>
    public partial class DownloadMarketing
    {
        private readonly TypeItem[] _items;

        public DownloadMarketing()
        {
            InitializeComponent();
            // Labels come from GetDisplayName, so new enum members appear in the list without
            // other changes.
            _items = Enum.GetValues(typeof(PromotionType)).Cast<PromotionType>()
                .Where(t => t != PromotionType.None)
                .Select(t => new TypeItem { Type = t, Title = t.GetDisplayName(), IsChecked = true })
                .ToArray();
            typeList.ItemsSource = _items;
        }

        /// <summary>
        /// 选中的活动类型
        /// </summary>
        public PromotionType[] PromotionTypes { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // PromotionTypes is set before the empty check, so after a refused OK it holds an
            // empty array, not null.
            PromotionTypes = _items.Where(i => i.IsChecked).Select(i => i.Type).ToArray();
            if (PromotionTypes.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请至少选择一种活动类型");
                return;
            }
            DialogResult = true;
        }

        private class TypeItem
        {
            public PromotionType Type { get; set; }
            public string Title { get; set; }
            public bool IsChecked { get; set; }
        }
    }
}
