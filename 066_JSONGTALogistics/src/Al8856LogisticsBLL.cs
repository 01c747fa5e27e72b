/*
 * Runs the HuaLeiLogisticsBLL flow against its own base address and replaces the inherited Query
 * lookup.
 */
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics
{
   public class Al8856LogisticsBLL:HuaLeiLogisticsBLL
    {
       public override string ServiceUri
       {
           get
           {
               return "http://120.24.176.176:8082/";
           }
       }

        /// <summary>
        /// Query returns null without sending any request, so callers must handle a null result.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
                return null;
        }
    }
}
