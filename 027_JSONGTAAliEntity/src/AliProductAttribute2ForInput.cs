/*
 * Models a free-text attribute, optionally paired with a unit. The entered text is held in Value
 * and each change raises notifications. OnRead emits it as a single property together with the
 * unit, and OnBind fills it back from the first property. The indexer picks a numeric or string
 * rule from IsNumber and Required and returns a formatted message when the rule fails.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品属性(文本框，无枚举值，无单位)
    /// </summary>
    public class AliProductAttribute2ForInput : AliProductAttribute2WithUnit
    {
        #region .ctor
        public AliProductAttribute2ForInput(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible,
            System.Collections.Generic.IList<AliProductAttributeUnit2> units)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, units)
        { }
        #endregion

        #region 属性
        private string _value;
        /// <summary>
        /// 属性值
        /// </summary>
        public virtual string Value
        {
            get { return this._value; }
            set
            {
                if (this._value != value)
                {
                    // The stored text is the result of Trim, not the raw input, so the getter can
                    // return a different string than was assigned.
                    this._value = Trim(value);
                    this.OnPropertyChanged("Value");
                    this.OnAttributeChanged();
                }
            }
        }
        #endregion

        protected override bool Verify()
        {
            // A chosen unit alone is enough to count as filled in.
            return !string.IsNullOrEmpty(this.Value) || this.SelectedUnit != null;
        }

        protected override System.Collections.Generic.IList<AliProductProperty> OnRead()
        {
            // Always exactly one property, even when Value is empty; the unit comes from
            // GetValueUnit.
            return new[] { new AliProductProperty(this.Id, this.Value) { Attribute = this, AttrValueUnit = this.GetValueUnit() } };
        }

        protected override bool OnBind(System.Collections.Generic.IList<AliProductProperty> properties)
        {
            // Reads only the first property, so the list must hold at least one. SetValueUnit
            // receives the raw text and unit, and its result becomes Value. Binding always reports
            // success.
            this.Value = this.SetValueUnit(properties[0].AttrValue, properties[0].AttrValueUnit);
            return true;
        }

        protected override string[] GetErrors()
        {
            return new[] { this["Value"] };
        }

        /// <summary>
        /// 验证错误消息。
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                var validateHandler = new JSON.GTA.ValidateHandler.ValidateHandler();
                JSON.GTA.Validate.ValidateResult matchResult = null;
                if (columnName == "Value")
                {
                    // Required numbers use the TaoBaoProductNum rule, and optional numbers are
                    // checked only when non-blank, so an empty optional number passes. Text is
                    // always checked, with TaoBaoProductString when required and ProductString
                    // otherwise.
                    if (IsNumber)
                    {
                        if (Required)
                        {
                            matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.TaoBaoProductNum, this.Value);
                        }
                        else if (!string.IsNullOrWhiteSpace(this.Value))
                        {
                            matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.ProductNum, this.Value);
                        }
                    }
                    else
                    {
                        if (Required)
                        {
                            matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.TaoBaoProductString, this.Value);
                        }
                        else
                        {
                            matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.ProductString, this.Value);
                        }
                    }
                }
                if (matchResult != null && !matchResult.IsMatch)
                {
                    // The failure message is a format string whose first argument becomes '系统属性-'
                    // followed by the display name.
                    return string.Format(matchResult.ErrorMessage, "系统属性-" + this.DisplayName);
                }
                return string.Empty;

            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AliProductAttribute2 Clone()
        {
            // Units are passed as the same object rather than copied, and the entered Value is not
            // carried into the clone.
            return new AliProductAttribute2ForInput(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible, this.Units);
        }
    }
}
