/*
 * Reads the saved account entries for this carrier on first access and caches them.
 */
namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// 保存的账号：customer_userid、customer_id、用户名、密码
    /// </summary>
    public class CusIdAndToken
    {
        private string[] _cusIdToken;

        public string[] CusIdToken
        {
            get
            {
                // A null read is not cached, so the next access reads again.
                if (_cusIdToken == null)
                {
                    _cusIdToken = LogisticsClientHelper.Read(LogisticsCompany.Mxe56);
                }
                return _cusIdToken;
            }
        }
    }
}
