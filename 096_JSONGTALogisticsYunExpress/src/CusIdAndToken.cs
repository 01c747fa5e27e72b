/*
 * Reads the saved credential pair for this carrier on first access and keeps it per instance; a
 * null result is read again next time.
 */
namespace JSON.GTA.Logistics.YunExpress
{
    public class CusIdAndToken
    {
        public string[] CusIdToken
        {
            get
            {
                if (this._cusIdToken == null)
                {
                    this._cusIdToken = LogisticsClientHelper.Read(LogisticsCompany.YunExpress);
                }
                return this._cusIdToken;
            }

        }

        string[] _cusIdToken = null;
    }

}
