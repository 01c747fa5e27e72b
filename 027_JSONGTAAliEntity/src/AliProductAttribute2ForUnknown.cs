/*
 * Stands in for an attribute type that could not be recognised, so it can still appear in the
 * template list. It never counts as filled, reads no properties, refuses any bind, reports no
 * errors and clones itself with the same metadata.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 无法识别的商品属性(但还是会加载到模版列表)
    /// </summary>
    public class AliProductAttribute2ForUnknown : AliProductAttribute2
    {
        #region .ctor
        public AliProductAttribute2ForUnknown(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible)
        { }
        #endregion

        protected override bool Verify()
        {
            // Always false, so the attribute never counts as filled in.
            return false;
        }

        protected override System.Collections.Generic.IList<AliProductProperty> OnRead()
        {
            return new AliProductProperty[0];
        }

        protected override bool OnBind(System.Collections.Generic.IList<AliProductProperty> properties)
        {
            // Returns false whatever the input, so bound data is ignored.
            return false;
        }

        protected override string[] GetErrors()
        {
            return new string[0];
        }

        /// <summary>
        /// 验证错误消息。
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AliProductAttribute2 Clone()
        {
            return new AliProductAttribute2ForUnknown(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible);
        }
    }
}
