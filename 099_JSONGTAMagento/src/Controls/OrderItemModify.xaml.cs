/*
 * Code-behind for a control that edits per-item quantities. Setting Items wraps each item in a
 * modify row built with the current ModifyKind and shows those rows in the list view. HasError
 * checks the Quantity error of every row.
 */
using System.Linq;
using System.Windows.Controls;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Controls
{
    /// <summary>
    /// 订单商品的数量编辑（开发票、发货、退款时各商品要处理的数量）
    /// </summary>
    public partial class OrderItemModify : UserControl
    {
        private MgtOrderItem[] _items;

        public OrderItemModify()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 编辑的是哪种数量（发票、发货或退款）；在设置 Items 之前设置
        /// </summary>
        public MgtOrderItemModifyKind ModifyKind { get; set; }

        public MgtOrderItem[] Items
        {
            get { return _items; }
            set
            {
                _items = value;
                // A null Items value produces an empty row array rather than null, so the list is
                // cleared and HasError becomes false.
                ModifyDatas = value == null ? new MgtOrderItemModify[0] : value.Select(i => new MgtOrderItemModify(i, ModifyKind)).ToArray();
                listView.ItemsSource = ModifyDatas;
            }
        }

        public MgtOrderItemModify[] ModifyDatas { get; private set; }

        public bool HasError
        {
            // Asks each row for its Quantity column error through the row's indexer.
            get { return ModifyDatas != null && ModifyDatas.Any(d => !string.IsNullOrEmpty(d["Quantity"])); }
        }
    }
}
