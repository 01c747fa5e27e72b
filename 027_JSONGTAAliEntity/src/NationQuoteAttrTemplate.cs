/*
 * Describes one pricing attribute for regional quotes, an attribute id and name plus the values
 * that can each carry a price, and supplies a ready-made dispatch-place attribute. The constructor
 * gives every default-built instance an empty AttributeValues list. PlaceOfDispatch builds a
 * complete instance whose values are NationQuoteAttrValueTeml objects, each holding its own
 * IsChecked and Price state.
 */
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 区域定价模板属性
    /// </summary>
    public class NationQuoteAttrTemplate
    {
        /// <summary>
        /// Starts AttributeValues as an empty list so callers can add values or enumerate them
        /// without a null check. An object initializer or the setter can still replace the list,
        /// including with null.
        /// </summary>
        public NationQuoteAttrTemplate()
        {
            AttributeValues = new List<NationQuoteAttrValueTeml>();
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string AttributeName
        {
            get;
            set;
        }

        /// <summary>
        /// 平台属性ID
        /// </summary>
        public long AttributeId
        {
            get;
            set;
        }

        /// <summary>
        /// 属性值
        /// </summary>
        public List<NationQuoteAttrValueTeml> AttributeValues
        {
            get;
            set;
        }

        /// <summary>
        /// 发货地属性
        /// </summary>
        /// <returns></returns>
        public static NationQuoteAttrTemplate PlaceOfDispatch()
        {
            // Builds a fresh template and fresh value objects on every call, so checking or
            // pricing a value in one returned template leaves the results of other calls
            // untouched. The list set here replaces the empty one created by the constructor. It
            // holds 30 entries whose ValueName mixes two-letter codes, English names and Chinese
            // names, so code that matches on ValueName must use these exact strings. The ValueId
            // numbers are passed through as given.
            return new NationQuoteAttrTemplate()
            {
                AttributeId = 200007763L,
                AttributeName = "发货地",
                AttributeValues = new List<NationQuoteAttrValueTeml>() { 
                     new NationQuoteAttrValueTeml{ValueId=201336100,ValueName="CN"},
                     new NationQuoteAttrValueTeml{ValueId=203287806,ValueName="CZ"},
                     new NationQuoteAttrValueTeml{ValueId=202724806,ValueName="CL"},
                     new NationQuoteAttrValueTeml{ValueId=203243831,ValueName="HU"},
                     new NationQuoteAttrValueTeml{ValueId=100014969,ValueName="Nigeria"},
                     new NationQuoteAttrValueTeml{ValueId=203372089,ValueName="PL"},
                     new NationQuoteAttrValueTeml{ValueId=203124901,ValueName="UA"},
                     new NationQuoteAttrValueTeml{ValueId=203124902,ValueName="AE"},
                     new NationQuoteAttrValueTeml{ValueId=203124900,ValueName="VN"},
                     new NationQuoteAttrValueTeml{ValueId=203124903,ValueName="IL"},
                     new NationQuoteAttrValueTeml{ValueId=100015009,ValueName="South Africa"},
                     new NationQuoteAttrValueTeml{ValueId=201336106,ValueName="US"},
                     new NationQuoteAttrValueTeml{ValueId=201336105,ValueName="UK"},
                     new NationQuoteAttrValueTeml{ValueId=201336101,ValueName="DE"},
                     new NationQuoteAttrValueTeml{ValueId=201336104,ValueName="ES"},
                     new NationQuoteAttrValueTeml{ValueId=201336099,ValueName="AU"},
                     new NationQuoteAttrValueTeml{ValueId=201336103,ValueName="RU"},
                     new NationQuoteAttrValueTeml{ValueId=201336102,ValueName="ID"},
                     new NationQuoteAttrValueTeml{ValueId=201336342,ValueName="FR"},
                     new NationQuoteAttrValueTeml{ValueId=201336343,ValueName="IT"},
                     new NationQuoteAttrValueTeml{ValueId=203054829,ValueName="BR"},
                     new NationQuoteAttrValueTeml{ValueId=203054830,ValueName="CH"},
                     new NationQuoteAttrValueTeml{ValueId=203054831,ValueName="TR"},
                     new NationQuoteAttrValueTeml{ValueId=203585283,ValueName="LV"},
                     new NationQuoteAttrValueTeml{ValueId=100015000,ValueName="Saudi Arabia"},
                     new NationQuoteAttrValueTeml{ValueId=100015076,ValueName="Belgium"},
                     new NationQuoteAttrValueTeml{ValueId=5581,ValueName="韩国"},
                     new NationQuoteAttrValueTeml{ValueId=201441035,ValueName="中国"},
                     new NationQuoteAttrValueTeml{ValueId=100014963,ValueName="NL"},
                     new NationQuoteAttrValueTeml{ValueId=350915,ValueName="墨西哥"}
                }

            };
        }
    }
}
