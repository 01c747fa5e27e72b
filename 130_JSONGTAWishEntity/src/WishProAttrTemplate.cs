/*
 * Describes a named variant template with a local sequence id and an array of attributes. Changes
 * to the name and to the attribute array raise notifications.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 变体模板（颜色、尺码的取值组合）
    /// </summary>
    public class WishProAttrTemplate : NotifyPropertyBase
    {
        /// <summary>
        /// 本地序号，大于0表示已保存
        /// </summary>
        public long SeqId { get; set; }

        private string _templateName;
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get { return _templateName; }
            set { if (_templateName != value) { _templateName = value; OnPropertyChanged("TemplateName"); } }
        }

        private WishVariantsAttr[] _attrs;
        /// <summary>
        /// 变体属性及取值
        /// </summary>
        public WishVariantsAttr[] Attrs
        {
            get { return _attrs; }
            // The setter compares array references, so replacing elements inside the same array
            // raises no notification. Only assigning a different array refreshes bindings.
            set { if (_attrs != value) { _attrs = value; OnPropertyChanged("Attrs"); } }
        }
    }
}
