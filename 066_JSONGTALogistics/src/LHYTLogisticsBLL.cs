/*
 * Reuses the inherited HuaLei logistics client unchanged, except that this override supplies the
 * service address.
 */
namespace JSON.GTA.Logistics
{
    public class LHYTLogisticsBLL : HuaLeiLogisticsBLL
    {

        /// <summary>
        /// 获取服务器地址
        /// </summary>
        public override string ServiceUri
        {
            get
            {
                return "http://114.215.146.145:8082/";
            }
        }
    }
}
