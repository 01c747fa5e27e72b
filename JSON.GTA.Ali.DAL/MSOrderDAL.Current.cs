namespace JSON.GTA.Ali.DAL
{
    public partial class MSOrderDAL
    {
        private static readonly IMSOrderDAL _current = new MSOrderDAL();

        /// <summary>
        /// The order store's one instance (021's record BLLs take it so).
        /// </summary>
        public static IMSOrderDAL Current
        {
            get { return _current; }
        }
    }
}
