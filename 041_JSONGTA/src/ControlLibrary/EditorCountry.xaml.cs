/*
 * Dialog that edits one country's codes, names and two optional EMS partition numbers. The passed
 * CountryCode becomes the data context. Save_Click checks the two partition boxes, copies the text
 * boxes into read-only properties and closes with a true DialogResult for the caller to read.
 * Cancel closes with false, so callers should read the properties only after a true result.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EditorCountry.xaml 的交互逻辑
    /// </summary>
    public partial class EditorCountry : BaseWindow
    {
        /// <summary>
        /// Holds the same object that the constructor assigns to DataContext.
        /// </summary>
        private readonly CountryCode countryInfo;

        public EditorCountry(CountryCode country)
        {
            InitializeComponent();
            this.DataContext = countryInfo = country;
        }

        /// <summary>
        /// 保存(Save)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Collects one message per unparsable partition box, so both problems are reported
            // together in a single message box.
            List<string> errors = new List<string>();
            int tempInt;
            // A blank or whitespace box clears the partition to null. Otherwise the text must
            // parse as an int: "12" gives 12, while "12a" adds an error.
            if (!string.IsNullOrWhiteSpace(txtEmsNormalPartition.Text))
            {
                if (!int.TryParse(txtEmsNormalPartition.Text, out tempInt))
                {
                    errors.Add("标准区号只能输入数字，也可不输入！");
                }
                else
                {
                    EmsNormalPartition = tempInt;
                }
            }
            else
            {
                EmsNormalPartition = null;
            }
            if (!string.IsNullOrWhiteSpace(txtEmsRegisteredPartition.Text))
            {
                if (!int.TryParse(txtEmsRegisteredPartition.Text, out tempInt))
                {
                    errors.Add("注册区号只能输入数字，也可不输入！");
                }
                else
                {
                    EmsRegisteredPartition = tempInt;
                }
            }
            else
            {
                EmsRegisteredPartition = null;
            }
            try
            {
                // Text fields are copied only when both partition boxes are valid. On error the
                // dialog stays open and DialogResult is not set, though a partition that did parse
                // has already been stored.
                if (errors.Count() <= 0)
                {
                    // The SMT code is kept exactly as typed, while the country code is trimmed and
                    // upper-cased, so " us " becomes "US".
                    SmtCountryCode = txtSmtCountryCode.Text;
                    CountryCode = txtCountryCode.Text.Trim().ToUpper();
                    CountryEN = txtCountryEN.Text.Trim();
                    CountryCN = txtCountryCN.Text.Trim();
                    // Setting DialogResult closes a window opened with ShowDialog and makes that
                    // call return true.
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, errors));
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// SMT国家编码
        /// </summary>
        public string SmtCountryCode { get; private set; }

        /// <summary>
        /// 国家代码(CountryCode)
        /// </summary>
        public string CountryCode { get; private set; }

        /// <summary>
        /// 国家英文名
        /// </summary>
        public string CountryEN { get; private set; }

        /// <summary>
        /// 国家中文名
        /// </summary>
        public string CountryCN { get; private set; }

        /// <summary>
        /// EMS标准区号
        /// </summary>
        public int? EmsNormalPartition { get; private set; }

        /// <summary>
        /// EMS注册区号
        /// </summary>
        public int? EmsRegisteredPartition { get; private set; }

        /// <summary>
        /// 取消(Cancel)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
