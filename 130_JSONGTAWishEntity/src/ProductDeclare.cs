/*
 * Holds the customs declaration data of one SKU, together with the product and inventory details
 * shown beside it. Only the six declaration fields raise change events through NotifyPropertyBase,
 * so edits to them refresh bound views. The descriptive fields are plain properties with no change
 * events. OrderDAL fills SKU and the declaration fields from the declaration database and writes
 * the same fields back for each non-blank SKU.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 商品（SKU）的报关信息
    /// </summary>
    public class ProductDeclare : NotifyPropertyBase
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 产品主图
        /// </summary>
        public string MainImage { get; set; }

        /// <summary>
        /// 商家编码
        /// </summary>
        public string SKU { get; set; }

        /// <summary>
        /// 产品链接
        /// </summary>
        public string ProductUri { get; set; }

        /// <summary>
        /// The declaration fields use the notifying setter pattern: the value is stored, and
        /// OnPropertyChanged is raised, only when the value differs from the current one.
        /// </summary>
        private string _declareTradeName;
        /// <summary>
        /// 英文报关名
        /// </summary>
        public string DeclareTradeName
        {
            get { return _declareTradeName; }
            set { if (_declareTradeName != value) { _declareTradeName = value; OnPropertyChanged("DeclareTradeName"); } }
        }

        private string _declareTradeNameCN;
        /// <summary>
        /// 中文报关名
        /// </summary>
        public string DeclareTradeNameCN
        {
            get { return _declareTradeNameCN; }
            set { if (_declareTradeNameCN != value) { _declareTradeNameCN = value; OnPropertyChanged("DeclareTradeNameCN"); } }
        }

        private string _declareRemark;
        /// <summary>
        /// 报关备注
        /// </summary>
        public string DeclareRemark
        {
            get { return _declareRemark; }
            set { if (_declareRemark != value) { _declareRemark = value; OnPropertyChanged("DeclareRemark"); } }
        }

        /// <summary>
        /// The three numeric declaration fields are nullable. OrderDAL stores null as a database
        /// NULL and reads NULL back as null, so an unset value survives a save and reload.
        /// </summary>
        private double? _declareCost;
        /// <summary>
        /// 成本
        /// </summary>
        public double? DeclareCost
        {
            get { return _declareCost; }
            set { if (_declareCost != value) { _declareCost = value; OnPropertyChanged("DeclareCost"); } }
        }

        private double? _declarePrice;
        /// <summary>
        /// 申报价值
        /// </summary>
        public double? DeclarePrice
        {
            get { return _declarePrice; }
            set { if (_declarePrice != value) { _declarePrice = value; OnPropertyChanged("DeclarePrice"); } }
        }

        private double? _declareWeight;
        /// <summary>
        /// 申报重量
        /// </summary>
        public double? DeclareWeight
        {
            get { return _declareWeight; }
            set { if (_declareWeight != value) { _declareWeight = value; OnPropertyChanged("DeclareWeight"); } }
        }

        /// <summary>
        /// 库存资料中的品名、备注、货位、属性
        /// </summary>
        public string InventoryName { get; set; }
        /// <summary>
        /// These three, like InventoryName, are plain properties without change events. OrderDAL
        /// neither reads nor writes them.
        /// </summary>
        public string InventoryRemark { get; set; }
        public string InventoryPositions { get; set; }
        public string InventoryProperties { get; set; }
    }
}
