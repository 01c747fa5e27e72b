/*
 * Wraps the SelectCountry dialog for plain country-code strings. The constructor turns each code
 * into a CountryCode with only its code set. ShowDialog copies the chosen codes into Countrys only
 * when the dialog returns true, so a cancel leaves the earlier value.
 */
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 按国家代码选择国家（店铺设置的联动国家）：打开国家选择窗口 SelectCountry，传入并取回国家代码
    /// </summary>
    public class CountrySearch
    {
        private readonly SelectCountry _window;

        public CountrySearch(string[] countryCodes)
        {
            _window = new SelectCountry(countryCodes?.Select(c => new CountryCode(c, null, null, null)).ToList());
        }

        /// <summary>
        /// 所选国家的代码（确定后才有值）
        /// </summary>
        public string[] Countrys { get; private set; }

        public bool? ShowDialog()
        {
            var result = _window.ShowDialog();
            if (result == true)
            {
                Countrys = _window.CountryList?.Select(c => c.Code).ToArray();
            }
            return result;
        }
    }
}
