/*
 * Holds one product's title, attributes and language together with the suggested title produced
 * for it. Only SuggestionsTitle, IsModified and ErrorMessage call OnPropertyChanged from the base
 * class, so changes to the other properties after binding are not announced.
 */
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品标题优化建议的一项（017 PorductSuggestionsNew 的一行）：产品的标题、属性与语言，生成的建议标题，
    /// 采用后 IsModified
    /// </summary>
    public class ProductSuggestionsInfo : NotifyPropertyBase
    {
        public int LocalId { get; set; }

        public long OnlineId { get; set; }

        /// <summary>
        /// 标题所属的语言（采用时按它保存标题）
        /// </summary>
        public Locale Locale { get; set; }

        /// <summary>
        /// 请求建议用的语言名
        /// </summary>
        public string Language { get; set; }

        public long? CategoryId { get; set; }

        public string ImageUrl { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 产品属性（名称到值的 JSON）
        /// </summary>
        public string Attributes { get; set; }

        public DiagnosisTitle TitleDiagnosis { get; set; }

        private string _suggestionsTitle;
        public string SuggestionsTitle
        {
            get { return _suggestionsTitle; }
            // The notification fires only on a real change, so assigning an equal title again
            // raises nothing. The != operator on string compares values, not references.
            set { if (_suggestionsTitle != value) { _suggestionsTitle = value; OnPropertyChanged("SuggestionsTitle"); } }
        }

        private bool _isModified;
        public bool IsModified
        {
            get { return _isModified; }
            // Same guard as the other setters: setting true twice notifies once.
            set { if (_isModified != value) { _isModified = value; OnPropertyChanged("IsModified"); } }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { if (_errorMessage != value) { _errorMessage = value; OnPropertyChanged("ErrorMessage"); } }
        }
    }
}
