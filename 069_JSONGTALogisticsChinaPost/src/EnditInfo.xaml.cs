/*
 * A dialog that collects four enum choices from combo boxes, two numbers and a code from text
 * boxes. Confirming sets DialogResult to true, while cancelling only closes the window. Each
 * property reads its control on every access rather than caching a value. When nothing is
 * selected, or the text is blank or not numeric, the property falls back to a fixed default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.ChinaPost
{
    /// <summary>
    /// EnditInfo.xaml 的交互逻辑
    /// </summary>
    public partial class EnditInfo :BaseWindow
    {
        public EnditInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        ///确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes the window
            // and makes ShowDialog return true.
            this.DialogResult = true;
        }

        /// <summary>
        ///取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog does not return true.
            this.Close();
        }

        /// <summary>
        /// 封装类型
        /// </summary>
        public FaceTypeEnum FaceType
        {
            get
            {
                if (this.cmbFace.SelectedValue != null)
                {
                    // The selected value's text must match a FaceTypeEnum member name or number;
                    // otherwise Enum.Parse throws an ArgumentException.
                    return (FaceTypeEnum)Enum.Parse(typeof(FaceTypeEnum), this.cmbFace.SelectedValue.ToString());
                }
                else
                {
                    // When nothing is selected this falls back to 纸质; the next three enum getters
                    // follow the same pattern, each with its own default.
                    return FaceTypeEnum.纸质;
                }
            }
        }

        /// <summary>
        /// 邮件种类
        /// </summary>
        public MailKindEnum MailKind
        {
            get
            {
                if (this.cmbMail.SelectedValue != null)
                {
                    return (MailKindEnum)Enum.Parse(typeof(MailKindEnum), this.cmbMail.SelectedValue.ToString());
                }
                else
                {
                    return MailKindEnum.物品;
                }
            }
        }

        /// <summary>
        /// 无法投递处理方式
        /// </summary>
        public EnumSource Undelicery
        {
            get
            {
                if (this.cmbUndelice.SelectedValue != null)
                {
                    return (EnumSource)Enum.Parse(typeof(EnumSource), this.cmbUndelice.SelectedValue.ToString());
                }
                else
                {
                    return EnumSource.退回;
                }
            }
        }

        /// <summary>
        /// 渠道标示
        /// </summary>
        public ChannelEnum Channel
        {
            get
            {
                if (this.cmbChannel.SelectedValue != null)
                {
                    return (ChannelEnum)Enum.Parse(typeof(ChannelEnum), this.cmbChannel.SelectedValue.ToString());
                }
                else
                {
                    return ChannelEnum.不选择;
                }
            }
        }

        /// <summary>
        /// 保险金额
        /// </summary>
        public double InsureValue
        {
            get
            {
                // The regex admits an optional sign, digits with an optional decimal point, and an
                // optional exponent. For example, "12.5" gives 12.5 and "1e3" gives 1000.0, while
                // "12,5" or "abc" fails the match and returns 0.0 without an exception.
                if (!string.IsNullOrWhiteSpace(this.txtInsure.Text) && System.Text.RegularExpressions.Regex.IsMatch(this.txtInsure.Text, "^[+-]?([0-9]*\\.?[0-9]+|[0-9]+\\.?[0-9]*)([eE][+-]?[0-9]+)?$"))
                {
                    return Convert.ToDouble(this.txtInsure.Text);
                }
                else
                    return 0.0;
            }
        }

        /// <summary>
        /// 保险费
        /// </summary>
        public double InsuranceValue
        {
            get
            {
                // Uses the same pattern check and 0.0 fallback as InsureValue, applied to
                // txtInsurance.
                if (!string.IsNullOrWhiteSpace(this.txtInsurance.Text) && System.Text.RegularExpressions.Regex.IsMatch(this.txtInsurance.Text, "^[+-]?([0-9]*\\.?[0-9]+|[0-9]+\\.?[0-9]*)([eE][+-]?[0-9]+)?$"))
                {
                    return Convert.ToDouble(this.txtInsurance.Text);
                }
                else
                    return 0.0;
            }
        }

        /// <summary>
        /// 内件代码类型
        /// </summary>
        public string WhCode
        {
            get
            {
                // Blank or whitespace-only text yields null rather than an empty string; any other
                // text is returned as typed, untrimmed.
                if (!string.IsNullOrWhiteSpace(this.txtWhCode.Text))
                {
                    return this.txtWhCode.Text.ToString();
                }
                else
                    return null;
            }
        }
    }
}
