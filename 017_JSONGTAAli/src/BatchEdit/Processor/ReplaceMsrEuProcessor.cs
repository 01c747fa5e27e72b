/*
 * Swaps a product's EU responsible person for another one in a batch edit, but only on products of
 * one chosen category that currently carry a chosen source person. The processor is constructed
 * with the shop being edited, which must not be null, and exposes it as CurrentShop. The nested
 * Info argument carries the category, the source person ID and the replacement ID and name. It
 * validates the category and source through IDataErrorInfo and round-trips all four values through
 * JSON.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
	/// <summary>
	/// 替换指定欧盟责任人信息
	/// </summary>
	class ReplaceMsrEuProcessor : ProcessorBase<AliProduct, ReplaceMsrEuProcessor.Info>
	{
		public ReplaceMsrEuProcessor(OnlineShop currentShop)
		{
			if (currentShop == null)
			{
				throw new ArgumentNullException("currentShop");
			}
			this.CurrentShop = currentShop;
		}
		public override string Title
		{
			get
			{
				return "替换指定欧盟责任人";
			}
		}

		public override string DataTemplateKey
		{
			get
			{
				return "ReplaceMsrEuProcessor";
			}
		}
		/// <summary>
		/// 获取当前编辑的店铺
		/// </summary>
		public OnlineShop CurrentShop { get; private set; }
		protected override Info GetArgumentDefault()
		{
			return new Info();
		}
		protected override AliProduct Process(AliProduct value, Info argument)
		{
			// Both conditions must hold, and the ID strings are compared by ordinal equality. For
			// example, category 123 with source "A" changes only products whose CategoryId is 123
			// and whose MsrEuId is exactly "A"; every other product is returned unchanged.
			if (value.CategoryId == argument.CategoryId && value.MsrEuId == argument.SourceMsrEuId)
			{				
				// ID and name are replaced together, so the product does not keep the old person's
				// name. The product is changed in place and the same instance is returned.
				value.MsrEuId = argument.MsrEuId;
				value.MsrEuName = argument.MsrEuName;
			}
			return value;
		}
		/// <summary>
		/// 替换指定欧盟责任人参数
		/// </summary>
		public class Info : ProcessorConvert, IDataErrorInfo
		{
			private long _categoryId;
			/// <summary>
			/// 类目ID
			/// </summary>
			public long CategoryId
			{
				get
				{
					return _categoryId;
				}
				set
				{
					if (_categoryId != value)
					{
						_categoryId = value;
						this.OnPropertyChanged("CategoryId");
					}
				}
			}
			private string _msrEuId;
			/// <summary>
			/// 欧盟责任人ID
			/// </summary>
			public string MsrEuId
			{
				get
				{
					return _msrEuId;
				}
				set
				{
					if (_msrEuId != value)
					{
						_msrEuId = value;
						this.OnPropertyChanged("MsrEuId");
					}
				}
			}
			private string _msrEuName;
			/// <summary>
			/// 欧盟责任人名称
			/// </summary>
			public string MsrEuName
			{
				get
				{
					return _msrEuName;
				}
				set
				{
					if (_msrEuName != value)
					{
						_msrEuName = value;
						this.OnPropertyChanged("MsrEuName");
					}
				}
			}
			private string _sourceMsrEuId;
			/// <summary>
			/// 原始欧盟责任人ID
			/// </summary>
			public string SourceMsrEuId
			{
				get
				{
					return _sourceMsrEuId;
				}
				set
				{
					if (_sourceMsrEuId != value)
					{
						_sourceMsrEuId = value;
						this.OnPropertyChanged("SourceMsrEuId");
					}
				}
			}

			public string Error
			{
				get
				{
					// Only CategoryId and SourceMsrEuId are checked; their messages, when present,
					// are joined with Environment.NewLine.
					return string.Join(Environment.NewLine, new string[] { this["CategoryId"], this["SourceMsrEuId"] }.Where(e => !string.IsNullOrEmpty(e)));
				}
			}

			public string this[string columnName]
			{
				get
				{
					switch (columnName)
					{
						case "CategoryId":
							// A category ID of zero, which is the default for an unset value, or
							// any lower value counts as not chosen.
							if (this.CategoryId <= 0)
							{
								return "请先选择类目";
							}
							break;
						case "SourceMsrEuId":
							if (string.IsNullOrWhiteSpace(this.SourceMsrEuId))
							{
								return "请选择要替换的责任人";
							}
							break;
					}
					return string.Empty;
				}
			}

			public override string ToString()
			{
				return string.Format("将欧盟责任人替换为“{1}”", this.CategoryId, this.MsrEuName);
			}

			public override string SerializeObject()
			{
				return base.SerializeObject(new { this.CategoryId, this.MsrEuId, this.MsrEuName, this.SourceMsrEuId });
			}

			public override void DeserializeObject(string Data)
			{
				Newtonsoft.Json.Linq.JObject jsonModel = Newtonsoft.Json.Linq.JObject.Parse(Data);
				this.CategoryId = jsonModel.Value<Int64>("CategoryId");
				this.MsrEuName = jsonModel.Value<String>("MsrEuName");
				this.MsrEuId = jsonModel.Value<String>("MsrEuId");
				this.SourceMsrEuId = jsonModel.Value<String>("SourceMsrEuId");
			}
		}
	}
}
