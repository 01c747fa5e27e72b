/*
 * Serializable login data: a client id and password fixed at construction, plus a client name that
 * can be changed later.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// Stores the three values as given with no checks, so null or empty values are kept.
        /// </summary>
        public UserInfo(string clientId, string pwd, string clientName)
        {
            this.ClientId = clientId;
            this.Pwd = pwd;
            this.ClientName = clientName;
        }


        /// <summary>
        /// 登录名
        /// </summary>
        [DataMember]
        public string ClientId { get; private set; }

        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string Pwd { get; private set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        [DataMember]
        public string ClientName {get;set;}


       
    }
}
