/*
 * Meets IDataErrorInfo without checking anything: Error and every column lookup return an empty
 * string, so no field is ever flagged.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.SFHLExpress
{
    /// <summary>
    /// 送件和揽件的发件人/收件人信息(地址窗口编辑，保存前检查)
    /// </summary>
    public class SendAddressInfo : IDataErrorInfo
    {
        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get { return string.Empty; }
        }
    }
}
