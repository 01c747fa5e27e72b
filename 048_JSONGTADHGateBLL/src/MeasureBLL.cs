/*
 * Holds the DhGate measure list as one shared instance, cached in Measures.xml and refreshed
 * online through MeasureAPI; loading, saving and change notification come from BasicDataBLL.
 */
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.DHGate.API;
using JSON.GTA.DHGate.Entity;


namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 度量衡类型BLL
    /// </summary>
    public class MeasureBLL : BasicDataBLL<DHMeasure>
    {
        private MeasureBLL()
            : base("Measures")
        { }

        #region override

        protected override DHMeasure[] GetOnlineList(OnlineShop currentShop)
        {
            return new MeasureAPI(currentShop).GetMeasureList();
        }

        #endregion



        /// <summary>
        /// Created when the type is initialized, which reads the cached file; the private
        /// constructor keeps this the only instance.
        /// </summary>
        static readonly MeasureBLL _instance = new MeasureBLL();
        public static MeasureBLL Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
