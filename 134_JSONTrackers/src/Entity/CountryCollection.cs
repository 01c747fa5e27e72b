/*
 * Holds a fixed table of numeric country ids and names and exposes it through one shared instance.
 * The private constructor builds the table, and the static constructor stores that instance in
 * Current. Callers then look names up by id through the indexer. An id not in the table gets the
 * name of the first entry, whose id is 0, so a missing id yields a name rather than an exception.
 */
using System.Web.Script.Serialization;

namespace JSON.Trackers.Entity
{
    /// <summary>
    /// Instances can only be made inside the class, so Current is the single table callers use.
    /// </summary>
    public class CountryCollection
    {
        /// <summary>
        /// Order matters here. Index 0 must stay the id 0 entry because the indexer falls back to
        /// it, and the first entry with a given id wins a lookup.
        /// </summary>
        private readonly Country[] _items;
        /// <summary>
        /// Building the array in the constructor means the table lives as long as the Current
        /// instance and is built only when that instance is made.
        /// </summary>
        private CountryCollection()
        {
            // The ids are not contiguous. An id falling in a gap between them returns the fallback
            // name, like any other unknown id.
            _items = new Country[]
            {
new Country(0, "未知"),
new Country(102, "阿富汗"),
new Country(103, "阿尔巴尼亚"),
new Country(104, "阿尔及利亚"),
new Country(105, "安道尔"),
new Country(106, "安哥拉"),
new Country(108, "南极洲"),
new Country(110, "安提瓜和巴布达"),
new Country(112, "阿根廷"),
new Country(113, "亚美尼亚"),
new Country(115, "澳大利亚"),
new Country(116, "奥地利"),
new Country(117, "阿塞拜疆"),
new Country(201, "巴哈马"),
new Country(202, "巴林"),
new Country(203, "孟加拉国"),
new Country(204, "巴巴多斯"),
new Country(205, "白俄罗斯"),
new Country(206, "比利时"),
new Country(207, "伯利兹"),
new Country(208, "贝宁"),
new Country(210, "不丹"),
new Country(211, "玻利维亚"),
new Country(212, "波黑"),
new Country(213, "博茨瓦纳"),
new Country(215, "巴西"),
new Country(216, "文莱"),
new Country(217, "保加利亚"),
new Country(218, "布基纳法索"),
new Country(219, "布隆迪"),
new Country(301, "中国"),
new Country(302, "柬埔寨"),
new Country(303, "喀麦隆"),
new Country(304, "加拿大"),
new Country(306, "佛得角"),
new Country(308, "中非共和国"),
new Country(310, "智利"),
new Country(312, "科特迪瓦"),
new Country(313, "哥伦比亚"),
new Country(314, "科摩罗"),
new Country(315, "刚果共和国"),
new Country(316, "刚果民主共和国"),
new Country(317, "库克群岛[新西兰]"),
new Country(318, "哥斯达黎加"),
new Country(319, "克罗地亚"),
new Country(320, "古巴"),
new Country(321, "塞浦路斯"),
new Country(322, "捷克"),
new Country(323, "乍得"),
new Country(401, "丹麦"),
new Country(402, "吉布提"),
new Country(403, "多米尼克"),
new Country(404, "多米尼加"),
new Country(501, "厄瓜多尔"),
new Country(502, "埃及"),
new Country(503, "阿联酋"),
new Country(504, "爱沙尼亚"),
new Country(505, "埃塞俄比亚"),
new Country(506, "厄立特里亚"),
new Country(507, "赤道几内亚"),
new Country(508, "东帝汶"),
new Country(603, "斐济"),
new Country(604, "芬兰"),
new Country(605, "法国"),
new Country(701, "加蓬"),
new Country(702, "冈比亚"),
new Country(703, "格鲁吉亚"),
new Country(704, "德国"),
new Country(705, "加纳"),
new Country(707, "希腊"),
new Country(709, "格林纳达[英国]"),
new Country(712, "危地马拉"),
new Country(713, "几内亚共和国"),
new Country(714, "圭亚那"),
new Country(716, "几内亚比绍"),
new Country(801, "香港 [中国]"),
new Country(802, "海地"),
new Country(804, "洪都拉斯"),
new Country(805, "匈牙利"),
new Country(901, "冰岛"),
new Country(902, "印度"),
new Country(903, "印度尼西亚"),
new Country(904, "伊朗"),
new Country(905, "爱尔兰"),
new Country(906, "以色列"),
new Country(907, "意大利"),
new Country(908, "伊拉克"),
new Country(1001, "牙买加"),
new Country(1002, "日本"),
new Country(1003, "约旦"),
new Country(1101, "哈萨克斯坦"),
new Country(1102, "肯尼亚"),
new Country(1103, "英国"),
new Country(1104, "基里巴斯"),
new Country(1105, "韩国"),
new Country(1106, "朝鲜"),
new Country(1107, "科索沃"),
new Country(1108, "科威特"),
new Country(1109, "吉尔吉斯斯坦"),
new Country(1201, "老挝"),
new Country(1202, "拉脱维亚"),
new Country(1203, "黎巴嫩"),
new Country(1204, "莱索托"),
new Country(1205, "利比里亚"),
new Country(1206, "利比亚"),
new Country(1207, "列支敦士登"),
new Country(1208, "立陶宛"),
new Country(1209, "圣卢西亚"),
new Country(1210, "卢森堡"),
new Country(1301, "澳门 [中国]"),
new Country(1302, "马其顿"),
new Country(1303, "马达加斯加"),
new Country(1304, "马拉维"),
new Country(1305, "马来西亚"),
new Country(1306, "马尔代夫"),
new Country(1307, "马里共和国"),
new Country(1308, "马耳他"),
new Country(1310, "马绍尔群岛"),
new Country(1312, "毛里塔尼亚"),
new Country(1313, "毛里求斯"),
new Country(1314, "墨西哥"),
new Country(1315, "密克罗尼西亚联邦"),
new Country(1316, "摩尔多瓦"),
new Country(1317, "摩纳哥"),
new Country(1318, "蒙古国"),
new Country(1319, "黑山"),
new Country(1321, "摩洛哥"),
new Country(1322, "莫桑比克"),
new Country(1323, "缅甸"),
new Country(1401, "纳米比亚"),
new Country(1402, "瑙鲁"),
new Country(1403, "尼泊尔"),
new Country(1404, "荷兰"),
new Country(1406, "新西兰"),
new Country(1407, "尼加拉瓜"),
new Country(1408, "挪威"),
new Country(1409, "尼日尔"),
new Country(1410, "尼日利亚"),
new Country(1501, "阿曼"),
new Country(1601, "巴基斯坦"),
new Country(1602, "巴勒斯坦"),
new Country(1603, "巴拿马"),
new Country(1604, "巴布亚新几内亚"),
new Country(1605, "巴拉圭"),
new Country(1606, "秘鲁"),
new Country(1607, "菲律宾"),
new Country(1608, "波兰"),
new Country(1610, "葡萄牙"),
new Country(1614, "帕劳"),
new Country(1701, "卡塔尔"),
new Country(1802, "罗马尼亚"),
new Country(1803, "俄罗斯"),
new Country(1804, "卢旺达"),
new Country(1902, "圣文森特和格林纳丁斯"),
new Country(1903, "萨尔瓦多"),
new Country(1905, "圣马力诺"),
new Country(1906, "圣多美和普林西比"),
new Country(1907, "沙特阿拉伯"),
new Country(1908, "塞内加尔"),
new Country(1909, "塞尔维亚"),
new Country(1911, "塞舌尔"),
new Country(1912, "塞拉利昂"),
new Country(1913, "新加坡"),
new Country(1914, "斯洛伐克"),
new Country(1915, "斯洛文尼亚"),
new Country(1916, "所罗门群岛"),
new Country(1917, "南非"),
new Country(1918, "西班牙"),
new Country(1919, "斯里兰卡"),
new Country(1920, "苏丹"),
new Country(1921, "苏里南"),
new Country(1923, "斯威士兰"),
new Country(1924, "瑞典"),
new Country(1925, "瑞士"),
new Country(1926, "叙利亚"),
new Country(1927, "圣基茨和尼维斯"),
new Country(1928, "西萨摩亚"),
new Country(1929, "索马里"),
new Country(1930, "苏格兰"),
new Country(1932, "南奥塞梯"),
new Country(2001, "台湾 [中国]"),
new Country(2002, "塔吉克斯坦"),
new Country(2003, "坦桑尼亚"),
new Country(2004, "泰国"),
new Country(2005, "多哥"),
new Country(2006, "汤加"),
new Country(2007, "特立尼达和多巴哥"),
new Country(2009, "图瓦卢"),
new Country(2010, "突尼斯"),
new Country(2011, "土耳其"),
new Country(2012, "土库曼斯坦"),
new Country(2101, "乌干达"),
new Country(2102, "乌克兰"),
new Country(2103, "乌兹别克斯坦"),
new Country(2104, "乌拉圭"),
new Country(2105, "美国"),
new Country(2202, "瓦努阿图"),
new Country(2203, "委内瑞拉"),
new Country(2204, "越南"),
new Country(2205, "梵蒂冈"),
new Country(2302, "西撒哈拉"),
new Country(2501, "也门"),
new Country(2601, "赞比亚"),
new Country(2602, "津巴布韦"),
new Country(8901, "海外领地[西班牙]"),
new Country(9001, "海外领地[英国]"),
new Country(9002, "安圭拉[英国]"),
new Country(9003, "阿森松岛[英国]"),
new Country(9004, "百慕达[英国]"),
new Country(9005, "开曼群岛[英国]"),
new Country(9006, "直布罗陀[英国]"),
new Country(9007, "根西岛[英国]"),
new Country(9008, "圣赫勒拿岛[英国]"),
new Country(9101, "海外领地[芬兰]"),
new Country(9102, "奥兰群岛[芬兰]"),
new Country(9201, "海外领地[荷兰]"),
new Country(9202, "荷属安的列斯[荷兰]"),
new Country(9203, "阿鲁巴[荷兰]"),
new Country(9301, "海外领地[葡萄牙]"),
new Country(9401, "海外领地[挪威]"),
new Country(9501, "海外领地[澳大利亚]"),
new Country(9502, "诺福克岛[澳大利亚]"),
new Country(9601, "海外领地[丹麦]"),
new Country(9602, "法罗群岛[丹麦]"),
new Country(9603, "格陵兰[丹麦]"),
new Country(9701, "海外领地[法国]"),
new Country(9702, "新喀里多尼亚[法国]"),
new Country(9801, "海外领地[美国]"),
new Country(9901, "海外领地[新西兰]")
            };
        }

        /// <summary>
        /// Looks a name up by id with a linear scan, so each call costs up to one comparison per
        /// entry.
        /// </summary>
        public string this[int id]
        {
            get
            {
                foreach (var item in _items)
                {
                    // The first match returns at once; for example, this[301] stops at the entry
                    // built with 301 and returns its name.
                    if (item.Id == id)
                    {
                        return item.Name;
                    }
                }

                // Ids with no entry, such as 999 or a negative number, get the id 0 entry's name,
                // the same result as asking for 0.
                return _items[0].Name;
            }
        }

        /// <summary>
        /// Set by the static constructor; the private setter keeps outside code from replacing it.
        /// </summary>
        public static CountryCollection Current { get; private set; }

        /// <summary>
        /// Runs before the first use of the class, so Current is ready for any caller and the table
        /// is built once per application domain.
        /// </summary>
        static CountryCollection()
        {
            Current = new CountryCollection();
        }
    }
}
