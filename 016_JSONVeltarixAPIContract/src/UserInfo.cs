using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// 初始化 UserInfo 类的新实例
        /// </summary>
        /// <param name="id">用户标识</param>
        /// <param name="name">用户名</param>
        /// <param name="apiKey">接口密钥</param>
        public UserInfo(int id, string name, string apiKey)
        {
            Id = id;
            Name = name;
            ApiKey = apiKey;
        }

        /// <summary>
        /// 用户标识
        /// </summary>
        [DataMember]
        public int Id { get; private set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 接口密钥
        /// </summary>
        [DataMember]
        public string ApiKey { get; private set; }
    }
}
