/*
 * Reads and writes the member's SMS order reminder settings through the Background service. The
 * constructor is private, so EnsureInstance builds a new client for the logged-in member on each
 * call.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;

namespace JSON.GTA.Ali.API.Qm
{
    /// <summary>
    /// 会员后台的订单提醒设置（短信提醒：是否开启、截止前多少小时提醒），存在会员的服务端
    /// （{ApiUri}api/Background/{方法}）。
    /// </summary>
    public class BackgroundApi : ApiClientBase
    {
        private BackgroundApi(MemberInfo member)
            : base("Background", member)
        {
        }

        /// <summary>
        /// 以当前登录的会员创建
        /// </summary>
        public static BackgroundApi EnsureInstance()
        {
            return new BackgroundApi(ApiClient.GetMemberInfo());
        }

        public SmsSetting GetSms()
        {
            // When the service gives no setting, a new one is returned with reminders off and
            // BeforeHour at 0.
            return Invoke<SmsSetting>("GetSms") ?? new SmsSetting();
        }

        public bool SetSms(SmsSetting setting)
        {
            // Returns the flag that the service gives back.
            return Invoke<bool>("SetSms", new { setting });
        }
    }

    /// <summary>
    /// 短信提醒设置
    /// </summary>
    public class SmsSetting
    {
        public SmsSetting()
        {
        }

        public SmsSetting(bool enableSms, int beforeHour)
        {
            EnableSms = enableSms;
            BeforeHour = beforeHour;
        }

        public bool EnableSms { get; set; }

        /// <summary>
        /// 发货截止前多少小时提醒
        /// </summary>
        public int BeforeHour { get; set; }
    }
}
