namespace JSON.GTA.Plugins.Translate
{
    /// <summary>
    /// 必应翻译。TranslateHtmlHelper 与 Google 一样逐个文本节点请求它；本插件包不带它的实现
    /// </summary>
    public class BingTranslateProvider
    {
    }
}
