/*
 * Exposes the translation service's operations as typed wrappers over MelroDexClient.Invoke. These
 * cover text and image translation, title diagnosis and generation, white-background image tasks,
 * usage summaries and usage logging. Most wrappers send their parameters as a JSON object whose
 * property names match the parameter names. CreateInstance returns one shared instance. Token
 * fetches a token through GetToken and stores it in the inherited token field, which later calls
 * send as a header.
 */
using System;
using System.Collections.Generic;
using GTA.AliTranslate.Models;
using GTA.AliTranslate.Models.Enums;
using GTA.AliTranslate.SdkModel;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Entity;
using JSON.GTA.MelroDex;
using JSON.GTA.Utilities;

namespace JSON.GTA.MelroDexSDK
{
    /// <summary>
    /// 翻译服务：文本和图片翻译、标题诊断与生成、白底图、用量和记录
    /// </summary>
    public class MelroDexSDKApi : MelroDexClient
    {
        private static MelroDexSDKApi _instance;

        public static MelroDexSDKApi CreateInstance()
        {
            return _instance ?? (_instance = new MelroDexSDKApi());
        }

        /// <summary>
        /// 以当前会员取令牌
        /// </summary>
        public string GetToken()
        {
            // Called without args, so the body is {}. If a token is already set, it is sent as
            // well.
            return Invoke<string>("GetToken");
        }

        /// <summary>
        /// 重新取令牌
        /// </summary>
        public void Token()
        {
            // Replaces the shared token. The request that fetches it still carries the old token
            // header when one was set.
            token = GetToken();
        }

        public string Translate(TranslateModel model, OnlineShop shop, long? productId)
        {
            // A null shop sends shopId as JSON null instead of failing on shop.ShopId;
            // Diagnosistitle does the same.
            return Invoke<string>("Translate", new { model, shopId = shop == null ? (long?)null : shop.ShopId, productId });
        }

        public string Imagetranslate(string url, long memberId, LanguagesEnum sourceLang, LanguagesEnum targetLang)
        {
            return Invoke<string>("Imagetranslate", new { url, memberId, sourceLang, targetLang });
        }

        public DiagnosisTitle Diagnosistitle(string title, long categoryId, LanguagesEnum language, OnlineShop shop)
        {
            return Invoke<DiagnosisTitle>("Diagnosistitle", new { title, categoryId, language, shopId = shop == null ? (long?)null : shop.ShopId });
        }

        public string AiTitleGenerate(TitleGenerate titleGenerate)
        {
            return Invoke<string>("AiTitleGenerate", new { titleGenerate });
        }

        /// <summary>
        /// 以令牌登录后打开服务网站的页面
        /// </summary>
        public void OpenAuthUrl(string path)
        {
            WebUtility.OpenUrl(Invoke<string>("GetAuthUrl", new { path }));
        }

        /// <summary>
        /// 全部用量
        /// </summary>
        public List<SummaryModel> SelectAllDetails()
        {
            // Null or missing Data becomes an empty list, so callers can enumerate the result
            // without a null check. SelectEveryDayDetails and SelectPicturesOfWhites do the same.
            return Invoke<List<SummaryModel>>("SelectAllDetails") ?? new List<SummaryModel>();
        }

        /// <summary>
        /// 某类用量在某月的每日明细
        /// </summary>
        public List<SummaryModel> SelectEveryDayDetails(TranslateEnum type, DateTime time)
        {
            return Invoke<List<SummaryModel>>("SelectEveryDayDetails", new { type, time }) ?? new List<SummaryModel>();
        }

        /// <summary>
        /// 上传一张图片，返回它在服务中的键
        /// </summary>
        public string PicturesOfWhite(string imageUrl)
        {
            // The two overloads share a name. The string form uploads one image by URL and returns
            // its key. The array form submits keys for a white-background task. Passing a single
            // key as a plain string would reach the upload overload.
            return Invoke<string>("UploadImage", new { imageUrl });
        }

        /// <summary>
        /// 为这些图片（键）提交白底图任务，返回任务编号
        /// </summary>
        public string PicturesOfWhite(string[] imageKeys)
        {
            return Invoke<string>("PicturesOfWhite", new { imageKeys });
        }

        /// <summary>
        /// 白底图任务已完成的图片
        /// </summary>
        public List<PicturesOfWhiteResult> SelectPicturesOfWhites(string taskId)
        {
            return Invoke<List<PicturesOfWhiteResult>>("SelectPicturesOfWhites", new { taskId }) ?? new List<PicturesOfWhiteResult>();
        }

        /// <summary>
        /// 记下用量
        /// </summary>
        public bool LogRecords(TranslateEnum type, int quantity)
        {
            // Missing Data returns false.
            return Invoke<bool>("LogRecords", new { type, quantity });
        }
    }
}
