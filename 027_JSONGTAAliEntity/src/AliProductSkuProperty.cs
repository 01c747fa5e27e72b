/*
 * Represents one property value that a SKU is built from, identified by a Guid plus attribute and
 * value ids. It can also carry the attribute and value objects, a custom value name, and custom
 * and SKU images. Attr and AttrValue are excluded from JSON, so the static ToSerializable methods
 * rebuild an instance from the ids and custom fields alone and leave those objects to be set
 * later. The name getters and DisplayAttrValue fall back to the ids when the objects are missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using JSON.GTA.ValidateHandler;
using JSON.GTA.Validate;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;
using JSON.GTA.ComponentModel;
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
	public class AliProductSkuProperty : NotifyPropertyBase, System.ComponentModel.IDataErrorInfo, JSON.GTA.ComponentModel.ITranslate
	{
		[Newtonsoft.Json.JsonIgnore]
		private AliProductAttribute2ForSku _attr;

		[Newtonsoft.Json.JsonIgnore]
		private AliProductAttributeValue2 _attrValue;

		private string _customAttrValue;

		private AliProductImage _customImage;

		private AliProductImage[] _skuImages;

		public AliProductSkuProperty(System.Guid id, long attrId, long attrValueId) : base()
		{
			this.Id = id;
			this.AttrId = attrId;
			this.AttrValueId = attrValueId;
		}

		public AliProductSkuProperty(long attrId, long attrValueId) : this(System.Guid.NewGuid(), attrId, attrValueId)
		{
		}

		/// <summary>
		/// Reads the ids from the given objects, so a null attr or attrValue throws
		/// NullReferenceException before anything is stored.
		/// </summary>
		public AliProductSkuProperty(AliProductAttribute2ForSku attr, AliProductAttributeValue2 attrValue) : this(attr.Id, attrValue.Id)
		{
			this.Attr = attr;
			this.AttrValue = attrValue;
		}

		public System.Guid Id
		{
			get;
			private set;
		}

		public long AttrId
		{
			get;
			private set;
		}

		[Newtonsoft.Json.JsonIgnore]
		public AliProductAttribute2ForSku Attr
		{
			get
			{
				return this._attr;
			}
			set
			{
				if (this._attr != value)
				{
					this._attr = value;
					this.OnPropertyChanged("Attr");
				}
			}
		}

		public long AttrValueId
		{
			get;
			private set;
		}

		[JSON.GTA.ComponentModel.TranslateAble, Newtonsoft.Json.JsonIgnore]
		public AliProductAttributeValue2 AttrValue
		{
			get
			{
				return this._attrValue;
			}
			set
			{
				// Also raises DisplayAttrValue, because that text is built from this value; the
				// CustomAttrValue setter does the same.
				if (this._attrValue != value)
				{
					this._attrValue = value;
					this.OnPropertyChanged("AttrValue");
					this.OnPropertyChanged("DisplayAttrValue");
				}
			}
		}

		[JSON.GTA.ComponentModel.TranslateAble, System.ComponentModel.DataAnnotations.StringLength(20, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "SkuPropertyNameLength"), System.ComponentModel.DataAnnotations.RegularExpression("^[a-zA-Z0-9. ()-]+$", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "SkuPropertyNameChart")]
		public string CustomAttrValue
		{
			get
			{
				return this._customAttrValue;
			}
			set
			{
				if (this._customAttrValue != value)
				{
					this._customAttrValue = value;
					this.OnPropertyChanged("CustomAttrValue");
					this.OnPropertyChanged("DisplayAttrValue");
				}
			}
		}

		public AliProductImage CustomImage
		{
			get
			{
				return this._customImage;
			}
			set
			{
				if (this._customImage != value)
				{
					this._customImage = value;
					this.OnPropertyChanged("CustomImage");
				}
			}
		}

		public AliProductImage[] SkuImages
		{
			get
			{
				return this._skuImages;
			}
			set
			{
				if (this._skuImages != value)
				{
					this._skuImages = value;
					this.OnPropertyChanged("SkuImages");
				}
			}
		}

		/// <summary>
		/// Returns the value's Chinese name, or its id when AttrValue is null, and appends a
		/// non-blank custom value in parentheses. Name A with custom B gives "A(B)"; id 200 with no
		/// AttrValue and custom B gives "200(B)".
		/// </summary>
		public string DisplayAttrValue
		{
			get
			{
				if (string.IsNullOrWhiteSpace(this.CustomAttrValue))
				{
					return this.GetAttrValueNameCn();
				}
				return string.Format("{0}({1})", this.GetAttrValueNameCn(), this.CustomAttrValue);
			}
		}

		/// <summary>
		/// Falls back to the AttrId text when Attr has not been set, as after ToSerializable.
		/// </summary>
		public string GetAttrNameCn()
		{
			if (this.Attr == null)
			{
				return this.AttrId.ToString();
			}
			return this.Attr.Names.NameCn;
		}

		public string GetAttrValueNameCn()
		{
			if (this.AttrValue == null)
			{
				return this.AttrValueId.ToString();
			}
			return this.AttrValue.Names.NameCn;
		}

		public static AliProductSkuProperty ToSerializable(string str)
		{
			if (string.IsNullOrWhiteSpace(str))
			{
				return null;
			}
			return AliProductSkuProperty.ToSerializable(JObject.Parse(str));
		}

		/// <summary>
		/// Keeps the stored Id instead of creating a new Guid, so an instance keeps its identity
		/// across a save and load. A missing or malformed Id makes Guid.Parse throw. Nested images
		/// are handed on as their JSON text, or as null when the key is absent.
		/// </summary>
		private static AliProductSkuProperty ToSerializable(JObject jobject)
		{
			System.Guid id = System.Guid.Parse(jobject.Value<string>("Id"));
			long attrId = jobject.Value<long>("AttrId");
			long attrValueId = jobject.Value<long>("AttrValueId");
			return new AliProductSkuProperty(id, attrId, attrValueId)
			{
				CustomAttrValue = jobject.Value<string>("CustomAttrValue"),
				CustomImage = AliProductImage.ToSerializable(jobject["CustomImage"]?.ToString()),
				SkuImages = AliProductImage.ToSerializables(jobject["SkuImages"]?.ToString())
			};
		}

		/// <summary>
		/// Blank input gives null, not an empty array. Otherwise the array order is kept, and every
		/// element must be a JSON object because foreach casts each one to JObject.
		/// </summary>
		public static AliProductSkuProperty[] ToSerializables(string str)
		{
			if (string.IsNullOrWhiteSpace(str))
			{
				return null;
			}
			JArray jArray = JArray.Parse(str);
			System.Collections.Generic.List<AliProductSkuProperty> list = new System.Collections.Generic.List<AliProductSkuProperty>();
			foreach (JObject jobject in jArray)
			{
				list.Add(AliProductSkuProperty.ToSerializable(jobject));
			}
			return list.ToArray();
		}

		public string Error
		{
			get
			{
				return this.GetError();
			}
		}

		/// <summary>
		/// Only CustomAttrValue is validated; any other column name returns an empty string,
		/// meaning no error.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				IValidateHandler validateHandler = new JSON.GTA.ValidateHandler.ValidateHandler();
				ValidateResult validateResult = null;
				if (columnName == "CustomAttrValue")
				{
					validateResult = validateHandler.Validate(ShopType.Ali, PropertyType.SkuCustomAttrValue, this.CustomAttrValue);
				}
				if (validateResult != null && !validateResult.IsMatch)
				{
					return validateResult.ErrorMessage;
				}
				return string.Empty;
			}
		}
	}
}
