/*
 * Describes one product attribute from a non-Wish shop: its original name, Chinese name and ID. It
 * also carries the name the attribute maps to on Wish and the converters for its individual
 * values. Each property raises PropertyChanged only when the new value differs from the stored
 * one. Dialog rows set WishShopAttributeName to "Color" or "Size" when the attribute is chosen and
 * back to null when another replaces it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JSON.GTA.Wish.DataConverter
{
   public class ProductAttributeConverter:INotifyPropertyChanged
   {
       #region 字段

       //不可序列化
       [NonSerialized]
       private PropertyChangedEventHandler _propertyChanged;
       #endregion

       #region INotifyPropertyChanged接口
       /// <summary>
       /// Handlers are stored in the explicit field above, which [NonSerialized] marks, so
       /// serializers that honor that attribute skip the subscriber list.
       /// </summary>
       public event PropertyChangedEventHandler PropertyChanged
       {
           add
           {
               this._propertyChanged += value;
           }
           remove 
           {
               this._propertyChanged -=value;
           }
       }
       /// <summary>
       /// 属性发生改变
       /// </summary>
       /// <param name="propertyName"></param>
       protected void OnPropertyChanged(String propertyName)
       {
           // The field is null while nobody is subscribed.
           if (this._propertyChanged != null)
           {
               this._propertyChanged(this,new PropertyChangedEventArgs(propertyName));
           }
       }
       #endregion

       #region 公共属性

       private String _otherShopAttributeName;

       /// <summary>
       /// 非Wish平台的店铺的属性原始名称
       /// </summary>
       public String OtherShopAttributeName 
       {
           get { return this._otherShopAttributeName; }
           set
           {
               // String inequality compares contents, so assigning equal text raises no
               // notification.
               if (this._otherShopAttributeName != value)
               {
                   this._otherShopAttributeName = value;
                   this.OnPropertyChanged("OtherShopAttributeName");
               }
           }
       }
        private String _otherShopAttributeCn;

        /// <summary>
        /// 非Wish平台的店铺的属性中文名称
        /// </summary>
        public String OtherShopAttributeNameCn
        {
            get { return this._otherShopAttributeCn; }
            set
            {
                if (this._otherShopAttributeCn != value)
                {
                    this._otherShopAttributeCn = value;
                    this.OnPropertyChanged("OtherShopAttributeNameCn");
                }
            }
        }
        private String _otherShopAttributeNameID;

        /// <summary>
        /// 非Wish平台的店铺的属性ID
        /// </summary>
        public String OtherShopAttributeID
        {
            get { return this._otherShopAttributeNameID; }
            set
            {
                if (this._otherShopAttributeNameID != value)
                {
                    this._otherShopAttributeNameID = value;
                    this.OnPropertyChanged("OtherShopAttributeID");
                }
            }
        }

        private String _wishShopAttributeName;

       /// <summary>
       /// 转换后的属性名称(转换后店铺)
       /// </summary>
       public String WishShopAttributeName 
       {
           get { return this._wishShopAttributeName; }
           set
           {
               // Holds null while the attribute is not chosen as color or size in any row.
               if (this._wishShopAttributeName != value)
               {
                   this._wishShopAttributeName = value;
                   this.OnPropertyChanged("WishShopAttributeName");
               }
           }
       }

       private ProductAttrValueConverter[] _attrValue;

       /// <summary>
       /// 属性值
       /// </summary>
       public ProductAttrValueConverter[] AttrValue 
       {
           get { return this._attrValue; }
           set
           {
               // The comparison is by reference: changing elements inside the same array raises
               // nothing, and only assigning a new array notifies.
               if (this._attrValue != value)
               {
                   this._attrValue = value;
                   this.OnPropertyChanged("AttrValue");
               }
           }
       }
       #endregion
   }
}
