/*
 * Models for mapping a category's attributes from one platform to another. Each Attributes item
 * holds its name, its values, a SKU flag, the candidate attributes it may map to, and the chosen
 * target. Setting the target raises a change notice, so a bound view updates when a mapping is
 * picked.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 类目映射中一个类目的属性。
    /// </summary>
    public class Attributes : NotifyPropertyBase
    {
        private Attributes _targetAttributesy;
        /// <summary>
        /// 映射到的目标类目属性
        /// </summary>
        public Attributes TargetAttributesy
        {
            get { return _targetAttributesy; }
            // The notice is raised after the field is stored, so listeners read the new target.
            // The other properties here raise no notice.
            set { _targetAttributesy = value; OnPropertyChanged("TargetAttributesy"); }
        }

        /// <summary>
        /// 可选的目标类目属性
        /// </summary>
        public System.Collections.Generic.List<Attributes> AttributeLists { get; set; }

        public string AttributesyName { get; set; }

        public Values[] AttributesValue { get; set; }

        /// <summary>
        /// SKU 属性
        /// </summary>
        public bool IsSku { get; set; }

        public override string ToString()
        {
            return AttributesyName;
        }
    }

    /// <summary>
    /// 属性的一个取值。
    /// </summary>
    public class Values
    {
        public Values(string value)
        {
            this.Value = value;
        }

        public string Value { get; set; }
    }

    /// <summary>
    /// 可在平台之间映射类目与属性的商品。
    /// </summary>
    public interface IPlatformProduct
    {
        /// <summary>
        /// 商品来自的平台
        /// </summary>
        API.Contract.ShopType FromShopType { get; }
    }
}
