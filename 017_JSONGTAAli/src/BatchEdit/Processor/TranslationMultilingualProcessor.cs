/*
 * Translates a product's English title and its English web or mobile detail into other locales,
 * writing the results over the per-locale entries. Process reads the three Info flags and calls
 * TitleTranslation, then MobileDetailTranslation once per selected detail type. Each of those
 * works on a copied list and assigns it back as read-only. Every translation goes through a
 * TranslatorBLL created per call for the shop and product, with LanguagesEnum.Over as the source
 * of each per-locale translation. Info holds the flags, raises change notifications and
 * round-trips them through JSON.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 多语言翻译(把英语翻译成其他语种并直接覆盖源语言)
    /// </summary>
    class TranslationMultilingualProcessor : ProcessorBase<AliProduct, TranslationMultilingualProcessor.Info>
    {
        /// <summary>
        /// Shop passed to every TranslatorBLL created below.
        /// </summary>
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;
        public TranslationMultilingualProcessor(JSON.GTA.Entity.OnlineShop currentShop)
        {
            this._currentShop = currentShop;
        }
        public override string Title
        {
            get { return "多语言翻译(把英语翻译成其他语种并直接覆盖源语言)"; }
        }

        public override string DataTemplateKey
        {
            get { return "TranslationMultilingualProcessor"; }
        }

        /// <summary>
        /// The default argument has all three flags false, so Process changes nothing until the
        /// user selects parts.
        /// </summary>
        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// Each flag is checked on its own, so any combination, including none, is allowed; the
        /// product is modified in place and returned.
        /// </summary>
        protected override AliProduct Process(AliProduct value, Info argument)
        {
            if (argument.SelectItemTitle)
            {
                this.TitleTranslation(value);
            }
            if (argument.SelectItemWebDetail)
            {
                this.MobileDetailTranslation(value, DetailType.WebDetail);
            }
            if (argument.SelectItemMobileDetail)
            {
                this.MobileDetailTranslation(value, DetailType.MobileDetail);
            }
            return value;
        }

        /// <summary>
        /// Runs only when SubjectList passes IsEmptyAndGreaterThanZero. The en_US subject is the
        /// source text, and the target locales come from the translate-locale setting rather than
        /// from every Locale value.
        /// </summary>
        public void TitleTranslation(Ali.Entity.AliProduct value)
        {

            if (value.SubjectList.IsEmptyAndGreaterThanZero())
            {
                // Matches strings made only of 7-bit ASCII characters (code points 0x00 to 0x7F).
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[\x00-\x7F]*$");
                Ali.Entity.Locale[] locales = BLL.AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.ALI_LocaleSetting_Translate).Datas;
                string defaultText = value.SubjectList.FirstOrDefault(o => o.Name == "en_US").Value;
                // Text with any character above 0x7F, such as accented or CJK letters, is first
                // translated from English to Over; pure-ASCII text is passed on as it is.
                if (!regex.IsMatch(defaultText))
                {
                    defaultText = new TranslatorBLL(this._currentShop, value.ProductId).Translate(defaultText, JSON.GTA.BasicLibrary.LanguagesEnum.English, JSON.GTA.BasicLibrary.LanguagesEnum.Over);
                }

                // Subjects are edited on a copied list, because the loop below may both change
                // existing entries and append new ones.
                List<CommonModel> subjectList = value.SubjectList.ToList();
                // For each configured locale, the first subject with that name gets the translated
                // value, and a locale without an entry gets a new CommonModel. Translation goes
                // from Over to the language LocaleTransitionMethod.Convert derives from the locale
                // name.
                foreach (var locale in locales)
                {
                    if (subjectList.FirstOrDefault(o => o.Name == locale.ToString()) != null)
                    {
                        subjectList.FirstOrDefault(o => o.Name == locale.ToString()).Value = new TranslatorBLL(this._currentShop, value.ProductId).Translate(defaultText, JSON.GTA.BasicLibrary.LanguagesEnum.Over, LocaleTransitionMethod.Convert(locale.ToString()));
                    }
                    else
                    {
                        subjectList.Add(new Entity.CommonModel(locale.ToString(), new TranslatorBLL(this._currentShop, value.ProductId).Translate(defaultText, JSON.GTA.BasicLibrary.LanguagesEnum.Over, LocaleTransitionMethod.Convert(locale.ToString()))));
                    }
                }
                value.SubjectList = subjectList.AsReadOnly();
            }
        }

        //固定只处理英文和其他语种 用户需要自己去更新英文详情
        public void MobileDetailTranslation(Ali.Entity.AliProduct value, DetailType detailType)
        {
            // Works on a copy of DetailSourceList, which is assigned back at the end.
            List<DeTailLocale> detailSourceListList = value.DetailSourceList?.ToList();
            // Unlike titles, detail targets are every Locale enum value except en_US.
            Ali.Entity.Locale[] locales = Enum.GetValues(typeof(Entity.Locale)).OfType<Entity.Locale>().ToArray();

            var tempList = new List<ProductDetailNew>();
            // The en_US entry's WebDetail or MobileDetail, chosen by detailType, is the source for
            // all locales.
            switch (detailType)
            {
                case DetailType.WebDetail:
                    tempList = DeTailLocale.ObjectReferences(value.DetailSourceList.FirstOrDefault(o => o.LocaleType == Entity.Locale.en_US).WebDetail);
                    break;
                case DetailType.MobileDetail:
                    tempList = DeTailLocale.ObjectReferences(value.DetailSourceList.FirstOrDefault(o => o.LocaleType == Entity.Locale.en_US).MobileDetail);
                    break;
            }

            // First pass: the source items are translated from English to Over in place. Html
            // items go through TranslateForHtml, while text and text-image items send Content and
            // ContentTitle together, and the two results come back in that order at indices 0 and
            // 1.
            if (tempList.IsEmptyAndGreaterThanZero())
            {
                foreach (ProductDetailNew tempProductDetailNew in tempList)
                {
                    if (tempProductDetailNew is ProductDetailNewForHtml)
                    {
                        ProductDetailNewForHtml temp = tempProductDetailNew as ProductDetailNewForHtml;
                        temp.Contents = new TranslatorBLL(this._currentShop, value.ProductId).TranslateForHtml(temp.Contents, JSON.GTA.BasicLibrary.LanguagesEnum.English, JSON.GTA.BasicLibrary.LanguagesEnum.Over);
                    }
                    if (tempProductDetailNew is ProductDetailNewForText)
                    {
                        ProductDetailNewForText temp = tempProductDetailNew as ProductDetailNewForText;
                        string[] values = new TranslatorBLL(this._currentShop, value.ProductId).Translate(new[] { temp.Content, temp.ContentTitle }, JSON.GTA.BasicLibrary.LanguagesEnum.English, JSON.GTA.BasicLibrary.LanguagesEnum.Over);
                        temp.Content = values[0];
                        temp.ContentTitle = values[1];
                    }
                    else
                    if (tempProductDetailNew is ProductDetailNewFroTextImage)
                    {
                        ProductDetailNewFroTextImage temp = tempProductDetailNew as ProductDetailNewFroTextImage;
                        string[] values = new TranslatorBLL(this._currentShop, value.ProductId).Translate(new[] { temp.Content, temp.ContentTitle }, JSON.GTA.BasicLibrary.LanguagesEnum.English, JSON.GTA.BasicLibrary.LanguagesEnum.Over);
                        temp.Content = values[0];
                        temp.ContentTitle = values[1];
                    }

                }
            }

            // Second pass, one per non-English locale: the Over text is translated into that
            // locale's language. No locale is written when tempList is empty.
            foreach (var locale in locales.Where(o => o != Entity.Locale.en_US))
            {
                if (tempList.IsEmptyAndGreaterThanZero())
                {
                    JSON.GTA.BasicLibrary.LanguagesEnum from = JSON.GTA.BasicLibrary.LanguagesEnum.Over;
                    // Here from is the target language, derived by LocaleTransitionMethod.Convert
                    // from Over and the locale, and it is passed as the second language argument
                    // below.
                    from = LocaleTransitionMethod.Convert(from, locale);
                    // Each locale translates its own list of Copy results rather than tempList's
                    // items.
                    List<ProductDetailNew> toTealList = tempList.Select(o => o.Copy()).ToList();
                    foreach (ProductDetailNew productDetailNew in toTealList)
                    {
                        if (productDetailNew is ProductDetailNewForHtml)
                        {
                            ProductDetailNewForHtml temp = productDetailNew as ProductDetailNewForHtml;
                            temp.Contents = new TranslatorBLL(this._currentShop, value.ProductId).TranslateForHtml(temp.Contents, JSON.GTA.BasicLibrary.LanguagesEnum.Over, from);
                        }
                        if (productDetailNew is ProductDetailNewForText)
                        {
                            ProductDetailNewForText temp = productDetailNew as ProductDetailNewForText;
                            string[] values = new TranslatorBLL(this._currentShop, value.ProductId).Translate(new[] { temp.Content, temp.ContentTitle }, JSON.GTA.BasicLibrary.LanguagesEnum.Over, from);
                            temp.Content = values[0];
                            temp.ContentTitle = values[1];
                        }
                        else
                        if (productDetailNew is ProductDetailNewFroTextImage)
                        {
                            ProductDetailNewFroTextImage temp = productDetailNew as ProductDetailNewFroTextImage;
                            string[] values = new TranslatorBLL(this._currentShop, value.ProductId).Translate(new[] { temp.Content, temp.ContentTitle }, JSON.GTA.BasicLibrary.LanguagesEnum.Over, from);
                            temp.Content = values[0];
                            temp.ContentTitle = values[1];
                        }
                    }
                    // A locale without a DeTailLocale entry gets a new one carrying only the
                    // translated detail type. An existing entry has just that detail type replaced
                    // and keeps the other.
                    if (detailSourceListList.FirstOrDefault(o => o.LocaleType == locale) == null)
                    {
                        switch (detailType)
                        {
                            case DetailType.WebDetail:
                                detailSourceListList.Add(new DeTailLocale() { LocaleType = locale, WebDetail = toTealList });
                                break;
                            case DetailType.MobileDetail:
                                detailSourceListList.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = toTealList });
                                break;
                        }
                    }
                    else
                    {
                        switch (detailType)
                        {
                            case DetailType.WebDetail:
                                detailSourceListList.FirstOrDefault(o => o.LocaleType == locale).WebDetail = toTealList;
                                break;
                            case DetailType.MobileDetail:
                                detailSourceListList.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = toTealList;
                                break;
                        }
                    }
                }
            }
            // The updated copy replaces DetailSourceList as a read-only collection, now holding an
            // entry for every locale that got a translation.
            value.DetailSourceList = detailSourceListList.AsReadOnly();
        }

        /// <summary>
        /// Arguments edited in the UI: three bindable flags choosing title, web detail and mobile
        /// detail, each of whose setters raises OnPropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public class Info : ProcessorConvert
        {
            private bool _selectItemTitle;

            public bool SelectItemTitle
            {
                get
                {
                    return _selectItemTitle;
                }
                set
                {
                    if (_selectItemTitle != value)
                    {
                        _selectItemTitle = value;
                        OnPropertyChanged("SelectItemTitle");
                    }
                }
            }

            private bool _selectItemWebDetail;

            public bool SelectItemWebDetail
            {
                get
                {
                    return _selectItemWebDetail;
                }
                set
                {
                    if (_selectItemWebDetail != value)
                    {
                        _selectItemWebDetail = value;
                        OnPropertyChanged("SelectItemWebDetail");
                    }
                }
            }

            private bool _selectItemMobileDetail;

            public bool SelectItemMobileDetail
            {
                get
                {
                    return _selectItemMobileDetail;
                }
                set
                {
                    if (_selectItemMobileDetail != value)
                    {
                        _selectItemMobileDetail = value;
                        OnPropertyChanged("SelectItemMobileDetail");
                    }
                }
            }

            /// <summary>
            /// Builds the summary from the selected parts in title, web detail, mobile detail
            /// order; for example, title plus mobile detail gives 把标题,手机描述的英语翻译成其他语言.
            /// </summary>
            public override string ToString()
            {
                List<string> stringList = new List<string>();
                if (SelectItemTitle)
                {
                    stringList.Add("标题");
                }
                if (SelectItemWebDetail)
                {
                    stringList.Add("详情描述");
                }
                if (SelectItemMobileDetail)
                {
                    stringList.Add("手机描述");
                }

                return $"把{string.Join(",", stringList)}的英语翻译成其他语言";
            }


            /// <summary>
            /// Stores the three flags under their property names, which DeserializeObject reads
            /// back by the same keys.
            /// </summary>
            public override string SerializeObject()
            {
                return base.SerializeObject(new
                {
                    SelectItemTitle = this.SelectItemTitle,
                    SelectItemWebDetail = this.SelectItemWebDetail,
                    SelectItemMobileDetail = this.SelectItemMobileDetail
                });
            }

            /// <summary>
            /// Assigning through the setters raises a change notification for each flag that
            /// differs.
            /// </summary>
            public override void DeserializeObject(string Data)
            {
                var _jsonItems = Newtonsoft.Json.Linq.JObject.Parse(Data);
                SelectItemTitle = _jsonItems.Value<bool>("SelectItemTitle");
                SelectItemWebDetail = _jsonItems.Value<bool>("SelectItemWebDetail");
                SelectItemMobileDetail = _jsonItems.Value<bool>("SelectItemMobileDetail");
            }
        }
    }
}
