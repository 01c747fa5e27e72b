/*
 * Uses a checkbox attribute as a column inside a group table. It behaves like the checkbox
 * attribute, but whenever its selection changes it asks the owning table to recompute its own
 * selection.
 */
using System.Collections.Generic;
using System.Linq;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 分组表格列
    /// </summary>
    public class AliProductAttribute2ForGroupItem : AliProductAttribute2ForCheckBox
    {
        #region .ctor
        public AliProductAttribute2ForGroupItem(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible,
            List<AliProductAttributeValue2> values)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, values)
        { }
        #endregion

        /// <summary>
        /// 拦截更改事件
        /// </summary>
        protected override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            // The owner is reached through ParentAttributeValue and then that value's
            // ParentAttribute. Either link may be null, and the cast yields null when the owner is
            // not a group table; in all of these cases the refresh is skipped.
            if (this.ParentAttributeValue != null && this.ParentAttributeValue.ParentAttribute != null)
            {
                var parent = this.ParentAttributeValue.ParentAttribute as AliProductAttribute2ForGroupTable;
                if (parent != null)
                {
                    parent.RefreshSelected();
                }
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AliProductAttribute2 Clone()
        {
            // Overridden so a clone stays a group item; the constructor takes no parent links, so
            // the clone has none.
            return new AliProductAttribute2ForGroupItem(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible, this.Values.Select(v => v.Clone()).ToList());
        }
    }
}
