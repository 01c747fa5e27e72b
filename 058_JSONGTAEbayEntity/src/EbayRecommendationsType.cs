/*
 * Groups the recommendation entries returned for one category, with a flag telling whether they
 * were updated, and can build an independent copy of itself. Setters store the value and call the
 * inherited OnPropertyChanged only when it differs. The array setter compares references, so
 * replacing elements inside the same array raises nothing.
 */
using System.Collections.Generic;
using JSON.GTA.Verification;
using System.Linq;
namespace JSON.GTA.Ebay.Entity
{
    public class EbayRecommendationsType : VerifyObject<EbayRecommendationsType>
    {

        #region Properties

        private string _categoryID;
        /// <summary>
        /// 对应词条的所属类别
        /// </summary>
        public string CategoryID
        {
            set
            {
                if (_categoryID != value)
                {
                    _categoryID = value;
                    OnPropertyChanged("CategoryID");
                }
            }
            get { return _categoryID; }
        }

        private EbayNameRecommendationType[] _nameRecommendation;
        /// <summary>
        /// 名称和推荐值
        /// </summary>
        public EbayNameRecommendationType[] NameRecommendation
        {
            set
            {
                if (_nameRecommendation != value)
                {
                    _nameRecommendation = value;
                    OnPropertyChanged("NameRecommendation");
                }
            }
            get { return _nameRecommendation; }
        }

        private bool _updated;
        /// <summary>
        /// 该类别的推荐值在API返回时是否已经更新
        /// </summary>
        public bool Updated
        {
            set
            {
                if (_updated != value)
                {
                    _updated = value;
                    OnPropertyChanged("Updated");
                }
            }
            get { return _updated; }
        }

        #endregion

        #region Methods

        public EbayRecommendationsType Copy()
        {
            // The copy is filled through the new instance's setters. CategoryID shares the same
            // immutable string, while each recommendation is cloned with its own Copy, so editing
            // the copy's entries leaves this object untouched.
            EbayRecommendationsType t = new EbayRecommendationsType();
            t.CategoryID = this.CategoryID;
            List<EbayNameRecommendationType> list1 = new List<EbayNameRecommendationType>();
            // NameRecommendation must be non-null: a null array makes this foreach throw
            // NullReferenceException. An empty array gives an empty array in the copy.
            foreach (EbayNameRecommendationType eb in this.NameRecommendation)
            {
                list1.Add(eb.Copy());
            }
            t.NameRecommendation = list1.ToArray();
            t.Updated = this.Updated;
            return t;
        }

        #endregion
    }
}
