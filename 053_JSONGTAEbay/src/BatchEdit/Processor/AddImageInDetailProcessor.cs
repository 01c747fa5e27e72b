/*
 * Builds an HTML image tag from a chosen picture address and passes it, with the source text, to a
 * derived class that decides where in the description the tag goes. The address comes from the
 * SelectImage command, which calls the injected picker with the current shop and a source type and
 * stores the result as the processor's Argument. Process later receives that Argument.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 在描述中播入图片的处理器基类。
    /// </summary>
    abstract class AddImageInDetailProcessor : TextProcessorByString
    {
        /// <summary>
        /// Picker supplied by the caller; it gets the shop and the wanted source, and a null result
        /// counts as no selection.
        /// </summary>
        private readonly Func<ONLINE_SHOP, SelectImageType, Uri> _selectImageUrl;

        /// <summary>
        /// 构造一个<see cref="AddImageInDetailProcessor"/>类的新实例。
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="selectImageUrl">图片选择服务。</param>
        /// <exception cref="ArgumentNullException"><paramref name="selectImageUrl" />是<c>null</c>。</exception>
        public AddImageInDetailProcessor(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
            : base(true)
        {
            // Rejected here so that SelectImageExected can call the picker without checking it.
            if (selectImageUrl == null) { throw new ArgumentNullException("selectImageUrl"); }

            _selectImageUrl = selectImageUrl;
            SelectImage = new RelayCommand<string>(SelectImageExected);
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 处理字符串。
        /// </summary>
        /// <param name="value">需要处理的值。</param>
        /// <param name="argument">一些处理参数，如增加的内容。</param>
        /// <returns>处理过的值。</returns>
        protected override string Process(string value, string argument)
        {
            // The argument goes into the tag as given, without escaping: for example "a.jpg"
            // becomes <Img src="a.jpg" />.
            var content = string.Format("<Img src=\"{0}\" />", argument);
            return (this._process(value, content));
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AddImageInDetailProcessor"; }
        }

        /// <summary>
        /// 图片选择服务。
        /// </summary>
        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// Only the strings Online and Local do anything; any other value, or a null picker result,
        /// leaves Argument unchanged. Online picks keep the full absolute URI, while local picks
        /// are reduced to a file system path.
        /// </summary>
        private void SelectImageExected(string type)
        {
            Uri url = null;
            if (type == "Online")
            {
                url = this._selectImageUrl(this.CurrentShop, SelectImageType.Online);
                if (url != null)
                {
                    this.Argument = url.AbsoluteUri;
                }
            }
            else if (type == "Local")
            {
                url = this._selectImageUrl(this.CurrentShop, SelectImageType.Local);
                if (url != null)
                {
                    this.Argument = url.LocalPath;
                }
            }
        }

        /// <summary>
        /// 当在派生类中重写时，返回更改文本内容的描述。
        /// </summary>
        public abstract override string Title { get; }

        /// <summary>
        /// 根据参数处理数据。
        /// </summary>
        /// <param name="value">源文本。</param>
        /// <param name="argument">增加的图片。</param>
        /// <returns>返回增加过图片的文本。</returns>
        protected abstract string _process(string value, string argument);
    }
}
