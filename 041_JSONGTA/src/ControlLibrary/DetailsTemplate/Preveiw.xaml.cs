namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    /// <summary>
    /// 详描模板的预览：模板生成的 HTML 显示在浏览器中
    /// </summary>
    public partial class Preveiw : BaseWindow
    {
        public Preveiw(string html)
        {
            InitializeComponent();
            this.browser.Html = html;
        }
    }
}
