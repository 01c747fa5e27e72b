/*
 * Lists the product attribute sets of CurrentShop through MgtSoapCall and maps each set id and
 * name to an MgtProductAttributeSet. A null reply becomes an empty array, so callers never see
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Magento.SoapAPI
{
    [Authorize]
    public class MgtProductAttributeSetApi : ContextBoundObject, IMgtProductAttributeSetApi
    {
        public ONLINE_SHOP CurrentShop { get; set; }

        [AutoLogin("CurrentShop")]
        public IEnumerable<MgtProductAttributeSet> GetList()
        {
            var sets = MgtSoapCall.Call(CurrentShop, (client, session) => client.catalogProductAttributeSetList(session));
            return sets == null ? new MgtProductAttributeSet[0] : sets.Select(tmp => new MgtProductAttributeSet { AttrSetId = tmp.set_id, Name = tmp.name }).ToArray();
        }
    }
}
