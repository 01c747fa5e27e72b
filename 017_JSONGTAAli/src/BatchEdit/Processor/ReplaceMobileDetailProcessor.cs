/*
 * Builds each locale's mobile description from its web detail. HTML entries with text are parsed
 * by DetailHtmlAnalysis.GetMobileDetails and turned back into detail items by
 * DeTailLocale.mobileDescribeConvert. Dynamic entries and HTML entries that yield nothing are
 * dropped. All other entry types are copied over as they are. A locale's MobileDetail is replaced
 * only when the rebuilt list passes the IsEmptyAndGreaterThanZero check. ReplaceMobileDetailModel
 * carries the user's choice through its SelectIndex.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// Works on the list of locales and takes its option from ReplaceMobileDetailModel.
    /// </summary>
    class ReplaceMobileDetailProcessor : ProcessorBase<List<DeTailLocale>,ReplaceMobileDetailModel>
    {
        public override string DataTemplateKey
        {
            get { return "ReplaceMobileDetailProcessorDataTemplate"; }
        }

        public override string Title
        {
            get { return "批量把详情描述转换成手机描述"; }
        }

        protected override ReplaceMobileDetailModel GetArgumentDefault()
        {
            return new ReplaceMobileDetailModel();
        }

        protected override List<DeTailLocale> Process(List<DeTailLocale> value, ReplaceMobileDetailModel argument)
        {
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (DeTailLocale locde in value)
                {                 
                  
                    // Collects the new mobile entries for this locale only, keeping the order of
                    // WebDetail.
                    List<ProductDetailNew> allproduct = new List<ProductDetailNew>();
                    foreach (ProductDetailNew key in locde.WebDetail)
                    {
                        // Dynamic entries enter this branch but match no inner case, so they never
                        // reach allproduct.
                        if (key is ProductDetailNewForDynamic || key is ProductDetailNewForHtml)
                        {
                            if (key is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml productdetailnew = key as ProductDetailNewForHtml;
                                if (!string.IsNullOrWhiteSpace(productdetailnew.Contents))
                                {
                                    // The HTML text is parsed into mobile detail items using the
                                    // text extract type.
                                    MobileDetail[] detail = DetailHtmlAnalysis.GetMobileDetails(productdetailnew.Contents, DetailExtractType.Text, 0, 0, false);
                                    if (detail.IsEmptyAndGreaterThanZero())
                                    {
                                        bool isChange = false;
                                        // Only SelectIndex 1 passes true to mobileDescribeConvert;
                                        // any other value passes false.
                                        if (argument.SelectIndex == 1)
                                        {
                                            isChange = true;
                                        }
                                        List<ProductDetailNew> proIdem = DeTailLocale.mobileDescribeConvert(detail, isChange);
                                        if (proIdem.IsEmptyAndGreaterThanZero())
                                        {
                                            allproduct.AddRange(proIdem);
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Entries that are neither dynamic nor HTML are reused as the same
                            // objects.
                            allproduct.Add(key);
                        }

                    }
             
                    // When the check fails, the locale keeps its previous MobileDetail.
                    if (allproduct.IsEmptyAndGreaterThanZero())
                    {
                        locde.MobileDetail = allproduct;
                    }
                }

            }
            return value;
        }

       
    }
    /// <summary>
    /// Bound through the ReplaceMobileDetailProcessorDataTemplate; it raises PropertyChanged only
    /// when SelectIndex really changes.
    /// </summary>
    public class ReplaceMobileDetailModel : INotifyPropertyChanged
    {
        #region Property Changed notification
        /// <summary>
        /// The handler field is kept out of serialization, so subscribers are not saved with the
        /// model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 引发已更改属性的通知。
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        private int _selectIndex;
        public int SelectIndex
        {
            get { return this._selectIndex; }
            set
            {
                if (this._selectIndex != value)
                {
                    this._selectIndex = value;
                    OnPropertyChanged("SelectIndex");
                }
            }
        }
        /// <summary>
        /// With SelectIndex 0 the text inserts "不" ("not"), so the summary says the first text line
        /// is not turned into a title; any other value leaves it out.
        /// </summary>
        public override string ToString()
        {
            string ss="";
            if (this.SelectIndex == 0)
            {
                ss = "不";
            }
            return "详描转手机描述，文本信息首行" + ss + "转为标题"; ;
        }
    }
}
