/*
 * Rounds each number at a chosen place using one of three modes: round, ceiling or round down. The
 * static Digits and KeepDigitModes arrays list the available choices in a fixed order. The nested
 * Info holds the two selections, notifies bindings on change and reports an unset selection as an
 * error. Process scales the value so the chosen place becomes the units position, cuts off the
 * fraction according to the mode, then scales back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 转换为保留多少位小数
    /// </summary>
    public class NumberKeepDigitProcessor : ProcessorBase<double, NumberKeepDigitProcessor.Info>
    {
        public static readonly Digit[] Digits = new Digit[]{
                  Digit.DecimalFour,
                  Digit.DecimalThree,
                  Digit.DecimalTwo,
                  Digit.DecimalOne,
                  Digit.One,
                  Digit.Ten,
                  Digit.Hundred,
                  Digit.Thousand,
                  Digit.TenThousand
            };
        public static readonly KeepDigitMode[] KeepDigitModes = new KeepDigitMode[] { 
            KeepDigitMode.RoundingOffMethod,
            KeepDigitMode.Ceil,
            KeepDigitMode.RoundingDown 
        };
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// 保留位数
            /// </summary>
            private Digit? _keepDigit;
            /// <summary>
            /// 取值方式
            /// </summary>
            private KeepDigitMode? _keepDigitMode;

            /// <summary>
            /// 保留位数
            /// </summary>
            public Digit? KeepDigit
            {
                get { return _keepDigit; }
                set
                {
                    if (this._keepDigit != value)
                    {
                        this._keepDigit = value;
                        OnPropertyChanged("KeepDigit");
                        // Also notifies "DescribeConlumnName", so a binding on that name refreshes
                        // when either selection changes.
                        OnPropertyChanged("DescribeConlumnName");
                    }
                }
            }

            public KeepDigitMode? KeepDigitMode
            {
                get { return _keepDigitMode; }
                set
                {
                    if (this._keepDigitMode != value)
                    {
                        this._keepDigitMode = value;
                        OnPropertyChanged("KeepDigitMode");
                        OnPropertyChanged("DescribeConlumnName");
                    }
                }
            }

            #region 接口实现
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            #region IDataErrorInfo 成员
            /// <summary>
            /// Collects the messages for both selections, drops the empty ones and joins the rest
            /// with CRLF. An empty result means both selections are set.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> errors = new List<string>();
                    errors.Add(this["KeepDigit"]);
                    errors.Add(this["KeepDigitMode"]);
                    errors.RemoveAll(item => item == string.Empty);
                    if (errors.Count > 0) return string.Join("\r\n", errors);
                    return string.Empty;
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Both selections are nullable, and an unset one reports the empty-value
                    // message.
                    if (columnName == "KeepDigitMode" && !this.KeepDigitMode.HasValue)
                    {
                        return lang.ProcessorArgumentEmptyValueMessage;
                    }
                    else if (columnName == "KeepDigit" && !KeepDigit.HasValue)
                    {
                        return lang.ProcessorArgumentEmptyValueMessage;
                    }

                    return string.Empty;
                }
            }
            #endregion

            /// <summary>
            /// Builds the description from the localized mode name and the digit text from
            /// DigitConverter.
            /// </summary>
            public override string ToString()
            {
                return string.Format(lang.ProcessorNumberKeepDigitDescribeFormat,
                    KeepDigitModeConverter.Convert(this.KeepDigitMode),
                    DigitConverter.Convert(KeepDigit));
            }
        }

        public override string Title
        {
            get { return lang.ProcessorNumberKeepDigitTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "NumberKeepDigitProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override double Process(double value, Info argument)
        {
            var two = 10;

            double Coefficient, v_new;
            // Coefficient is 10 raised to minus the Digit's integer value, and KeepDigit.Value
            // requires a selection. For a Digit whose integer value is 2, 1234 times 0.01 gives
            // 12.34, which is rounded down to 12 and divided back to 1200.
            Coefficient = Math.Pow(two, -(int)argument.KeepDigit.Value);
            v_new =  value * Coefficient;
            // A null or unlisted mode matches no case, so the value is only scaled and scaled
            // back.
            switch (argument.KeepDigitMode)
            {
                //四舍五入
                case KeepDigitMode.RoundingOffMethod:
                    v_new = v_new + 0.55555555555555;
                    v_new = (Int32)v_new;
                    break;
                //向上取整
                case KeepDigitMode.Ceil:
                    // Adds one only when a positive fractional part remains, then truncates: 12.3
                    // becomes 13, while 12.0 stays 12.
                    if (v_new % 1 > 0) v_new = v_new + 1;
                    v_new = (Int32)v_new;
                    break;
                //向下取整
                case KeepDigitMode.RoundingDown:
                    // The Int32 cast drops the fraction toward zero, and the scaled value must fit
                    // in an Int32.
                    v_new = (Int32)v_new;
                    break;
            }
          
            return v_new / Coefficient;
        }
    }
}
