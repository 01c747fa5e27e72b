/*
 * Holds a money amount in a Currency and derives its value in the smallest unit. The currency is
 * fixed by the constructors, and Amount can only be set inside its assembly.
 */
using JSON.GTA.Verification;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    public class PriceFormat :VerifyObject<PriceFormat>
    {
        private decimal _amount;

        #region public DataType Properties

        /// <summary>
        /// 总的价格,整数部分为元部分，小数部分为角和分的和
        /// </summary>
        public decimal Amount
        {
            get { return _amount; }
            internal set
            {
                // A property-changed notice is raised only on a real change, so the constructor
                // setting amount 0 raises none, since _amount starts at 0.
                if (_amount != value)
                {
                    _amount = value;
                    OnPropertyChanged("Amount");
                }
            }
        }
        /// <summary>
        /// 货币金额，不含小数部分。根据不同的货币，会换算到不同的粒度，比如人民币会换算到分
        /// </summary>
        public decimal Cent
        {
            // Computed on every read, for example Amount 12.34 with CentFactor 100 gives 1234; the
            // two-argument constructor leaves CentFactor 0, so Cent is 0.
            get { return Amount * CentFactor; }
        }
        /// <summary>
        /// 货币代码
        /// </summary>
        public string CurrencyCode
        {
            get { return CurrentyEntity.CurrencyCode; }
        }
        /// <summary>
        /// 转换为的单位，即分是CentFactor的倍数 
        /// </summary>
        public decimal CentFactor
        {
            get;
            set;
        }
        #endregion

        public PriceFormat(Currency currency,decimal amount)
        {
            CurrentyEntity = currency;
            Amount = amount;
        }
        public PriceFormat(Currency currency, decimal centFactor, decimal amount)
            : this(currency, amount)
        {
            CentFactor = centFactor;
        }

        public Currency CurrentyEntity
        {
            get;
            private set ;
        }

        public PriceFormat Clone()
        {
            // Passes the same currency, CentFactor and Amount to a new instance.
            return new PriceFormat(CurrentyEntity, CentFactor, Amount);
        }
    }
}
