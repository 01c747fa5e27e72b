/*
 * Holds a saved mobile-detail template as a Guid identifier, a name and a list of ProductDetailNew
 * entries.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 保存的手机详情模板（产品编辑“另存为手机详情模板”，AddMobilePhoneBasisData 编辑）
    /// </summary>
    public class MobileDetailTemplate
    {
        public Guid ID { get; set; }

        public string TempName { get; set; }

        public List<ProductDetailNew> MobileDetail { get; set; }
    }
}
