/*
 * Translates plain text, string arrays, the text nodes of HTML and marked properties of object
 * graphs, always through a translator created afresh for the type currently selected in
 * GTASetting. Callers speak in LanguagesEnum; the static table maps 26 of its values to the
 * translator's own codes, and any value outside it, such as Auto or All, becomes
 * TransloatorLanguages.Auto. Every text path ends in the three-argument Translate, which returns
 * blank input unchanged, with HTML and object translation calling it once per text node or
 * property. The async methods run the same work through ThreadProxy and report success together
 * with the translation or the error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HtmlAgilityPack;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Translators;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 文字翻译：经设置中选定的翻译服务（GTASetting.SelectedTranslator）翻译文本、文本组和 HTML 的文字
    /// </summary>
    public class TranslatorBLL
    {
        /// <summary>
        /// Example: English maps to EN; LanguagesEnum.Auto has no entry and reaches the translator
        /// as TransloatorLanguages.Auto through ToTranslator.
        /// </summary>
        private static readonly Dictionary<LanguagesEnum, TransloatorLanguages> Languages = new Dictionary<LanguagesEnum, TransloatorLanguages>
        {
            { LanguagesEnum.Chinese, TransloatorLanguages.CN },
            { LanguagesEnum.LanguageTraditionalChinese, TransloatorLanguages.ZHCHT },
            { LanguagesEnum.English, TransloatorLanguages.EN },
            { LanguagesEnum.German, TransloatorLanguages.DE },
            { LanguagesEnum.Spanish, TransloatorLanguages.ES },
            { LanguagesEnum.Italian, TransloatorLanguages.IT },
            { LanguagesEnum.French, TransloatorLanguages.FR },
            { LanguagesEnum.Russian, TransloatorLanguages.RU },
            { LanguagesEnum.Portugese, TransloatorLanguages.PT },
            { LanguagesEnum.Dutch, TransloatorLanguages.NL },
            { LanguagesEnum.Polish, TransloatorLanguages.PL },
            { LanguagesEnum.Indonesian, TransloatorLanguages.ID },
            { LanguagesEnum.Japanese, TransloatorLanguages.JA },
            { LanguagesEnum.Korean, TransloatorLanguages.KO },
            { LanguagesEnum.Arabic, TransloatorLanguages.AR },
            { LanguagesEnum.Thai, TransloatorLanguages.TH },
            { LanguagesEnum.Turkish, TransloatorLanguages.TR },
            { LanguagesEnum.Vietnamese, TransloatorLanguages.VI },
            { LanguagesEnum.Hebrew, TransloatorLanguages.HE },
            { LanguagesEnum.Cestina, TransloatorLanguages.CS },
            { LanguagesEnum.Dansk, TransloatorLanguages.DA },
            { LanguagesEnum.Filipino, TransloatorLanguages.FIL },
            { LanguagesEnum.Magyar, TransloatorLanguages.HU },
            { LanguagesEnum.Norsk, TransloatorLanguages.NO },
            { LanguagesEnum.Romana, TransloatorLanguages.RO },
            { LanguagesEnum.Svenska, TransloatorLanguages.SV },
        };

        public TranslatorBLL()
        {
        }

        public TranslatorBLL(OnlineShop shop)
        {
            Shop = shop;
        }

        public TranslatorBLL(OnlineShop shop, long productId)
            : this(shop)
        {
            ProductId = productId;
        }

        /// <summary>
        /// 产品编辑按未发布商品（ProductId 为空）调用时记为 0
        /// </summary>
        public TranslatorBLL(OnlineShop shop, long? productId)
            : this(shop, productId ?? 0)
        {
        }

        /// <summary>
        /// 翻译所为的店铺、产品
        /// </summary>
        public OnlineShop Shop { get; private set; }

        public long ProductId { get; private set; }

        /// <summary>
        /// 当前翻译服务可译的语言（All：自动识别原文）；程序没有该服务的客户端时为空
        /// </summary>
        public IEnumerable<LanguagesEnum> Langs
        {
            get
            {
                // The setting is read on every access, so changing the selected translator changes
                // the result immediately.
                switch (GTASetting.Current.SelectedTranslator)
                {
                    case TranslatorType.Default:
                    case TranslatorType.YouDao:
                    case TranslatorType.Google:
                        // Returns All followed by the 26 table keys, 27 values in a new array each
                        // time; the three service types share this one list.
                        return new[] { LanguagesEnum.All }.Concat(Languages.Keys).ToArray();
                    default:
                        // Any other translator type yields null, so callers must allow for no
                        // list.
                        return null;
                }
            }
        }

        /// <summary>
        /// 自动识别原文，译为英文
        /// </summary>
        public string Translate(string text)
        {
            // Auto is not in the table, so it reaches the translator as TransloatorLanguages.Auto,
            // while English becomes EN.
            return Translate(text, LanguagesEnum.Auto, LanguagesEnum.English);
        }

        public string Translate(string text, LanguagesEnum SourceLang, LanguagesEnum TargetLang, bool? isProfessional = null)
        {
            return Translate(text, ToTranslator(SourceLang), ToTranslator(TargetLang));
        }

        public string Translate(string text, TransloatorLanguages from, TransloatorLanguages to)
        {
            // Null, empty or whitespace-only text is returned as given without calling any
            // service.
            if (string.IsNullOrWhiteSpace(text))
                return text;
            // The translator is created from the current setting on every call; nothing here
            // catches errors, so a failing service throws to the caller.
            return Translator.CreateInstance(GTASetting.Current.SelectedTranslator).Translate(text, from, to);
        }

        public string[] Translate(string[] texts, LanguagesEnum SourceLang = LanguagesEnum.Auto, LanguagesEnum TargetLang = LanguagesEnum.English, bool? isProfessional = null)
        {
            // Each element is a separate call, so n texts mean n translations; a null array
            // returns null and blank elements come back unchanged.
            return texts?.Select(t => Translate(t, SourceLang, TargetLang)).ToArray();
        }

        /// <summary>
        /// 就地翻译对象中标有 TranslateAble 的文字属性（IsHtml 的按 HTML 翻译），及其可翻译的子对象
        /// </summary>
        public void Translate(ITranslate obj, LanguagesEnum SourceLang, LanguagesEnum TargetLang, bool? isProfessional = null)
        {
            // A null object is ignored, which also ends the recursion at null child values.
            if (obj == null)
                return;
            // Only public instance properties are visited; indexers and properties without a
            // getter are skipped.
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanRead)
                    continue;
                var attribute = property.GetCustomAttribute<TranslateAbleAttribute>();
                // A marked property is translated only when it is a writable string; a marked
                // string without a setter, or any unmarked string, is left alone.
                if (attribute != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    var text = (string)property.GetValue(obj);
                    // A null value stays null, since blank text comes back unchanged.
                    property.SetValue(obj, attribute.IsHtml ? TranslateForHtml(text, SourceLang, TargetLang) : Translate(text, SourceLang, TargetLang));
                }
                else if (property.PropertyType != typeof(string))
                {
                    // Non-string properties are read whether marked or not: an ITranslate value is
                    // translated recursively, otherwise each ITranslate element of a collection
                    // is; a value that is both is handled only as ITranslate, and other elements
                    // are ignored.
                    var value = property.GetValue(obj);
                    if (value is ITranslate)
                        Translate((ITranslate)value, SourceLang, TargetLang, isProfessional);
                    else if (value is System.Collections.IEnumerable)
                        foreach (var item in ((System.Collections.IEnumerable)value).OfType<ITranslate>())
                            Translate(item, SourceLang, TargetLang, isProfessional);
                }
            }
        }

        /// <summary>
        /// 翻译 HTML 中的文字，标签与属性不变
        /// </summary>
        public string TranslateForHtml(string html, LanguagesEnum SourceLang, LanguagesEnum TargetLang, bool? isProfessional = null)
        {
            if (string.IsNullOrWhiteSpace(html))
                return html;
            var document = new HtmlDocument();
            document.LoadHtml(html);
            // The text nodes are copied into an array first because their content is replaced
            // inside the loop; tags, attributes and comments are not text nodes and keep their
            // content.
            foreach (var node in document.DocumentNode.Descendants().OfType<HtmlTextNode>().ToArray())
            {
                // Entities are decoded before translating and only &, < and > are escaped again
                // afterwards, e.g. "Tom &amp; Jerry" is sent as "Tom & Jerry" and the & in the
                // result is written back as &amp;; other entities such as &nbsp; come back as
                // literal characters, and Trim drops the node's surrounding whitespace.
                var text = System.Net.WebUtility.HtmlDecode(node.Text);
                if (!string.IsNullOrWhiteSpace(text))
                    node.Text = Translate(text.Trim(), SourceLang, TargetLang).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            }
            // Whitespace-only text nodes are returned untouched within the reserialized document.
            return document.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// 后台翻译（自动识别原文，译为英文），完成后回调 (是否成功, 译文或错误信息)
        /// </summary>
        public void AsyncTranslate(string text, bool isHtml, Action<bool, string> callback)
        {
            AsyncTranslate(text, isHtml, LanguagesEnum.Auto, LanguagesEnum.English, callback);
        }

        /// <summary>
        /// 同上，带调用方的状态（126 Wish 采集导入的翻译按钮）
        /// </summary>
        public void AsyncTranslate(string text, bool isHtml, Action<bool, string> callback, object userState)
        {
            // Unlike the other async overloads this one hands userState to ThreadProxy; the
            // callback gets false with the exception message on error, otherwise true with the
            // result cast to string, or null when the result is not a string.
            ThreadProxy.Execute(() => isHtml ? TranslateForHtml(text, LanguagesEnum.Auto, LanguagesEnum.English) : Translate(text, LanguagesEnum.Auto, LanguagesEnum.English),
                result => callback?.Invoke(!result.HasError, result.HasError ? result.Error.Message : result.Result as string), userState);
        }

        public void AsyncTranslate(string text, LanguagesEnum SourceLang, LanguagesEnum TargetLang, Action<bool, string> callback, bool? isProfessional = null)
        {
            // Always plain text: isHtml is fixed to false.
            AsyncTranslate(text, false, SourceLang, TargetLang, callback, isProfessional);
        }

        public void AsyncTranslate(string text, bool isHtml, LanguagesEnum SourceLang, LanguagesEnum TargetLang, Action<bool, string> callback, bool? isProfessional = null)
        {
            // Both the work and the callback go through ThreadProxy; with a null callback the
            // translation still runs and its result is dropped.
            ThreadProxy.Execute(() => isHtml ? TranslateForHtml(text, SourceLang, TargetLang, isProfessional) : Translate(text, SourceLang, TargetLang, isProfessional),
                result => callback?.Invoke(!result.HasError, result.HasError ? result.Error.Message : result.Result as string));
        }

        /// <summary>
        /// Any language missing from the table, including Auto and All, maps to
        /// TransloatorLanguages.Auto, so an unlisted language does not throw here.
        /// </summary>
        private static TransloatorLanguages ToTranslator(LanguagesEnum language)
        {
            TransloatorLanguages value;
            return Languages.TryGetValue(language, out value) ? value : TransloatorLanguages.Auto;
        }
    }
}
