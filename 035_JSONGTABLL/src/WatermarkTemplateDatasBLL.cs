/*
 * Holds the shared watermark data: Cainiao watermark settings in Datas, marketing watermarks in
 * WatermarkDatas and their styles in StyleDatas. Each time Datas or WatermarkDatas is replaced,
 * WatermarlTemplatDatas is rebuilt from both lists. One instance is created lazily by
 * EnsureInstance, and its constructor loads all three lists. Successful writes reload only the
 * list they affect: load refreshes settings, load1 refreshes promotions, and
 * DeleteWatermarkSettings reloads both. The static lookups read the cached lists instead of
 * calling the API.
 */
using JSON.GTA.Caching;
using JSON.GTA.WatermarkTemplate;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
namespace JSON.GTA.BLL
{

    public class WatermarkTemplateDatasBLL : INotifyPropertyChanged
    {
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null) this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        List<JSON.GTA.Utilities.WatermarkSetting> _datas;
        public List<JSON.GTA.Utilities.WatermarkSetting> Datas
        {
            get
            {
                return this._datas;
            }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                    // During construction load runs before load1, so this first rebuild sees
                    // WatermarkDatas still unset; the rebuild triggered by load1 then sees both
                    // lists.
                    this.WatermarlTemplatDatas = WatermarkTemplate.WatermarlTemplat.CreateDatas(this.Datas, this.WatermarkDatas);
                }
            }
        }

        /// <summary>
        /// 营销水印
        /// </summary>
        List<WatermarkPromotion> _watermarkDatas;
        public List<WatermarkPromotion> WatermarkDatas
        {
            get
            {
                return _watermarkDatas;
            }
            set
            {
                if (this._watermarkDatas != value)
                {
                    this._watermarkDatas = value;
                    this.OnPropertyChanged("WatermarkDatas");
                    this.WatermarlTemplatDatas = WatermarkTemplate.WatermarlTemplat.CreateDatas(this.Datas, this.WatermarkDatas);
                }
            }
        }

        List<WatermarlTemplat> _watermarlTemplatDatas;
        public List<WatermarlTemplat> WatermarlTemplatDatas
        {
            get
            {
                return _watermarlTemplatDatas;
            }
            set
            {
                if (this._watermarlTemplatDatas != value)
                {
                    this._watermarlTemplatDatas = value;
                    this.OnPropertyChanged("WatermarlTemplatDatas");
                }
            }
        }

        List<MarketingWatermarkStyle> _styleDatas;
        public List<MarketingWatermarkStyle> StyleDatas
        {
            get
            {
                return _styleDatas;
            }
            set
            {
                if (this._styleDatas != value)
                {
                    this._styleDatas = value;
                    this.OnPropertyChanged("StyleDatas");
                }
            }
        }

        /// <summary>
        /// 通过指定的值、水印类型获取水印对象
        /// </summary>
        /// <returns></returns>
        public static JSON.GTA.Utilities.WatermarkSetting GetWatermarkSetting(int Id, WatermarkType WatermarkType)
        {
            WatermarkTemplateDatasBLL _bll = EnsureInstance();
            // Answers only for CaiNiao. Otherwise it returns the first setting whose Id matches,
            // or null for other types or when nothing matches.
            if (WatermarkType == WatermarkType.CaiNiao && _bll.Datas.IsEmptyAndGreaterThanZero() && _bll.Datas.FirstOrDefault(o => o.Id == Id) != null)
            {
                return _bll.Datas.FirstOrDefault(o => o.Id == Id);
            }
            return null;
        }

        /// <summary>
        /// 通过指定的值、水印类型获取水印对象
        /// </summary>
        /// <returns></returns>
        public static WatermarkTemplate.WatermarkPromotion GetWatermarkPromotion(int Id, WatermarkType WatermarkType)
        {
            WatermarkTemplateDatasBLL _bll = EnsureInstance();
            // Promotion lookups use the same pattern: the first marketing watermark with a
            // matching Id, otherwise null.
            if (WatermarkType == WatermarkType.Promotion && _bll.WatermarkDatas.IsEmptyAndGreaterThanZero() && _bll.WatermarkDatas.FirstOrDefault(o => o.Id == Id) != null)
            {
                WatermarkPromotion bllData = _bll.WatermarkDatas.FirstOrDefault(o => o.Id == Id);
                // The style resolver is attached once per cached object. It reads StyleDatas when
                // called, not when attached, and yields null when no style has the watermark's
                // StyleId.
                if (bllData.GetStyle == null)
                {
                    bllData.GetStyle = () =>
                    {
                        return _bll.StyleDatas.FirstOrDefault(o => o.Id == bllData.StyleId)?.StyleFilePath;
                    };
                }
                return bllData;
            }
            return null;


        }

        #region 服务方法

        WatermarkTemplateApi _api;

        MarketingWatermarkApi marketingWatermarkApi;


        /// <summary>
        /// Private. The order load, load1, then styles fills both source lists before the styles
        /// are fetched.
        /// </summary>
        WatermarkTemplateDatasBLL()
        {
            this._api = new WatermarkTemplateApi();
            this.marketingWatermarkApi = new MarketingWatermarkApi();
            this.load();
            this.load1();
            StyleDatas = GetStyleList();
        }

        /// <summary>
        /// 查询营销水印风格
        /// </summary>
        /// <returns></returns>
        public List<MarketingWatermarkStyle> GetStyleList()
        {
            return marketingWatermarkApi.GetStyleList();
        }

        /// <summary>
        /// 删除营销水印
        /// </summary>
        /// <param name="id">要删除的Id</param>
        /// <returns>返回是否删除成功</returns>
        public bool Delete(int id)
        {
            // Success reloads marketing watermarks, which also rebuilds the combined list; Save
            // and Update below do the same.
            if (marketingWatermarkApi.Delete(id))
            {
                load1();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存营销水印
        /// </summary>
        /// <param name="watermarkPromotion">要保存的对象</param>
        /// <returns>返回是否保存成功</returns>
        public bool Save(WatermarkPromotion watermarkPromotion)
        {
            if (marketingWatermarkApi.Save(watermarkPromotion))
            {
                load1();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 修改营销水印
        /// </summary>
        /// <param name="watermarkPromotion">要修改的对象</param>
        /// <returns>返回是否修改成功</returns>
        public bool Update(WatermarkPromotion watermarkPromotion)
        {
            if (marketingWatermarkApi.Update(watermarkPromotion))
            {
                load1();
                return true;
            }
            return false;
        }


        public void load()
        {
            this.Datas = this._api.GetWatermarkSettings().ToList();
        }
        /// <summary>
        /// 加载营销水印数据
        /// </summary>
        public void load1()
        {
            // Replacing the list also rebuilds WatermarlTemplatDatas through the setter.
            this.WatermarkDatas = marketingWatermarkApi.GetList();
        }
        static WatermarkTemplateDatasBLL _instances;
        /// <summary>
        /// 确保拥有此类的一个实例
        /// </summary>
        /// <returns></returns>
        public static WatermarkTemplateDatasBLL EnsureInstance()
        {
            // The first call builds the instance and, with it, all API loads; later calls reuse
            // it.
            if (_instances == null)
            {
                _instances = new WatermarkTemplateDatasBLL();
            }
            return _instances;
        }

        /// <summary>
        /// Fetches fresh from the API without changing the cached Datas.
        /// </summary>
        public List<Utilities.WatermarkSetting> GetWatermarkSettings()
        {
            return this._api.GetWatermarkSettings();
        }
        public bool DeleteWatermarkSettings(params WatermarkTemplate.WatermarlTemplat[] WatermarkTemplates)
        {
            // Deleting templates reloads both settings and promotions, because the combined list
            // draws on both.
            if (this._api.DeleteWatermarkSettings(WatermarkTemplates))
            {
                load();
                load1();
                return true;
            }
            return false;
        }
        public bool AddWatermarkSettings(Utilities.WatermarkSetting WatermarkTemplate)
        {
            // Only settings are reloaded here and in UpdateWatermarkSettings; promotions stay as
            // cached.
            if (this._api.AddWatermarkSettings(WatermarkTemplate))
            {
                load();
                return true;
            }
            return false;
        }
        public bool UpdateWatermarkSettings(Utilities.WatermarkSetting WatermarkTemplate)
        {
            if (this._api.UpdateWatermarkSettings(WatermarkTemplate))
            {
                this.load();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加风格使用次数
        /// </summary>
        /// <param name="id">风格Id</param>
        /// <returns>返回是否添加成功</returns>
        public bool AddStyleCount(int id)
        {
            // StyleDatas is not reloaded after the count changes.
            return marketingWatermarkApi.AddStyleCount(id);
        }
        #endregion
    }
}
