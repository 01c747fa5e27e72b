using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Checks a buyer's postal code against the form its country uses (the zip-error mark and the
    /// receiver editor). Countries without a known form are not checked.
    /// </summary>
    public static class ZipHelper
    {
        private static readonly Dictionary<string, Regex> Forms = new Dictionary<string, Regex>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "US", new Regex(@"^\d{5}(-\d{4})?$") },
            { "RU", new Regex(@"^\d{6}$") },
            { "BR", new Regex(@"^\d{5}-?\d{3}$") },
            { "FR", new Regex(@"^\d{5}$") },
            { "DE", new Regex(@"^\d{5}$") },
            { "ES", new Regex(@"^\d{5}$") },
            { "IT", new Regex(@"^\d{5}$") },
            { "UA", new Regex(@"^\d{5}$") },
            { "PL", new Regex(@"^\d{2}-?\d{3}$") },
            { "NL", new Regex(@"^\d{4} ?[A-Za-z]{2}$") },
            { "CA", new Regex(@"^[A-Za-z]\d[A-Za-z] ?\d[A-Za-z]\d$") },
            { "AU", new Regex(@"^\d{4}$") },
            { "IL", new Regex(@"^\d{7}$") },
            { "KR", new Regex(@"^\d{5}$") },
            { "JP", new Regex(@"^\d{3}-?\d{4}$") },
        };

        /// <summary>
        /// Empty when the code fits the country's form (or the country has none to check), else
        /// the message to show.
        /// </summary>
        public static string GetZipErrorMessage(string countryCode, string zip)
        {
            Regex form;
            if (string.IsNullOrWhiteSpace(countryCode) || !Forms.TryGetValue(countryCode.Trim(), out form))
                return string.Empty;
            if (string.IsNullOrWhiteSpace(zip))
                return "邮编为空";
            return form.IsMatch(zip.Trim()) ? string.Empty : string.Format("邮编 {0} 不符合{1}的邮编格式", zip.Trim(), countryCode.Trim().ToUpperInvariant());
        }
    }
}
