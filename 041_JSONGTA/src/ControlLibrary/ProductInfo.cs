/*
 * Extends Product with state that the UI binds to. Setters that have a backing field raise
 * OnPropertyChanged only when the value changes; auto-properties raise nothing. The Backup
 * properties hold a snapshot that Reduction copies back onto the inherited Product properties, so
 * they must be filled before edits for a restore to bring back real values. ProductUrl is rebuilt
 * from ProudctID on every read. Attribute is a plain holder that raises no notifications.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
	public class ProductInfo : Product
	{
		#region -- 属性 --

		private string _productId;
		/// <summary>
		/// The property name and its notification string share the spelling ProudctID, so binding
		/// paths must use it exactly.
		/// </summary>
		public string ProudctID
		{
			get
			{
				return _productId;
			}
			set
			{
				if (_productId != value)
				{
					this._productId = value;
					OnPropertyChanged("ProudctID");
				}
			}
		}

		private bool _isBackground;
		public bool IsBackground
		{
			get
			{
				return _isBackground;
			}
			set
			{
				if (_isBackground != value)
				{
					_isBackground = value;
					OnPropertyChanged("IsBackground");
				}
			}
		}



		public string ProductUrl
		{
			get
			{
				// Inserts ProudctID at {0} in ProductDefaultUrl; with ID "123" the result ends in
				// "/123.html". A null ID inserts nothing.
				return string.Format(ProductDefaultUrl, ProudctID);
			}
		}

		/// <summary>
		/// Starts as true, so a new instance reports true until it is set otherwise.
		/// </summary>
		private bool _canEnable = true;
		/// <summary>
		/// 是否能被置灰
		/// </summary>
		public bool CanEnable
		{
			get
			{
				return _canEnable;
			}
			set
			{
				if (_canEnable != value)
				{
					_canEnable = value;
					OnPropertyChanged("CanEnable");
				}
			}
		}

		public string OriginalProductName
		{
			get;
			set;
		}
		/// <summary>
		/// 属性名
		/// </summary>
		private string _propertyName;
		/// <summary>
		/// 属性名
		/// </summary>
		public string PropertyName
		{
			get
			{
				return _propertyName;
			}
			set
			{
				if (_propertyName != value)
				{
					this._propertyName = value;
					OnPropertyChanged("PropertyName");
				}
			}
		}


		/// <summary>
		/// 属性值
		/// </summary>
		private string _propertyValue;
		/// <summary>
		/// 属性值
		/// </summary>
		public string PropertyValue
		{
			get
			{
				return _propertyValue;
			}
			set
			{
				if (_propertyValue != value)
				{
					this._propertyValue = value;
					OnPropertyChanged("PropertyValue");
				}
			}
		}

		public Attribute[] Attributes { get; set; }

		private ProductStatus? _productStatus;
		/// <summary>
		/// 产品状态
		/// </summary>
		public ProductStatus? ProductStatus
		{
			get
			{
				return _productStatus;
			}
			set
			{
				// Lifted nullable comparison: null to null counts as unchanged, and null to a
				// value counts as changed.
				if (_productStatus != value)
				{
					this._productStatus = value;
					OnPropertyChanged("ProductStatus");
				}
			}
		}

		public string ProductNameBackup { get; set; }
		public decimal? ProductDeclareValueBackup { get; set; }
		public decimal? ProductUnitCostBackup { get; set; }
		public decimal? ProductWeightBackup { get; set; }
		/// <summary>
		/// This is a non-nullable int, so if it is never set, Reduction restores Quantity as 0.
		/// </summary>
		public int ProductQuantityBackup { get; set; }
		public string ProductDeclareCnBackup { get; set; }
		public string ProductDeclareEnBackup { get; set; }

		private SortReadOnlyCollection<long> _groups;

		public SortReadOnlyCollection<long> GroupIds
		{
			get
			{
				return _groups;
			}
			set
			{
				// Compares references: assigning a new collection with the same contents still
				// notifies, while changing the current instance does not.
				if ((object)_groups != (object)value)
				{
					_groups = value;
					OnPropertyChanged("GroupIds");
				}
			}
		}


		private int _lotNum;

		public int LotNum
		{
			get
			{
				return _lotNum;
			}
			set
			{
				if (_lotNum != value)
				{
					_lotNum = value;
					OnPropertyChanged("LotNum");
				}
			}
		}

		/// <summary>
		/// Static, so one value is shared by every ProductInfo, and it raises no notification.
		/// </summary>
		public static object Groups;

		#endregion

		#region -- 数据初始化 --

		/// <summary>
		/// 默认产品信息链接[产品ID]
		/// </summary>
		private string ProductDefaultUrl = "http://www.aliexpress.com/item//{0}.html";
		#endregion

		#region -- 信息操作 --

		/// <summary>
		/// 还原为原始数据
		/// </summary>
		public void Reduction()
		{
			// Copies each backup onto its matching inherited property; backups that were never set
			// restore null.
			this.Name = this.ProductNameBackup;
			this.DeclaredValue = this.ProductDeclareValueBackup;
			this.UnitCost = this.ProductUnitCostBackup;
			this.Weight = this.ProductWeightBackup;
			this.Quantity = this.ProductQuantityBackup;
			this.CHDeclareName = this.ProductDeclareCnBackup;
			this.ENDeclareName = this.ProductDeclareEnBackup;
		}
		#endregion
	}

	public class Attribute
	{
		public string AttributeName { get; set; }

		public string AttributeValue { get; set; }

		public string CustuomAttrValue { get; set; }

		public long Id { get; set; }

		public long ValueId { get; set; }
	}
}
