/*
 * Models a range attribute with a start value, an end value and an optional unit. Both ends are
 * stored through Trim and raise notifications on change. OnRead sends the range in the start and
 * end fields with an empty main value. OnBind restores it through SetValue, which prefers explicit
 * start and end fields and otherwise splits a combined text such as '10 - 20'. Validation applies
 * numeric rules to each end, and only for numeric attributes.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品属性(范围输入，无枚举值，有单位)
    /// </summary>
    public class AliProductAttribute2ForInterval : AliProductAttribute2WithUnit
    {
        #region .ctor
        public AliProductAttribute2ForInterval(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible,
            System.Collections.Generic.IList<AliProductAttributeUnit2> units)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, units)
        { }
        #endregion

        #region 属性
        private string _startValue;
        /// <summary>
        /// 开始值
        /// </summary>
        public string StartValue
        {
            get { return this._startValue; }
            set
            {
                if (this._startValue != value)
                {
                    this._startValue = Trim(value);
                    this.OnPropertyChanged("StartValue");
                    this.OnAttributeChanged();
                }
            }
        }
        private string _endValue;
        /// <summary>
        /// 结束值
        /// </summary>
        public string EndValue
        {
            get { return this._endValue; }
            set
            {
                if (this._endValue != value)
                {
                    this._endValue = Trim(value);
                    this.OnPropertyChanged("EndValue");
                    this.OnAttributeChanged();
                }
            }
        }
        #endregion

        /// <summary>
        ///范围输入，不在需要用其范围来标识。
        /// </summary>
        /// <returns></returns>
        private string GetValue()
        {
            // The main value is always empty, so OnRead carries the range only in the start and
            // end fields.
            return string.Empty;
        }

        /// <summary>
        /// 范围输入，不在需要用其范围来标识。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void SetValue(string value, string start, string end, string unit)
        {
            // If both the combined text and the start field are blank, both ends are cleared and
            // nothing else runs.
            if (string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(start))
            {
                this.StartValue = this.EndValue = string.Empty;
                return;
            }
            // The combined text goes through SetValueUnit before either end is filled; its result
            // is only used by the split below.
            var targetValue = this.SetValueUnit(value, unit);
            // Explicit start and end fill an end only when it is currently blank, so a bind does
            // not overwrite an end that already holds text.
            if (string.IsNullOrWhiteSpace(this.StartValue) && !string.IsNullOrWhiteSpace(start))
            {
                this.StartValue = start;
            }
            if (string.IsNullOrWhiteSpace(this.EndValue) && !string.IsNullOrWhiteSpace(end))
            {
                this.EndValue = end;
            }
            // This fallback runs when no start is known yet and splits on the three-character
            // separator ' - '. Example: '10 - 20' gives split 2, so StartValue is '10' and
            // EndValue is the text from index 5, '20'. Without a separator the whole text becomes
            // StartValue and EndValue is cleared.
            if (string.IsNullOrWhiteSpace(this.StartValue))
            {
                var split = targetValue.IndexOf(" - ");
                if (split != -1)
                {
                    this.StartValue = targetValue.Substring(0, split);
                    this.EndValue = targetValue.Substring(split + 3);
                }
                else
                {
                    this.StartValue = targetValue;
                    this.EndValue = string.Empty;
                }
            }
        }

        protected override bool Verify()
        {
            // Either end alone is enough.
            return !string.IsNullOrEmpty(this.StartValue) || !string.IsNullOrEmpty(this.EndValue);
        }

        protected override System.Collections.Generic.IList<AliProductProperty> OnRead()
        {
            return new[] { new AliProductProperty(this.Id, this.GetValue()) { Attribute = this, AttrValueStart = this.StartValue, AttrValueEnd = this.EndValue, AttrValueUnit = this.GetValueUnit() } };
        }

        protected override bool OnBind(System.Collections.Generic.IList<AliProductProperty> properties)
        {
            // Uses only the first property, so the list must hold at least one; binding always
            // reports success.
            this.SetValue(properties[0].AttrValue, properties[0].AttrValueStart, properties[0].AttrValueEnd, properties[0].AttrValueUnit);
            return true;
        }

        protected override string[] GetErrors()
        {
            // Both ends are checked, giving two entries, each empty when that end passes.
            return new[] { this["StartValue"], this["EndValue"] };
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
                // Non-numeric ranges are never validated. For numbers, required attributes use
                // TaoBaoProductNum and optional ones ProductNum, even when the end is empty.
                switch (columnName)
                {
                    case "StartValue":
                        if (this.IsNumber)
                        {
                            if (Required)
                            {
                                matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.TaoBaoProductNum, this.StartValue);
                            }
                            else
                            {
                                matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.ProductNum, this.StartValue);
                            }
                        }
                        break;
                    case "EndValue":
                        if (this.IsNumber)
                        {
                            if (Required)
                            {
                                matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.TaoBaoProductNum, this.EndValue);
                            }
                            else
                            {
                                matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.ProductNum, this.EndValue);
                            }
                        }
                        break;
                }

                if (matchResult != null && !matchResult.IsMatch)
                {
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
            // Shares the same Units object, and the start and end values are not copied.
            return new AliProductAttribute2ForInterval(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible, this.Units);
        }
    }
}
