namespace JSON.GTA.ComponentModel
{
    /// <summary>
    /// 可翻译的对象：其标有 TranslateAble 的属性（及子对象）由翻译插件批量翻译
    /// </summary>
    public interface ITranslate
    {
    }
}
