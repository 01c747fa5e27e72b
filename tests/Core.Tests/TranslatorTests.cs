/*
 * Runs two ReplyServers that give a good answer only to correctly formed requests and points
 * Translator's static URIs at them. It checks that the Default, YouDao and Google translators send
 * the expected form fields and language codes and join the returned pieces. Any other request gets
 * an error reply, which must surface as ApiException.
 */
using System;
using System.Web;
using JSON.GTA.Exceptions;
using JSON.Translators;
using Xunit;

namespace Core.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void TextIsTranslatedThroughYouDaoOrGoogleWithEachServicesLanguageCodes()
        {
            using (var youDao = new ReplyServer(body =>
            {
                var form = HttpUtility.ParseQueryString(body);
                // The type field holds the pair code ZH_CN2EN and i holds the text. Each input
                // line comes back as its own array, and the pieces are joined with
                // Environment.NewLine.
                return form["type"] == "ZH_CN2EN" && form["i"] == "你好\n世界"
                    ? "{\"errorCode\":0,\"translateResult\":[[{\"src\":\"你好\",\"tgt\":\"Hello\"}],[{\"src\":\"世界\",\"tgt\":\"World\"}]]}"
                    : "{\"errorCode\":40}";
            }))
            using (var google = new ReplyServer(body =>
            {
                var form = HttpUtility.ParseQueryString(body);
                // The sl and tl fields carry zh-CN and ko for CN and KR. The translated sentences
                // are concatenated without a separator.
                return form["sl"] == "zh-CN" && form["tl"] == "ko" && form["text"] == "你好。谢谢。"
                    ? "[[[\"안녕하세요.\",\"你好。\",null,null,1],[\"감사합니다.\",\"谢谢。\",null,null,1]],null,\"zh-CN\"]"
                    : "[]";
            }))
            {
                Translator.YouDaoTranslateUri = youDao.Uri + "translate";
                Translator.GoogleTranslateUri = google.Uri + "translate_a/t";

                // TranslatorType.Default is expected to go to the YouDao server here.
                Assert.Equal("Hello" + Environment.NewLine + "World", Translator.CreateInstance(TranslatorType.Default).Translate("你好\n世界", TransloatorLanguages.CN, TransloatorLanguages.EN));
                Assert.Equal("안녕하세요.감사합니다.", Translator.CreateInstance(TranslatorType.Google).Translate("你好。谢谢。", TransloatorLanguages.CN, TransloatorLanguages.KR));

                // the service refuses: the caller (the BLL's fallback chain) gets an exception
                Assert.Throws<ApiException>(() => Translator.CreateInstance(TranslatorType.YouDao).Translate("你好", TransloatorLanguages.CN, TransloatorLanguages.JA));
                Assert.Throws<ApiException>(() => Translator.CreateInstance(TranslatorType.Google).Translate("你好", TransloatorLanguages.CN, TransloatorLanguages.EN));
            }
            // Aliyun has no translator, so CreateInstance throws.
            Assert.Throws<NotSupportedException>(() => Translator.CreateInstance(TranslatorType.Aliyun));
        }
    }
}
