/*
 * Rounds each value to a chosen digit position using one of three modes: round, ceiling or round
 * down. The argument is an Info object that holds a nullable KeepDigit and a nullable
 * KeepDigitMode. Info raises change notifications and, through IDataErrorInfo, reports a message
 * for each field that is unset. Process turns the Digit's integer value into a power-of-ten scale,
 * multiplies by it, cuts the fraction according to the mode and then divides the scale back out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 数字保留几位小数【处理器】
    /// </summary>
    public class NumberKeepDigitProcessor : ProcessorBase<double, NumberKeepDigitProcessor.Info>
    {
        /// <summary>
        /// The selectable digit positions and modes, in the order the static arrays list them.
        /// </summary>
        public static readonly Digit[] Digits = new[] { Digit.DecimalFour, Digit.DecimalThree, Digit.DecimalTwo, Digit.DecimalOne, Digit.One, Digit.Ten, Digit.Hundred, Digit.Thousand, Digit.TenThousand };
        public static readonly KeepDigitMode[] KeepDigitModes = new[] { KeepDigitMode.RoundingOffMethod, KeepDigitMode.Ceil, KeepDigitMode.RoundingDown };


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
            // A new Info has both fields null, so its validation messages show until both are
            // chosen.
            return new Info();
        }
        /// <summary>
        /// 保留几位小数【参数内存类】
        /// 集成IDataErrorInfo接口，用于校验参数
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private Digit? _keepDigit;
            /// <summary>
            /// 保留方式
            /// </summary>
            public Digit? KeepDigit
            {
                get { return _keepDigit; }
                set
                {
                    if (_keepDigit != value)
                    {
                        _keepDigit = value;
                        OnPropertyChanged("KeepDigit");
                        OnPropertyChanged("DescribeConlumnName");
                    }
                }
            }

            private KeepDigitMode? _keepDigitMode;
            /// <summary>
            /// 保留模式
            /// </summary>
            public KeepDigitMode? KeepDigitMode
            {
                get { return _keepDigitMode; }
                set
                {
                    if (_keepDigitMode != value)
                    {
                        _keepDigitMode = value;
                        OnPropertyChanged("KeepDigitMode");
                        OnPropertyChanged("DescribeConlumnName");
                    }
                }
            }

            #region 属性改变通知接口

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region 校验属性值接口
            public string Error
            {
                get
                {
                    // Collects the indexer message for each field, drops the empty ones and joins
                    // the rest with CRLF. The result is empty when both fields are set.
                    var list = new List<string>();
                    list.Add(this["KeepDigit"]);
                    list.Add(this["KeepDigitMode"]);
                    list.RemoveAll(item => item == string.Empty);
                    if (list.Count > 0)
                    {
                        return string.Join("\r\n", list);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Column names other than these two always validate as an empty string.
                    if (columnName == "KeepDigitMode")
                    {
                        if (this.KeepDigitMode == null)
                        {
                            return lang.ProcessorArgumentEmptyValueMessage;
                        }
                    }
                    else if (columnName == "KeepDigit")
                    {
                        if (this.KeepDigit == null)
                        {
                            return lang.ProcessorArgumentEmptyValueMessage;
                        }
                    }
                    return string.Empty;
                }
            }
            #endregion
            public override string ToString()
            {
                // Both fields must be set before this is called, because each converter reads
                // .Value.
                return string.Format(lang.ProcessorNumberKeepDigitDescribeFormat, KeepDigitModeConverter.Convert(this.KeepDigitMode), DigitConverter.Convert(KeepDigit));
            }
        }

        protected override double Process(double value, Info argument)
        {

            // power is 10 raised to minus the Digit's integer value. For an integer value of -2,
            // power is 100, and 1.2345 scales to 123.45.
            double division = 10;
            //如果除数是10保留一位，2 则保留2位
            double power = Math.Pow(division, (int)argument.KeepDigit.Value * -1);
            double temp = value * power;
            // A null KeepDigitMode falls through to default, which leaves temp unscaled-back
            // unchanged, so the value returns as scaled and then divided.
            switch (argument.KeepDigitMode)
            {
                case KeepDigitMode.RoundingOffMethod:
                    // A fraction of about 0.4445 or more rounds up. For example, 123.45 plus the
                    // constant is 124.0055, which truncates to 124.
                    temp += 0.55555555555555;
                    temp = (int)temp;
                    break;
                case KeepDigitMode.Ceil:
                    // Any positive fraction bumps temp up by one before truncation, so 12.1
                    // becomes 13. For a negative temp, % 1 is not positive, so -12.7 truncates to
                    // -12.
                    if (temp % 1 > 0)
                    {
                        temp++;
                    }
                    temp = (int)temp;
                    break;
                case KeepDigitMode.RoundingDown:
                    // The int cast drops the fraction toward zero, so 123.99 becomes 123.
                    temp = (int)temp;
                    break;
                default:
                    break;
            }

            // Dividing by the same power restores the scale, so 124 / 100 gives 1.24.
            return temp / power;
        }
    }
}
