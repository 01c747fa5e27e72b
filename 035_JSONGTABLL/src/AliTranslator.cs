/*
 * Translates HTML fragments and plain strings, choosing between a free chain of translators and
 * the Ali service. TranslateHtml collects the visible text nodes with GetNode and joins them one
 * per line through GetDicValueBuildString. It sends that block through TranslateSingle and writes
 * the returned lines back into the nodes one by one. TranslateSingle skips text that needs no
 * work, then routes by the isProfessional flag or, when that is null, by the stored translation
 * setting. Judge calls a Translator, falls back from Aliyun to YouDao to Google on failure, and
 * uses Covner to map the language enum to translator codes.
 */
using HtmlAgilityPack;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Entity;
using JSON.Translators;
using Newtonsoft.Json.Linq;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;

namespace JSON.GTA.BLL
{
    public class AliTranslator
    {
        public OnlineShop OnlineShop;

        /// <summary>
        /// Product id handed to the Ali service by TranslateSingle on paid translations; it may
        /// stay null.
        /// </summary>
        private long? Product;

        public AliTranslator(OnlineShop onlineShop = null, long? product = null)
        {
            OnlineShop = onlineShop;
            Product = product;
        }

        /// <summary>
        /// 递归节点树,获取非空白的文本节点
        /// </summary>
        private void GetNode(HtmlNode node, Dictionary<HtmlNode, string> dicNode)
        {
            // The last test uses a character class, not a literal, so with IgnoreCase any text
            // made only of \r, \n, whitespace and the characters ( & n b s p ; ) is skipped, for
            // example "&nbsp;" or "  \r\n  ".
            if (node.NodeType == HtmlNodeType.Text && !string.IsNullOrEmpty(node.InnerText.Trim()) && string.Compare(node.InnerText, Environment.NewLine) != 0 && !Regex.IsMatch(node.InnerText, $@"^[\r\n(&nbsp;)\s]+$", RegexOptions.IgnoreCase))
            {
                dicNode.Add(node, node.InnerText);
            }
            // Children are visited in order after their parent, so text nodes are added in
            // document order, which TranslateHtml relies on to match result lines.
            if (node.ChildNodes.Count != 0)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    GetNode(node.ChildNodes[i], dicNode);
                }
            }
        }

        /// <summary>
        /// 翻译Html
        /// </summary>
        public string TranslateHtml(string content,TaskTypeEnum taskType,SourceTypeEnum sourceTypeEnum,LanguagesEnum from,LanguagesEnum to,bool? isProfessional)
        {
            HtmlAgilityPack.HtmlDocument hDoc = new HtmlDocument();
            hDoc.LoadHtml(content);

            var htmlBody = hDoc.DocumentNode;

            Dictionary<HtmlNode, string> dicNode = new Dictionary<HtmlNode, string>();

            // Walking from the document node collects text from the whole fragment, not only from
            // a body element.
            GetNode(htmlBody, dicNode);

            if (dicNode.Count > 0)
            {
                //翻译字符组装
                string[] translateStrings = new string[dicNode.Keys.Count()];
                // Example: text nodes "Hi", "A &amp; B" and "Bye" become "Hi", "A & B" and "Bye"
                // joined by Environment.NewLine, so the translator sees three lines.
                string buildString = GetDicValueBuildString(dicNode, translateStrings);
                //翻译
                string translateResult = TranslateSingle(buildString, taskType, sourceTypeEnum, from, to, isProfessional);

                // A failed or empty translation leaves the HTML untouched rather than blanking
                // text nodes.
                if (string.IsNullOrEmpty(translateResult))
                {
                    return content;
                }
                //翻译结果切割成数组
                var transResultArray = Regex.Split(translateResult, @"\s*\n\s*", RegexOptions.Multiline | RegexOptions.Singleline);

                // If the translator merged or split lines, the entries can no longer be matched to
                // nodes, so the original content is returned whole.
                if (transResultArray.Count() != dicNode.Count)
                {
                    return content;
                }

                int index = 0;
                // Keys and Values of the same dictionary enumerate in matching order, so the Nth
                // key gets the Nth line that GetDicValueBuildString joined.
                foreach (var item in dicNode.Keys)
                {
                    // The translated line is parsed as HTML by CreateNode and takes the text
                    // node's place under the same parent.
                    item.ParentNode.ReplaceChild(HtmlNode.CreateNode(transResultArray[index]), item);
                    index++;
                }

                return hDoc.DocumentNode.InnerHtml;
            }
            return content;
        }

        /// <summary>
        /// 字典内容组装成字符串(译文字符处理)
        /// </summary>
        private string GetDicValueBuildString(Dictionary<HtmlNode, string> dicNode, string[] translateStrings)
        {
            StringBuilder bindString = new StringBuilder();
            int index = 0;
            foreach (var item in dicNode.Values)
            {
                // Line feeds inside one node's text are removed so each node yields exactly one
                // line and the count check in TranslateHtml can hold.
                bindString.Append(item.Replace("\n",""));
                // A separator goes between entries but not after the last, so N nodes give N lines
                // and N-1 breaks.
                if (index != dicNode.Values.Count - 1)
                {
                    bindString.Append(Environment.NewLine);
                }
                index++;
            }

            // Entities such as &amp; are decoded to plain characters before the text reaches the
            // translator.
            return System.Web.HttpUtility.HtmlDecode(bindString.ToString().TrimStart('\n'));
        }

        /// <summary>
        /// 翻译单个节点
        /// </summary>
        public string TranslateSingle(string data, TaskTypeEnum taskType, SourceTypeEnum sourceTypeEnum, LanguagesEnum from, LanguagesEnum to,bool? isProfessional)
        {
            // Null, empty and whitespace-only input is returned as given, without any translator
            // call.
            if (string.IsNullOrWhiteSpace(data))
            {
                return data;
            }
            //入口就不翻译
            Regex regex = new Regex(@"^[\-,\/,\|,\$,\+,\%,\&,\',\(,\),\*,\x20-\x2f,\x3a-\x40,\x5b-\x60,\x7b-\x7e,\x80-\xff,\u3000-\u3002,\u300a,\u300b,\u300e-\u3011,\u2014,\u2018,\u2019,\u201c,\u201d,\u2026,\u203b,\u25ce,\uff01-\uff5e,\uffe5,\x00-\xFF,〝〞﹞﹝‹›〔〕〈〉〗〖」「︵︶_￣︸︷︹︺﹏﹋﹉﹍﹀︿︽︾﹎﹊ˋ`﹂﹁﹃﹄︴︼︻︗︘ˇ♥\u00A0\u00AD]*$");
            // The class includes the whole \x00-\xFF range, so text made only of ASCII and Latin-1
            // characters (and the listed punctuation) is returned unchanged when the target is
            // English; other targets still go to a translator.
            if (regex.IsMatch(data) && to == LanguagesEnum.English)
            {
                return data;
            }
            TranslateModel translateModel = new TranslateModel();
            translateModel.FieldType = taskType;
            translateModel.SourceFormat = sourceTypeEnum;
            translateModel.SourceText = data;
            translateModel.SourceLang = from;
            translateModel.TargetLang = to;
            //首先判断是否指定翻译器
            TranslationConfiguration translationConfiguration = ConvertExt.ToEmun<TranslationConfiguration>(SettingBLL
                .CreateInstance()
                .GetSetting(SettingKeys.TranslationConfiguration), TranslationConfiguration.FreeOfCharge);
            //商品专业翻译
            if (isProfessional==false)
            {
                // False forces the free chain starting at YouDao, and true forces the Ali service.
                return Judge(translateModel, TranslatorType.YouDao);
            }
            else if (isProfessional == true)
            {
                // The shop passed here is AppContext.CurrentShop, not this object's OnlineShop
                // field, together with Product.
                return AlitranslateBLL.CreateInstance().Translate(translateModel, AppContext.CurrentShop, Product);
            }
            // With no flag given, FreeOfCharge uses the free chain and any other setting uses the
            // Ali service.
            if (translationConfiguration == TranslationConfiguration.FreeOfCharge)
            {
                return Judge(translateModel, TranslatorType.YouDao);
            }
            else
            {
                return AlitranslateBLL.CreateInstance().Translate(translateModel, AppContext.CurrentShop, Product);
            }
        }

        /// <summary>
        /// 判断译文语言类型
        /// </summary>
        public string Judge(string data, TaskTypeEnum taskType, SourceTypeEnum sourceTypeEnum, LanguagesEnum from, LanguagesEnum to)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return data;
            }
            //入口就不翻译
            Regex regex = new Regex(@"^[\x00-\x7F]*$");
            // This test is narrower than the one in TranslateSingle: only pure 7-bit ASCII text is
            // skipped, and only for an English target.
            if (regex.IsMatch(data) && to == LanguagesEnum.English)
            {
                return data;
            }
            TranslateModel translateModel = new TranslateModel();
            translateModel.FieldType = taskType;
            translateModel.SourceFormat = sourceTypeEnum;
            translateModel.SourceText = data;
            translateModel.SourceLang = from;
            translateModel.TargetLang = to;

            // This overload always starts the fallback chain at YouDao.
            return Judge(translateModel, TranslatorType.YouDao);
        }

        /// <summary>
        /// 翻译判断
        /// </summary>
        public string Judge(TranslateModel initial, TranslatorType translatorType)
        {
            try
            {
                // Both source and target go through Covner, so languages it does not map are sent
                // as auto.
                return Translator.CreateInstance(translatorType).Translate(initial.SourceText, Covner(initial.SourceLang),
                    Covner(initial.TargetLang));
            }
            catch (Exception exc)
            {
                // Each failure retries one step down the chain: Aliyun, then YouDao, then Google.
                switch (translatorType)
                {
                    case TranslatorType.Aliyun:
                        return Judge(initial, TranslatorType.YouDao);

                    case TranslatorType.YouDao:
                        return Judge(initial, TranslatorType.Google);
                }

                // A Google failure, or a failure for any other translator type, is rethrown to the
                // caller.
                throw exc;
            }
        }

        /// <summary>
        /// 支持语言转换
        /// </summary>
        public TransloatorLanguages Covner(LanguagesEnum languagesEnum)
        {
            // Any LanguagesEnum value without a case below stays auto.
            TransloatorLanguages transloatorLanguages = TransloatorLanguages.auto;
            switch (languagesEnum)
            {
                case LanguagesEnum.Cestina:
                    transloatorLanguages = TransloatorLanguages.cs;
                    break;
                case LanguagesEnum.Deutsch:
                    transloatorLanguages = TransloatorLanguages.de;
                    break;
                case LanguagesEnum.English:
                    transloatorLanguages = TransloatorLanguages.en;
                    break;
                case LanguagesEnum.Espanol:
                    transloatorLanguages = TransloatorLanguages.es;
                    break;
                case LanguagesEnum.Nederlands:
                    transloatorLanguages = TransloatorLanguages.nl;
                    break;
                case LanguagesEnum.Francais:
                    transloatorLanguages = TransloatorLanguages.fr;
                    break;
                case LanguagesEnum.Italiano:
                    transloatorLanguages = TransloatorLanguages.it;
                    break;
                case LanguagesEnum.Polish:
                    transloatorLanguages = TransloatorLanguages.pl;
                    break;
                case LanguagesEnum.Pycckий:
                    transloatorLanguages = TransloatorLanguages.ru;
                    break;
                case LanguagesEnum.Portugues:
                    transloatorLanguages = TransloatorLanguages.pt;
                    break;
                case LanguagesEnum.Romana:
                    transloatorLanguages = TransloatorLanguages.ro;
                    break;
                case LanguagesEnum.Svenska:
                    transloatorLanguages = TransloatorLanguages.sv;
                    break;
                case LanguagesEnum.Tiếng_Việt:
                    transloatorLanguages = TransloatorLanguages.vi;
                    break;
                case LanguagesEnum.ไทย:
                    transloatorLanguages = TransloatorLanguages.th;
                    break;
                case LanguagesEnum.한국어:
                    transloatorLanguages = TransloatorLanguages.ko;
                    break;
                case LanguagesEnum.Indonesian:
                    transloatorLanguages = TransloatorLanguages.id;
                    break;
                case LanguagesEnum.Magyar:
                    transloatorLanguages = TransloatorLanguages.hu;
                    break;
                case LanguagesEnum.العربية:
                    transloatorLanguages = TransloatorLanguages.ar;
                    break;
                case LanguagesEnum.Dansk:
                    transloatorLanguages = TransloatorLanguages.da;
                    break;
                case LanguagesEnum.Filipino:
                    transloatorLanguages = TransloatorLanguages.tl;
                    break;
                case LanguagesEnum.Norsk:
                    transloatorLanguages = TransloatorLanguages.no;
                    break;
            }

            return transloatorLanguages;
        }
    }
}
