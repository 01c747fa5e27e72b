/*
 * Customs declaration settings and the code that applies them to each declared product. Name
 * templates are filled by plain text replacement. Value and weight are first capped by a limit
 * parsed from text, where blank or unreadable text means no limit, and then multiplied by a ratio.
 * The list form of GetDeclareValue rewrites each item in place and returns the same list. The
 * three limit fields are validated for data-bound editing through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 报关设置（Setting.db 的 DeclareSetter 表，一行一条）：申报品名模板、申报金额与重量的比例和上限、
    /// 每个产品最多申报的数量；没有店铺的一条是通用设置，其余各管自己的店铺。
    /// 模板中可用 [中文品名]、[英文品名]、[商家编码]、[数量]。
    /// </summary>
    public class DeclareSetterInfo : IDataErrorInfo
    {
        public const string ChineseNameArgument = "[中文品名]";
        public const string EnglishNameArgument = "[英文品名]";
        public const string SkuArgument = "[商家编码]";
        public const string QuantityArgument = "[数量]";

        /// <summary>
        /// 报关资料的读取方式
        /// </summary>
        public enum DecalreReadType
        {
            [Display(Name = "商品")]
            OfInvoice = 0,
            [Display(Name = "库存")]
            Inventory = 1,
            [Display(Name = "在线接口")]
            OnlineAPI = 2,
        }

        /// <summary>
        /// 申报金额按买家实付金额（含税）申报的范围（IOSS）
        /// </summary>
        public enum DecalreTexedType
        {
            /// <summary>
            /// 不按实付金额（只看订单标记与店铺设置）
            /// </summary>
            [Display(Name = "不绑定")]
            TaxUntied = 0,
            /// <summary>
            /// 欧盟订单中标了已缴税的商品按实付金额
            /// </summary>
            [Display(Name = "按商品")]
            FBA = 1,
            /// <summary>
            /// 所有国家按实付金额
            /// </summary>
            [Display(Name = "所有国家")]
            SBSNoEU = 2,
            /// <summary>
            /// 欧盟国家按实付金额
            /// </summary>
            [Display(Name = "欧盟国家")]
            SBSEU = 3,
        }

        /// <summary>
        /// 设置适用的范围
        /// </summary>
        public enum DecalreShopType
        {
            [Display(Name = "通用")]
            Common,
            [Display(Name = "自定义店铺")]
            Custom,
        }

        /// <summary>
        /// 一个产品的申报数据，GetDeclareValue 按设置就地改写
        /// </summary>
        public class CalculationDeclare<T>
        {
            public T Parameter { get; set; }

            public string CHDeclareName { get; set; }

            public string ENDeclareName { get; set; }

            /// <summary>
            /// 单件申报金额
            /// </summary>
            public double DeclaredValue { get; set; }

            /// <summary>
            /// 单件申报重量
            /// </summary>
            public double DeclaredWeight { get; set; }

            public int Number { get; set; }

            public string Sku { get; set; }
        }

        /// <summary>
        /// Both ratios start at 1, so a fresh setting leaves values and weights unchanged. Limits
        /// and templates start null, which means no limit and the name is kept as it is.
        /// </summary>
        public DeclareSetterInfo()
        {
            DeclareValuePer = 1;
            DeclareWeightPer = 1;
        }

        /// <summary>
        /// 程序当前使用的报关设置（SettingBLL 读出或保存设置时更新）
        /// </summary>
        public static DeclareSetterInfo Current { get; set; }

        /// <summary>
        /// 当前的报关设置；还没有读出时为不改动任何数据的空白设置
        /// </summary>
        public static DeclareSetterInfo GetInstance()
        {
            // When Current is set, it is returned itself and not a copy, so changes made through
            // it affect every caller. Clone gives a separate copy.
            return Current ?? new DeclareSetterInfo();
        }

        public DecalreReadType DecalreReadWay { get; set; }

        public DecalreTexedType DecalreEUWay { get; set; }

        /// <summary>
        /// 英文申报品名模板，空时用产品自己的品名
        /// </summary>
        public string TradeName { get; set; }

        /// <summary>
        /// 中文申报品名模板
        /// </summary>
        public string TradeNameCN { get; set; }

        /// <summary>
        /// 申报金额比例（1 为 100%）
        /// </summary>
        public double DeclareValuePer { get; set; }

        public double DeclareWeightPer { get; set; }

        /// <summary>
        /// 每个产品最多申报的件数，空为不限
        /// </summary>
        public string MaxProductNumber { get; set; }

        /// <summary>
        /// 单件最大申报金额，空为不限
        /// </summary>
        public string MaxDeclareValue { get; set; }

        /// <summary>
        /// 单件最大申报重量，空为不限
        /// </summary>
        public string MaxDeclareWeight { get; set; }

        /// <summary>
        /// 自定义设置所属的店铺
        /// </summary>
        public ShopInfo[] ShopInfos { get; set; }

        public DeclareSetterInfo Clone()
        {
            // This is a shallow copy: the ShopInfos array is shared with the original, while
            // strings and numbers belong to each copy.
            return (DeclareSetterInfo)MemberwiseClone();
        }

        public string GetTradeName(string name)
        {
            // The single name fills the English, Chinese and name slots. With no SKU or quantity,
            // those placeholders become empty: the template "[英文品名] x[数量]" with "Cup" gives "Cup
            // x".
            return Format(TradeName, name, name, name, null, null);
        }

        public string GetTradeName(IEnumerable<string> names)
        {
            // Keeps the non-blank names, removes duplicates and joins them with commas.
            // ["Cup","","Cup","Lid"] becomes "Cup,Lid", and null gives an empty name.
            return GetTradeName(Join(names));
        }

        public string GetTradeNameCN(string name)
        {
            return Format(TradeNameCN, name, name, name, null, null);
        }

        public string GetTradeNameCN(IEnumerable<string> names)
        {
            return GetTradeNameCN(Join(names));
        }

        /// <summary>
        /// 不超过最大申报金额，再乘申报金额比例
        /// </summary>
        public double GetDeclareValue(double value)
        {
            // Example: a value of 30 with limit "20" and ratio 0.5 gives min(30,20)*0.5 = 10. With
            // a blank limit, it gives 15.
            return Math.Min(value, Limit(MaxDeclareValue)) * DeclareValuePer;
        }

        public double GetDeclareWeight(double weight)
        {
            // Uses the same cap-then-ratio rule as value, with MaxDeclareWeight and
            // DeclareWeightPer.
            return Math.Min(weight, Limit(MaxDeclareWeight)) * DeclareWeightPer;
        }

        /// <summary>
        /// 按设置改写每个产品的申报品名、件数、重量；isUsd 为 false 时申报金额是订单的实付金额，不按设置改动。
        /// </summary>
        public List<CalculationDeclare<T>> GetDeclareValue<T>(List<CalculationDeclare<T>> declares, bool isUsd)
        {
            // A blank or unparseable MaxProductNumber gives double.MaxValue, so no item is cut.
            // "2.5" also parses here and cuts 3 down to 2 through the int cast.
            double maxNumber = Limit(MaxProductNumber);
            foreach (var item in declares)
            {
                if (item.Number > maxNumber)
                    item.Number = (int)maxNumber;
                // The incoming names are saved first, so both templates are filled from the
                // original names and not from each other's result.
                string en = item.ENDeclareName, cn = item.CHDeclareName;
                // The template receives the capped Number. A blank template leaves the English
                // name as it came in.
                item.ENDeclareName = Format(TradeName, en, en, cn, item.Sku, item.Number);
                item.CHDeclareName = Format(TradeNameCN, cn, en, cn, item.Sku, item.Number);
                item.DeclaredWeight = GetDeclareWeight(item.DeclaredWeight);
                if (isUsd)
                    item.DeclaredValue = GetDeclareValue(item.DeclaredValue);
            }
            return declares;
        }

        /// <summary>
        /// 模板为空时返回 name；否则替换模板中的参数
        /// </summary>
        private static string Format(string template, string name, string en, string cn, string sku, int? quantity)
        {
            // A template of only whitespace counts as empty, so the name passes through unchanged.
            if (string.IsNullOrWhiteSpace(template))
                return name;
            // The replacements run in sequence on the result. If a name itself contains a later
            // placeholder such as [商家编码], that text is replaced too.
            return template.Replace(EnglishNameArgument, en).Replace(ChineseNameArgument, cn)
                .Replace(SkuArgument, sku).Replace(QuantityArgument, quantity.HasValue ? quantity.ToString() : null);
        }

        private static string Join(IEnumerable<string> names)
        {
            return string.Join(",", (names ?? new string[0]).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct());
        }

        private static double Limit(string max)
        {
            double value;
            // Parses with the current culture. Any text that fails to parse, including null,
            // yields double.MaxValue, so Math.Min keeps the input.
            return double.TryParse(max, out value) ? value : double.MaxValue;
        }

        /// <summary>
        /// Checks one column at a time for the binding error display. Blank is allowed; otherwise
        /// the text must parse and be above zero. An empty string means no error, and unknown
        /// column names always pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                double value;
                int number;
                switch (columnName)
                {
                    case "MaxDeclareValue":
                        if (!string.IsNullOrWhiteSpace(MaxDeclareValue) && (!double.TryParse(MaxDeclareValue, out value) || value <= 0))
                            return "最大申报金额必须是大于0的数字";
                        break;
                    case "MaxDeclareWeight":
                        if (!string.IsNullOrWhiteSpace(MaxDeclareWeight) && (!double.TryParse(MaxDeclareWeight, out value) || value <= 0))
                            return "最大申报重量必须是大于0的数字";
                        break;
                    case "MaxProductNumber":
                        // Unlike the two value limits, the count must parse as an int, so "2.5" is
                        // an error here.
                        if (!string.IsNullOrWhiteSpace(MaxProductNumber) && (!int.TryParse(MaxProductNumber, out number) || number <= 0))
                            return "最大申报数量必须是正整数";
                        break;
                }
                return string.Empty;
            }
        }

        public string Error
        {
            // Gathers the three field messages, drops the empty ones and joins the rest with line
            // breaks. The result is empty when all three fields are valid.
            get { return string.Join(Environment.NewLine, new[] { this["MaxDeclareValue"], this["MaxDeclareWeight"], this["MaxProductNumber"] }.Where(e => e.Length > 0)); }
        }
    }
}
