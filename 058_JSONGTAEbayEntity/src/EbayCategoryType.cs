/*
 * Describes one category node. ChildCategory holds children of the same type, so a whole hierarchy
 * hangs off one root. SeqID, CategorySiteID and CategoryCnName raise PropertyChanged only on a
 * real change. CategoryID, CategoryLevel, CategoryName, CategoryParentID, CategoryParentName and
 * ChildCategory raise it on every assignment, because their if guards only the store. The bool
 * flags and LevelLimit are auto-properties that raise nothing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayCategoryType
    {
        /// <summary>
        /// Handler list behind the explicit PropertyChanged accessors. Listeners attach through
        /// this type's own event.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Defaults to 0, so assigning 0 to a fresh instance raises nothing.
        /// </summary>
        private int _seqID;
        /// <summary>
        /// 系列ID
        /// </summary>
        public int SeqID
        {
            get
            {
                return _seqID;
            }
            set
            {
                if (_seqID != value)
                {
                    _seqID = value;
                    OnPropertyChanged("SeqID");
                }
            }
        }

        private String _categorySiteID;
        public String CategorySiteID
        {
            get { return _categorySiteID; }
            set
            {
                if (_categorySiteID != value)
                {
                    _categorySiteID = value;
                    OnPropertyChanged("CategorySiteID");
                }
            }
        }

        /// <summary>
        /// 定义类目的中文名
        /// </summary>
        private String _categoryCnName;
        public String CategoryCnName
        {
            get
            {
                return _categoryCnName;
            }
            set
            {
                if (_categoryCnName != value)
                {
                    _categoryCnName = value;
                    OnPropertyChanged("CategoryCnName");
                }
            }
        }


        /// <summary>
        /// 唯一的易贝平台定义的类目ID
        /// </summary>
        private String _categoryID;
        /// <summary>
        /// The if covers only the assignment, so OnPropertyChanged runs on every set. Assigning
        /// "123" twice raises "CategoryID" twice even though the value is unchanged.
        /// </summary>
        public String CategoryID { get { return _categoryID; } set { if (_categoryID != value) _categoryID = value; OnPropertyChanged("CategoryID"); } }


        /// <summary>
        /// 类目的层级系数
        /// </summary>
        private int _categoryLevel;
        public int CategoryLevel
        {
            get { return _categoryLevel; }
            // Same one-line pattern: the level notification fires on each assignment, including
            // writing 0 on a fresh instance.
            set { if (_categoryLevel != value) _categoryLevel = value; OnPropertyChanged("CategoryLevel"); }

        }


        /// <summary>
        /// 分类的唯一易贝系统分类名称
        /// </summary>
        private String _categoryName;
        public String CategoryName
        {
            get { return _categoryName; }
            set { if (_categoryName != value) _categoryName = value; OnPropertyChanged("CategoryName"); }

        }


        /// <summary>
        /// 父类目的ID
        /// </summary>
        private String _categoryParentID;
        public String CategoryParentID
        {
            get { return _categoryParentID; }
            // CategoryParentID and CategoryParentName are stored independently. Nothing here
            // checks them against the node whose ChildCategory holds this one.
            set { if (_categoryParentID != value) _categoryParentID = value; OnPropertyChanged("CategoryParentID"); }

        }

        /// <summary>
        /// 父类目名字
        /// </summary>
        private String _categoryParentName;
        public String CategoryParentName
        {
            get { return _categoryParentName; }
            set { if (_categoryParentName != value) _categoryParentName = value; OnPropertyChanged("CategoryParentName"); }

        }
        /// <summary>
        /// 返回true 表示类目允许商家提供折扣价格
        /// </summary>
        public bool BestOfferEnabled
        {
            get;
            set;

        }


        /// <summary>
        /// 返回true 表示类目在易贝平台上已经过期
        /// </summary>
        public bool Expired
        {
            get;
            set;

        }


        /// <summary>
        /// 叶子节点类目 true 表示没有子类目
        /// </summary>
        public bool LeafCategory
        {
            get;
            set;

        }


        /// <summary>
        /// 只有商家支付了虚拟类目列表才会显示
        /// </summary>
        public bool Virtual
        {
            get;
            set;

        }


        public bool ORPA
        {
            get;
            set;

        }



        public bool ORRA
        {
            get;
            set;

        }


        /// <summary>
        /// 类目允许的级别限制
        /// </summary>
        public int LevelLimit
        {
            // LevelLimit and the flags above are auto-properties. Changes to them raise no event,
            // so listeners see them only when they re-read the object.
            get;
            set;

        }


        /// <summary>
        /// If this field is returned with a value of true, a fixed category selected for the listing must preserve its fixed state if it is exported to international eBay sites for cross-border listing
        /// </summary>
        public bool IntlAutosFixedCat
        {
            get;
            set;

        }



        public bool LSD
        {
            get;
            set;

        }



        public bool AutoPayEnabled { get; set; }

        private EbayCategoryType[] _childCategory;
        public EbayCategoryType[] ChildCategory
        {
            get { return _childCategory; }
            // Held by reference. Editing the stored array raises nothing, and a null array only
            // means no children were assigned; it is not tied to LeafCategory.
            set { if (_childCategory != value) _childCategory = value; OnPropertyChanged("ChildCategory"); }
        }
    }
}
