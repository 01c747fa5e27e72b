/*
 * Serializable refund money value: an amount with its currency code plus a scaled integer form
 * (Cent) and its factor, raising PropertyChanged when any of them changes.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 买家提交的退款金额信息
    /// </summary>
    [Serializable]
	public class AliIssueMoney : INotifyPropertyChanged
	{
		private double _amount;
		private long _cent;
		private string _currencyCode;
		private int _centFactor;

        /// <summary>
        /// Handlers are kept out of serialization so subscribers are not written out with the
        /// value; the explicit event accessors route the event through this non-serialized field.
        /// </summary>
        [NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Cent and CentFactor start at zero; they must be set separately.
		/// </summary>
		public AliIssueMoney(double amount, string currencyCode)
		{
			_amount = amount;
			_currencyCode = currencyCode;
		}

		public double Amount
		{
			get { return _amount; }
			set
			{
				if (_amount != value)
				{
					_amount = value;
					OnPropertyChanged(nameof(Amount));
				}
			}
		}
		/// <summary>
		/// Amount**Factor的值
		/// </summary>
		public long Cent
		{
			get { return _cent; }
			set
			{
				if (_cent != value)
				{
					_cent = value;
					OnPropertyChanged(nameof(Cent));
				}
			}
		}

		public string CurrencyCode
		{
			get { return _currencyCode; }
			set
			{
				if (_currencyCode != value)
				{
					_currencyCode = value;
					OnPropertyChanged(nameof(CurrencyCode));
				}
			}
		}

		public int CentFactor
		{
			get { return _centFactor; }
			set
			{
				if (_centFactor != value)
				{
					_centFactor = value;
					OnPropertyChanged(nameof(CentFactor));
				}
			}
		}
		/// <summary>
		/// Amount and code with no separator, e.g. 12.5 and USD gives 12.5USD; the number uses the
		/// current culture's formatting.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}{1}", Amount, CurrencyCode);
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			_propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
