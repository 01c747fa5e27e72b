/*
 * Keeps one business object per shop id that manages that shop's PayPal email records, both in
 * storage through an order DAL and in the observable Datas list a UI can bind to. Callers get an
 * instance from CreateInstance and call GetAllPaypalEmail first so that Datas exists. After that,
 * delete, save, update and validate each write to storage or the API first and then mirror the
 * change into Datas. IsWaiting is set before each of those operations and cleared in finally.
 * Every property setter raises PropertyChanged even when the value did not change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ebay.BLL
{
    public class PayPalBLL : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged

		/// <summary>
		/// Explicit backing delegate for PropertyChanged, so the NonSerialized attribute can sit on
		/// the field itself.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region Fields

		private readonly IEbayOrderDAL _orderDal;

		private readonly PaypalAPI _paypalAPI;

		#endregion

		#region InstanceRegion

		/// <summary>
		/// Private, so instances come only through CreateInstance; the shop is cast to ONLINE_SHOP
		/// to choose the DAL implementation.
		/// </summary>
		private PayPalBLL(OnlineShop currentShop)
		{
		    _orderDal = Ebay.DAL.DALFactory.CreateOrderDAL((ONLINE_SHOP)currentShop);
		    _paypalAPI = new PaypalAPI(currentShop);
		}

        /// <summary>
        /// Static cache shared by all callers and keyed by ShopId; nothing here ever removes an
        /// entry.
        /// </summary>
        private static readonly Dictionary<long, PayPalBLL> _instances = new Dictionary<long, PayPalBLL>();

		/// <summary>
		/// A second call with a different OnlineShop object but the same ShopId returns the first
		/// instance, still holding the DAL and API built from the first shop.
		/// </summary>
		public static PayPalBLL CreateInstance(OnlineShop currentShop)
		{
			PayPalBLL instance;
			if (!_instances.TryGetValue(currentShop.ShopId, out instance))
			{
				instance = new PayPalBLL(currentShop);
				_instances[currentShop.ShopId] = instance;
			}
			return instance;
		}

		#endregion

		#region NotifyUI

		private bool _isWaiting;

		public bool IsWaiting
		{
			get { return _isWaiting; }
			set
			{
				if (_isWaiting != value)
				{
					_isWaiting = value;
				}
				// Raised outside the inequality check, so bound views are notified on every
				// assignment, including same-value ones.
				OnPropertyChanged("IsWaiting");
			}
		}

		private string _message;

		public string Message
		{
			get { return _message; }
			set
			{
				if (_message != value)
				{
					_message = value;
				}
				OnPropertyChanged("Message");
			}
		}

		private ObservableCollection<PaypalEmailInfo> _datas;

		public ObservableCollection<PaypalEmailInfo> Datas
		{
			get { return _datas; }
			set
			{
				if (_datas != value)
				{
					_datas = value;
				}
				OnPropertyChanged("Datas");
			}
		}

		#endregion

		#region Extra

		public void GetAllPaypalEmail()
		{
			// A null result becomes an empty collection, so the Memory helpers, which dereference
			// Datas, always have a list after this call.
			var paypals= _orderDal.GetPaypalEmail();
			if (paypals != null)
			{
				this.Datas = new ObservableCollection<PaypalEmailInfo>(paypals);
			}
			else
			{
				this.Datas = new ObservableCollection<PaypalEmailInfo>();
			}
		}

		/// <summary>
		/// 删除PayPal
		/// </summary>
		/// <param name="paypal"></param>
		public void DeletePaypalEmail(PaypalEmailInfo paypal)
		{
			try
			{
				this.IsWaiting = true;

				// Storage is deleted by SeqID before the in-memory removal, so if the DAL throws,
				// Datas still shows the entry.
				_orderDal.DeletePaypalEmail(paypal.SeqID);

				DeleteForMenory(paypal);

			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}

		/// <summary>
		/// 保存PayPal
		/// </summary>
		/// <param name="paypal"></param>
		public void SavePaypalEmail(PaypalEmailInfo paypal)
		{
			try
			{
				this.IsWaiting = true;
                _orderDal.SavePaypalEmail(paypal);
				AddForMemory(paypal);
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}

		/// <summary>
		/// 更新PayPal
		/// </summary>
		/// <param name="paypal"></param>
		public void UpdatePaypalEmail(PaypalEmailInfo paypal)
		{
			try
			{
				this.IsWaiting = true;

				//如果账号改变,自动重新验证
				var oldpaypal = FindForMemory(paypal.SeqID);

				// Only when the email differs from the copy held in Datas is the record marked
				// unvalidated, written and swapped in; an edit that keeps the same email is not
				// written here. The lookup needs Datas to hold an entry with this SeqID.
				if (paypal.PaypalEmail != oldpaypal.PaypalEmail)
				{
					paypal.IsValidation = false;
                    _orderDal.UpdatePaypalEmail(paypal);
					// The old object is removed and the new one appended, so the edited entry
					// moves to the end of Datas.
					UpdateForMenory(oldpaypal, paypal);
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}


        /// <summary>
        /// 验证paypal
        /// </summary>
        /// <param name="paypal"></param>
		public void ValidationPaypal(PaypalEmailInfo paypal)
		{
			try
			{
				this.IsWaiting = true;

                //调用API验证
                if (_paypalAPI.ValidationPaypal(paypal.PaypalEmail))
                {
                    // On a successful API check the flag is persisted and the entry inserted or
                    // replaced in Datas; on failure a message is shown and nothing is stored.
                    paypal.IsValidation = true;
                    _orderDal.UpdatePaypalEmail(paypal);
                    UpdateForMenory(paypal);
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(EbayLang.ValidationFailure);
                }
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}

		#endregion

		#region Memory

		private PaypalEmailInfo FindForMemory(int paypalSeqID)
		{
			return Datas.FirstOrDefaultForThread(d => d.SeqID == paypalSeqID);
		}

		private void AddForMemory(PaypalEmailInfo paypal)
		{
			Datas.AddForThread(paypal);
		}

		private void UpdateForMenory(PaypalEmailInfo paypal)
		{
			Datas.InsertOrReplaceForThread(paypal);
		}

		private void UpdateForMenory(PaypalEmailInfo oldPaypal, PaypalEmailInfo newPaypal)
		{
			Datas.RemoveForThread(oldPaypal);
			Datas.AddForThread(newPaypal);
		}

		private void DeleteForMenory(PaypalEmailInfo paypal)
		{
			Datas.RemoveForThread(paypal);
		}

		#endregion
	}
}
