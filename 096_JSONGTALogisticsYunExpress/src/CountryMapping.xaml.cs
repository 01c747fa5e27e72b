/*
 * A dialog that lets the user map source country values onto the country list loaded from the
 * template. The constructor loads Countrys as the data context and then shows one entry per
 * distinct Source. OK keeps the window open while any entry reports an error; otherwise it closes
 * the dialog with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// CountryMapping.xaml 的交互逻辑
    /// </summary>
    public partial class CountryMapping : BaseWindow
    {
        /// <summary>
        /// 国家数据源
        /// </summary>
        readonly List<YunExpressCountryMapping> _list;

        private List<Country> _countrys;
        /// <summary>
        /// 国家
        /// </summary>
        public List<Country> Countrys
        {
            get
            {
                // The list is loaded on first access and cached. An empty list from a missing
                // template is cached too, so the file is not read again.
                if (_countrys == null)
                {
                    string[] datas = GetCusIdAndToken();
                    _countrys = Country.GetCountrysByJson(datas);
                }
                return _countrys;
            }
        }

        /// <summary>
        /// 获取代理客户ID和授权码
        /// </summary>
        /// <returns>认证信息集合</returns>
        private string[] GetCusIdAndToken()
        {
            CusIdAndToken CusToken = new CusIdAndToken();
            //代理客户ID和授权码
            string[] cusidtoken = CusToken.CusIdToken;

            // Builds a Basic authentication value from the id and token joined by '&' in the
            // system default encoding. For id A and token B, the bytes of A&B encode to QSZC,
            // giving Basic QSZC.
            string _key = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(cusidtoken[0] + "&" + cusidtoken[1]));
            string _value = "Basic " + _key;

            // Element 0 is the raw customer id and element 1 is the ready header value.
            return new string[] { cusidtoken[0], _value };
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        /// <param name="list">行</param>
        public CountryMapping(ref List<YunExpressCountryMapping> list)
        {
            InitializeComponent();

            this.DataContext = Countrys;

            // Entries that the comparer judges equal by Source are reduced to the first one. The
            // same filtered list backs both the view and the check in OK_Click.
            itemControls.ItemsSource = _list = list.Distinct(new RecommendationCompare<YunExpressCountryMapping>(
                (x, y) => x.Source == y.Source)).ToList();
        }


        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stops at the first entry whose Error is non-blank, shows that message and leaves
            // DialogResult unset, so the window stays open.
            foreach (var item in _list)
            {
                string errStr = item.Error;
                if (!string.IsNullOrWhiteSpace(errStr))
                {
                    MessageBoxHelper.ShowMessage(errStr);
                    return;
                }
            }

            this.DialogResult = true;
        }
    }
}
