/*
 * Read-only record of one pooled tracking number together with the account details it was issued
 * under. All seven values come from the constructor.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 本地号码池中的一个物流单号及其所属账号。
    /// </summary>
    public class LogisticsNumber
    {
        public LogisticsNumber(string number, byte numberType, bool isUsed, string accountId, string accountName, string accountAddress, string returnPostOffice)
        {
            this.Number = number;
            this.NumberType = numberType;
            this.IsUsed = isUsed;
            this.AccountId = accountId;
            this.AccountName = accountName;
            this.AccountAddress = accountAddress;
            this.ReturnPostOffice = returnPostOffice;
        }

        public string Number { get; private set; }

        public byte NumberType { get; private set; }

        /// <summary>
        /// This is fixed after construction, so recording that a number has been used needs a new
        /// instance rather than a change to this one.
        /// </summary>
        public bool IsUsed { get; private set; }

        public string AccountId { get; private set; }

        public string AccountName { get; private set; }

        public string AccountAddress { get; private set; }

        /// <summary>
        /// 退件邮局
        /// </summary>
        public string ReturnPostOffice { get; private set; }
    }
}
