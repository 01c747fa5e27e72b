using GTA.AliTranslate.Models;
using JSON.GTA.BasicLibrary.MelroDex;

namespace JSON.GTA
{
    public static partial class AppContext
    {
        /// <summary>
        /// 高级翻译的余额（万字）：ReadData 读出
        /// </summary>
        public static double CharactersRemaining { get; private set; }

        /// <summary>
        /// 高级翻译的账户（余额、已用字数）：ReadData 读出；未读时为 null
        /// </summary>
        public static UserDepositModel staticDepositModelShow { get; private set; }

        /// <summary>
        /// 从翻译服务重新读出当前账号的高级翻译余额
        /// </summary>
        public static void ReadData()
        {
            staticDepositModelShow = new MelroDexLoginApi().GetDeposit(AccountId);
            CharactersRemaining = staticDepositModelShow == null ? 0 : staticDepositModelShow.Deposit / 10000d;
        }
    }
}
