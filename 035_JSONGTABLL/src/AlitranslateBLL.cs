/*
 * Wraps the Ali translation and diagnosis calls in a single shared object that CreateInstance
 * builds on first use. The constructor gets one token and gives it to both the SDK client and the
 * HTTP client, so every later call uses that token. Text, image and title requests go to those
 * clients. The Open methods send relative page paths to the SDK's OpenAuthUrl. Image task
 * submission first checks the authorization callback set through CreateInstance.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Entity;
using JSON.GTA.MelroDex;
using JSON.GTA.MelroDexSDK;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using OnlineShop = JSON.GTA.Entity.OnlineShop;
using static JSON.GTA.MelroDex.MelroDexHttp;
namespace JSON.GTA.BLL
{
    public class AlitranslateBLL
    {
        public static readonly string TranslateLexicon = "https://www.alifanyi.com/ai/index.html";
        private MelroDexSDKApi melroDexSDKApi;
        private JSON.GTA.MelroDex.MelroDexHttp melroDexHttp;
        public Func<bool, bool> IsAuthorization = null;
        private AlitranslateBLL()
        {
            this.melroDexSDKApi = MelroDexSDKApi.CreateInstance();
            this.melroDexHttp = JSON.GTA.MelroDex.MelroDexHttp.CreateInstance();
            // One GetToken call supplies the token for both clients, which the object then keeps
            // for its whole life.
            this.melroDexHttp.token = this.melroDexSDKApi.token = this.melroDexSDKApi.GetToken();
        }

        /// <summary>
        /// 获取术语库
        /// </summary>
        public void GetLexiconUrl()
        {
            WebUtility.OpenUrl(TranslateLexicon);
        }
        /// <summary>
        /// ALI图片翻译提交任务
        /// </summary>
        public long ImagetranslateSubmit(List<Imagetranslate> lates)
        {
           // IsAuthorization starts out null, so CreateInstance must have been given a func before
           // this method is called; a false answer stops the submission with an exception.
           if(!IsAuthorization(true))
            {
                throw new Exception("ALI翻译授权失败");
            }
            return melroDexHttp.ImagetranslateSubmit(lates);
        }
        /// <summary>
        /// 获取ALI 任务结果
        /// </summary>
        public List<TaskResult> ImagetranslateResult(long taskId)
        {
            // Pass the task id returned by ImagetranslateSubmit.
            return melroDexHttp.ImagetranslateResult(taskId);
        }
        /// <summary>
        /// ALI翻译
        /// </summary>
        public string Translate(JSON.GTA.BasicLibrary.MelroDex.Entity.TranslateModel model,OnlineShop onlineShop,long? productid)
        {
            // Called by AliTranslator.TranslateSingle for paid and professional text translation;
            // the result goes back to the caller as is.
            return this.melroDexSDKApi.Translate(model, onlineShop, productid);
        }
        /// <summary>
        /// ALI图片翻译
        /// </summary>
        public string Imagetranslate(string url, LanguagesEnum SourceLang, LanguagesEnum TargetLang)
        {
            // The member id of the current online account is sent with every image request.
            return this.melroDexSDKApi.Imagetranslate(url, (long)AppContext.OnlineAccount.GetMemberId(), SourceLang, TargetLang);
        }
        /// <summary>
        /// ALI诊断标题
        /// </summary>
        public DiagnosisTitle Diagnosistitle(string title, long categoryId, LanguagesEnum language, OnlineShop CurrentShop)
        {
            try
            {
                return this.melroDexSDKApi.Diagnosistitle(title, categoryId, language, CurrentShop);
            }
            catch
            {
                // Any failure of the title diagnosis is reported as null, so callers must check
                // for null instead of catching an exception.
                return null;
            }
        }
        /// <summary>
        /// ALI图片翻译历史记录
        /// </summary>
        public void OpenAuthUrlImage(long id)
        {
            this.melroDexSDKApi.OpenAuthUrl($"/picture/{id}.html");
        }
        /// <summary>
        /// ALI标题翻译历史记录
        /// </summary>
        public void OpenAuthUrlTitle(long id)
        {
            this.melroDexSDKApi.OpenAuthUrl($"/rewrite/{id}.html");
        }

        /// <summary>
        /// ALI商品诊断
        /// </summary>
        public void OpenProductDiagnosis()
        {
            this.melroDexSDKApi.OpenAuthUrl($"/diagnosis/index.html");
        }

        /// <summary>
        /// ALI人工翻译
        /// </summary>
        public void OpenHumanTranslation()
        {
            this.melroDexSDKApi.OpenAuthUrl($"/ht/index.html");
        }

        public string AiTitleGenerate(TitleGenerate titleGenerate)
        {
            return melroDexSDKApi.AiTitleGenerate(titleGenerate);
        }

        /// <summary>
        /// Shared by every caller of CreateInstance; there is no locking around its creation.
        /// </summary>
        private static AlitranslateBLL _alitranslateBLL;
        /// <summary>
        /// 创建
        /// </summary>
        public static AlitranslateBLL CreateInstance(Func<bool,bool> func=null)
        {
            if (_alitranslateBLL == null)
            {
                _alitranslateBLL = new AlitranslateBLL();
            }
            // A null func keeps any callback set earlier, while a non-null one replaces it for all
            // users of the shared instance.
            if(func!=null)
            {
                _alitranslateBLL.IsAuthorization = func;
            }
            return _alitranslateBLL;
        }
    }
}
