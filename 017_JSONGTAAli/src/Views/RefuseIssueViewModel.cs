/*
 * Holds the refusal dialog's editable state: refund amount, description text and solution type.
 * Each setter raises PropertyChanged only when the stored value actually changes. It also
 * implements IDataErrorInfo, so bindings with validation enabled can show per-field messages from
 * the indexer. Error joins the non-empty messages for the description and amount into one
 * newline-separated string. The dialog's ValiContent makes its own checks and does not read these
 * messages.
 */
using System;
using System.Linq;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System.ComponentModel;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Views
{
    public class RefuseIssueViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private double _returnMoney;
        /// <summary>
        /// 部分退款金额
        /// </summary>
        public double ReturnMoney
        {
            get
            {
                return _returnMoney;
            }
            set
            {

                // The equality guard skips the notification when a binding writes back the value
                // that is already held.
                if (_returnMoney != value)
                {
                    _returnMoney = value;
                    OnPropertyChanged("ReturnMoney");
                }
            }
        }

        private string _detailContent;
        /// <summary>
        /// 详情
        /// </summary>
        public string DetailContnet
        {
            get
            {
                return _detailContent;
            }
            set
            {
                if (_detailContent != value)
                {
                    _detailContent = value;
                    OnPropertyChanged("DetailContnet;");
                }

            }

        }
        private JSON.GTA.Ali.Entity.AliIssueSolutionType _returnWayList;
        /// <summary>
        /// 退款方式
        /// </summary>
        public JSON.GTA.Ali.Entity.AliIssueSolutionType ReturnWayList
        {
            get
            {
                return _returnWayList;
            }
            set
            {
                if (_returnWayList != value)
                {
                    _returnWayList = value;
                    OnPropertyChanged("ReturnWayList;");
                }
            }
        }





        #region IDataErrorInfo Members

        /// <summary>
        /// 当前页面的错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // The indexer is called for the two validated columns only, so ReturnWayList never
                // contributes a message.
                List<string> errorList = new List<string>();
                errorList.Add(this["DetailContnet"]);
                errorList.Add(this["ReturnMoney"]);

                // Blank messages are filtered out, so a fully valid model yields an empty string
                // rather than stray newlines.
                return string.Join(Environment.NewLine, errorList.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// 当前值改变时的处理
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <returns>错误信息</returns>
        public string this[string columnName]
        {
            get
            {
                // Any column name not listed falls through to string.Empty, which WPF treats as no
                // error.
                switch (columnName)
                {
                    case "DetailContnet":
                        // IsNullOrEmpty is used here, unlike the dialog's IsNullOrWhiteSpace, so
                        // whitespace-only text passes this check but not ValiContent.
                        if (string.IsNullOrEmpty(this.DetailContnet))
                        {
                            return "请输入内容";
                        }
                        else if (this.DetailContnet.Length > 512)
                        {
                            // The message reports the overflow, not the total: 520 characters
                            // gives 520 - 512 = 8.
                            return string.Format("描述内容不能超过512,现已超过{0}个字符", this.DetailContnet.Length - 512);
                        }
                        break;
                    case "ReturnMoney":
                        // The range is tested on the ToInt32 result rather than on the double
                        // itself, so how fractions are treated depends on that conversion.
                        if (this.ReturnMoney.ToInt32() < 0 || this.ReturnMoney.ToInt32() > 100)
                        {
                            return "金额必须是正整数，且大于零小于100";
                        }
                        break;
                }
                return string.Empty;
            }
        }


        #endregion

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when there are subscribers. The method is virtual so a derived
        /// model can react to changes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


    }
}
