/*
 * Declares a single call that lists product attribute sets.
 */
using System.Collections.Generic;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtProductAttributeSetApi:IMgtBaseAPI
    {
        IEnumerable<MgtProductAttributeSet> GetList();
    }
}
