/*
 * Translates text through the Google endpoint. It posts the source and target language codes and
 * the URL-encoded text through Translator.Post, then parses the JSON reply. The result joins the
 * first value of each sentence entry in the reply's first array.
 */
using System.Text;
using System.Web;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.Translators
{
    /// <summary>
    /// Google 翻译：提交 sl、tl 与 text，回复的第一个数组中每句一项，项的第一个值为译文
    /// </summary>
    public class GoogleTranslator : Translator
    {
        public override string Translate(string text, TransloatorLanguages from, TransloatorLanguages to)
        {
            string form = "client=t&sl=" + GetCode(from) + "&tl=" + GetCode(to) + "&text=" + HttpUtility.UrlEncode(text);
            JToken reply = JToken.Parse(Post(GoogleTranslateUri, form));
            // Only the outer shape of the reply is checked. Anything other than an array whose
            // first item is also an array raises ApiException.
            if (reply.Type != JTokenType.Array || reply.First == null || reply.First.Type != JTokenType.Array)
                throw new ApiException("Google 翻译的回复无法识别");
            var builder = new StringBuilder();
            foreach (JToken sentence in reply.First)
                builder.Append((string)sentence.First);
            return builder.ToString();
        }

        /// <summary>
        /// Google 的语言代码
        /// </summary>
        private static string GetCode(TransloatorLanguages language)
        {
            switch (language)
            {
                case TransloatorLanguages.CN:
                    return "zh-CN";
                case TransloatorLanguages.ZHCHT:
                    return "zh-TW";
                case TransloatorLanguages.KR:
                    return "ko";
                case TransloatorLanguages.BSLATN:
                    return "bs";
                case TransloatorLanguages.SRCYRL:
                    return "sr";
                case TransloatorLanguages.SRLATN:
                    return "sr-Latn";
                case TransloatorLanguages.MWW:
                    return "hmn";
                default:
                    // Languages without a special case use the enum name in lower case, so a name
                    // such as DE is sent as de.
                    return language.ToString().ToLowerInvariant();
            }
        }
    }
}
