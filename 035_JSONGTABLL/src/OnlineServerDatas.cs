/*
 * Holds, per shop type, the detail templates fetched from the template service and the subset the
 * current account chose to display. It raises property-change notifications so that bound views
 * refresh. DetailsTemplateLoad fetches once, first moving any legacy templates.config file into
 * the service; Save, Update and Delete clear the loaded flag and load again. Setting DetailsDatas
 * makes local preview image paths absolute and then recomputes DisplayDetailsDatas from the
 * per-account id map kept in SettingBLL under DetailsTemplateDisplayId. ImagUploading walks
 * template parts and swaps loopback image URLs for uploaded ones, and flags img tags in HTML
 * content when replacement throws.
 */
using System;
using JSON.GTA.API.Contract;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.DetailsTemplate;
using System.Runtime.Serialization.Formatters.Binary;
using HtmlAgilityPack;
using JSON.GTA.BasicLibrary;
using System.Web;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    public class OnlineServerDatas : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 各电商类型的实例
        /// </summary>
        private static readonly Dictionary<ShopType, OnlineServerDatas> Instances = new Dictionary<ShopType, OnlineServerDatas>();

        /// <summary>
        /// 创建模版客户端实例
        /// </summary>
        private GtaTemplateInfoClient _detailsTemplateClient;
        /// <summary>
        /// 电商类型
        /// </summary>
        private ShopType ShopType;
        /// <summary>
        /// 模版是否初始化成功
        /// </summary>
        private bool IsDetailsTemplateInitialize = false;
        /// <summary>
        /// 详情图片上传失败显示的CSS样式名称
        /// </summary>
        private const string DetailUploadFailClassName = "ImageUploadFail";
        /// <summary>
        /// 显示详情模板
        /// </summary>
        private List<GtaTemplateInfo> _displayDetailsDatas;
        /// <summary>
        /// 详情模板
        /// </summary>
        private List<GtaTemplateInfo> _detailsDatas;

        #region 属性通知
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 确保在线初始化
        /// </summary>
        public static OnlineServerDatas EnsureInstance(OnlineShop shop)
        {
            OnlineServerDatas onlineServerData;
            // The lock makes check-and-add atomic, so two threads asking for the same ShopType get
            // the same object.
            lock (Instances)
            {
                if (!Instances.TryGetValue(shop.ShopType, out onlineServerData))
                {
                    onlineServerData = new OnlineServerDatas(shop.ShopType);
                    Instances[shop.ShopType] = onlineServerData;
                }
            }
            return onlineServerData;
        }
        /// <summary>
        /// 创建一个对象实例
        /// </summary>
        private OnlineServerDatas(ShopType shopType)
        {
            this._detailsTemplateClient = ApiClient.GetGtaTemplateInfoClient();
            ShopType = shopType;
        }

        #region 详情模版 修改绑定

        /// <summary>
        /// 加载详情模版
        /// </summary>
        public void DetailsTemplateLoad()
        {
            if (!IsDetailsTemplateInitialize)
            {
                IsDetailsTemplateInitialize = true;
                // The later OrderBy makes MemberId the main key. Because LINQ sorting is stable,
                // templates with the same MemberId stay newest UpdateTime first.
                var all = _detailsTemplateClient.GetInfos(JSON.GTA.API.Contract.TemplateType.Details, ShopType).OrderByDescending(o => o.UpdateTime).OrderBy(o => o.MemberId).ToList();
                var imageDirectory = Path.Combine(AppUtility.ExecPath, "Editor", "Images");
                if (!Directory.Exists(imageDirectory))
                {
                    Directory.CreateDirectory(imageDirectory);
                }
                string fileName = Path.Combine(imageDirectory, "templates.config");
                // The legacy file is moved aside only after addList passes
                // IsEmptyAndGreaterThanZero and Saves succeeds. Otherwise it stays and is read
                // again on each load.
                if (File.Exists(fileName))
                {
                    List<GtaTemplateInfo> addList = new List<GtaTemplateInfo>();
                    using (FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read))
                    {
                        var binaryFormatter = new BinaryFormatter();
                        // The file holds a BinaryFormatter graph. It is turned into JSON through
                        // ToJsonData and parsed as an array of objects carrying Html and Name.
                        object oldList = binaryFormatter.Deserialize(stream);
                        if (oldList != null)
                        {
                            foreach (JToken item in JArray.Parse(oldList.ToJsonData()))
                            {
                                string html = item.Value<string>("Html");
                                if (!string.IsNullOrWhiteSpace(html))
                                {
                                    var TemplateList = new List<Template>();
                                    TemplateList.Add(new TemplateHtml() { Content = html });
                                    string name = item.Value<string>("Name");
                                    // Each legacy HTML body is wrapped as a one-part template
                                    // list. It is skipped when a shared template (MemberId 0)
                                    // already holds the same serialized content.
                                    if (!all.Contains(i => i.TemContext == TemplateList.ToJsonData() && i.MemberId == 0))
                                    {
                                        // Name clashes with loaded templates are resolved by
                                        // appending "(1)" until the name is free: if "Promo" is
                                        // taken it becomes "Promo(1)", and if that is taken too,
                                        // "Promo(1)(1)".
                                        while (all.Contains(i => i.Name == name))
                                        {
                                            name = name + "(1)";
                                        }
                                        addList.Add(new GtaTemplateInfo() { Name = name, TemType = JSON.GTA.API.Contract.TemplateType.Details, TemContext = TemplateList.ToJsonData() });
                                    }
                                }
                            }
                        }
                    }
                    if (addList.IsEmptyAndGreaterThanZero() && this._detailsTemplateClient.Saves(addList.ToArray()))
                    {
                        // The old file is kept as Oldtemplates.config, replacing any earlier copy.
                        // The original is removed so that the next load skips this branch.
                        string newFileName = Path.Combine(imageDirectory, "Oldtemplates.config");
                        if (File.Exists(newFileName))
                        {
                            File.Delete(newFileName);
                        }
                        File.Copy(fileName, newFileName);
                        File.Delete(fileName);
                    }
                    // Fetches again so the list holds the records just saved, with their
                    // service-side data.
                    this.DetailsDatas = this._detailsTemplateClient.GetInfos(JSON.GTA.API.Contract.TemplateType.Details, ShopType).OrderByDescending(o => o.UpdateTime).OrderBy(o => o.MemberId).ToList();
                }
                else
                {
                    this.DetailsDatas = all;
                }
            }
        }

        /// <summary>
        /// 图片上传
        /// </summary>
        /// <param name="template">模板组件</param>
        public void ImagUploading(Template[] template)
        {
            // Parts are changed in place: each image URL on the given Template objects is
            // overwritten, so callers keep using the same array.
            foreach (Template item in template)
            {
                switch (item.Type)
                {
                    case JSON.GTA.DetailsTemplate.TemplateType.SizeImage:
                        TemplateSizeImage tsi = item as TemplateSizeImage;
                        tsi.ImageUrl = ImagUploading(tsi.ImageUrl);
                        break;
                    case JSON.GTA.DetailsTemplate.TemplateType.Html:
                        TemplateHtml ths = item as TemplateHtml;
                        {
                            // The continue statements inside this switch move on to the next part
                            // and leave Content untouched.
                            if (string.IsNullOrWhiteSpace(ths.Content))
                                continue;
                            var html = new HtmlDocument();
                            html.LoadHtml(ths.Content);
                            // SelectNodes yields null rather than an empty collection when there
                            // is no img, hence the null check.
                            HtmlNodeCollection imgNodes = html.DocumentNode.SelectNodes("//img");
                            if (imgNodes == null)
                                continue;
                            foreach (var img in imgNodes)
                            {

                                // src is HTML-decoded before use and the new URL is encoded again
                                // when written back, so entities such as &amp; in query strings
                                // survive the round trip.
                                var imgSrc = HttpUtility.HtmlDecode(img.GetAttributeValue("src", string.Empty));
                                if (!string.IsNullOrWhiteSpace(imgSrc))
                                {
                                    try
                                    {
                                        var newUrl = ImagUploading(imgSrc);
                                        img.SetAttributeValue("src", HttpUtility.HtmlEncode(newUrl));
                                        // On success, a tag that was flagged earlier gets its
                                        // class and title back from g-class and g-title.
                                        if (img.GetAttributeValue("class", string.Empty) == DetailUploadFailClassName)
                                        {
                                            img.SetAttributeValue("class", img.GetAttributeValue("g-class", string.Empty));
                                            img.SetAttributeValue("title", img.GetAttributeValue("g-title", string.Empty));
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // If the try throws, the tag is flagged. Its own class is
                                        // parked in g-class. If it was already flagged, the old
                                        // error title is cleared so that it is not copied into
                                        // g-title. Any remaining title moves to g-title, and the
                                        // title becomes the encoded error text.
                                        var imgCls = img.GetAttributeValue("class", string.Empty);
                                        if (!string.IsNullOrWhiteSpace(imgCls))
                                        {
                                            if (imgCls != DetailUploadFailClassName)
                                                img.SetAttributeValue("g-class", imgCls);
                                            else
                                                img.SetAttributeValue("title", string.Empty);
                                        }
                                        img.SetAttributeValue("class", DetailUploadFailClassName);
                                        var imgTitle = img.GetAttributeValue("title", string.Empty);
                                        if (!string.IsNullOrWhiteSpace(imgTitle))
                                        {
                                            img.SetAttributeValue("g-title", imgTitle);
                                        }
                                        img.SetAttributeValue("title", HttpUtility.HtmlEncode(e.Message));
                                    }
                                }
                            }
                            // Writing InnerHtml back is what stores the changed tags in the part.
                            ths.Content = html.DocumentNode.InnerHtml;
                        }
                        break;
                    case JSON.GTA.DetailsTemplate.TemplateType.Image:
                        TemplateImage ti = item as TemplateImage;
                        {
                            // Image and TextImage parts use the same IsEmptyAndGreaterThanZero
                            // test: negated with continue here, and written positively below.
                            if (!ti.ImageUrls.IsEmptyAndGreaterThanZero())
                                continue;
                            foreach (var img in ti.ImageUrls)
                            {
                                img.ImgUrl = ImagUploading(img.ImgUrl);
                            }
                        }
                        break;
                    case JSON.GTA.DetailsTemplate.TemplateType.TextImage:
                        TemplateTextImage tti = item as TemplateTextImage;
                        {
                            if (tti.ImageUrls.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var img in tti.ImageUrls)
                                {
                                    img.ImgUrl = ImagUploading(img.ImgUrl);
                                }
                            }

                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public string ImagUploading(string image)
        {

            try
            {
                if (!string.IsNullOrWhiteSpace(image) && new Uri(image).IsLoopback)
                {
                    return OfflineApiHelper.UploadImageByOss(image, OssBucketName.TaskDesc);
                }
            }
            catch (Exception)
            {
            }

            return image;
        }

        /// <summary>
        /// 添加详情模板显示
        /// </summary>
        /// <param name="ids"></param>
        public void AddDisplaySetting(params int[] ids)
        {
            // New ids go ahead of the stored ones, and SaveDisplaySetting drops repeats. For
            // example, ids [5] with stored [2,5] gives [5,2,5], which is saved without the second
            // 5.
            if (ids.IsEmptyAndGreaterThanZero())
            {
                var oldIds = GetDisplaySetting();
                var displayIds = new List<int>();
                displayIds.AddRange(ids);
                if (oldIds.IsEmptyAndGreaterThanZero())
                    displayIds.AddRange(oldIds);
                SaveDisplaySetting(displayIds.ToArray());
            }
        }

        /// <summary>
        /// 保存详情模板显示
        /// </summary>
        /// <param name="ids"></param>
        public void SaveDisplaySetting(params int[] ids)
        {
            // The setting is a JSON map from account id to template ids. It is rebuilt entry by
            // entry so that other accounts' lists survive.
            var newDisplayIds = new Dictionary<int, int[]>();
            var oldInfo = SettingBLL.CreateInstance().GetSetting(SettingKeys.DetailsTemplateDisplayId)?.ToJsonData<Dictionary<int, int[]>>();
            if (oldInfo.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in oldInfo)
                {
                    var key = item.Value?.Distinct().ToArray();
                    var value = new List<int>();
                    // Only the current account's entry is replaced, and only when ids pass the
                    // check; otherwise its old list is kept, so calling with no ids leaves the
                    // selection as it was. Example: stored {1:[3,3], 9:[4]}, account 9, ids [6]
                    // gives {1:[3], 9:[6]}.
                    if (item.Key == AppContext.AccountId && ids.IsEmptyAndGreaterThanZero())
                    {
                        value.AddRange(ids);
                    }
                    else
                    {
                        value.AddRange(key);
                    }
                    newDisplayIds.Add(item.Key, value.Distinct().ToArray());
                }

            }
            // An account with no stored entry is added only when ids are given.
            if (oldInfo?.ContainsKey(AppContext.AccountId) != true)
            {
                if (ids.IsEmptyAndGreaterThanZero())
                {
                    newDisplayIds.Add(AppContext.AccountId, ids.Distinct().ToArray());
                }
            }
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.DetailsTemplateDisplayId, newDisplayIds.ToJsonData());
        }

        /// <summary>
        /// 获取详情模板显示
        /// </summary>
        /// <returns></returns>
        public int[] GetDisplaySetting()
        {
            var oldInfo = SettingBLL.CreateInstance().GetSetting(SettingKeys.DetailsTemplateDisplayId)?.ToJsonData<Dictionary<int, int[]>>();
            if (oldInfo.IsEmptyAndGreaterThanZero())
            {
                // FirstOrDefault over the pairs yields a default pair with a null Value when the
                // account has no entry, so the caller gets null in that case too.
                return oldInfo.FirstOrDefault(i => i.Key == AppContext.AccountId).Value;
            }
            return null;
        }

        /// <summary>
        /// 显示详情模板
        /// </summary>
        public List<GtaTemplateInfo> DisplayDetailsDatas
        {
            get { return _displayDetailsDatas; }
            set
            {
                // Notifies only when a different list object is assigned; changes inside the same
                // list raise nothing.
                if (!ReferenceEquals(_displayDetailsDatas, value))
                {
                    _displayDetailsDatas = value;
                    OnPropertyChanged("DisplayDetailsDatas");
                }
            }
        }
        /// <summary>
        /// 详情模板
        /// </summary>
        public List<GtaTemplateInfo> DetailsDatas
        {
            get { return _detailsDatas; }
            set
            {
                if (!ReferenceEquals(_detailsDatas, value))
                {
                    _detailsDatas = value;
                    OnPropertyChanged("DetailsDatas");
                    #region 处理默认模版的图片路径
                    // Shared templates (MemberId 0) whose preview path lacks "http" are treated as
                    // file names under Editor/Images and made absolute. Path.Combine returns an
                    // already rooted second path unchanged, so a path made absolute earlier is not
                    // prefixed twice.
                    foreach (var template in DetailsDatas.Where(i => i.MemberId == 0))
                    {
                        if (!template.DisplaySurfacePlot.Contains("http"))
                        {
                            string imageDirectory = Path.Combine(AppUtility.ExecPath, "Editor", "Images");
                            template.DisplaySurfacePlot = Path.Combine(imageDirectory, template.DisplaySurfacePlot);
                        }
                    }
                    #endregion
                    // Recomputes the displayed subset from the newly assigned list.
                    OnDetailsDatas();
                }
            }
        }

        /// <summary>
        /// 详情模板事件
        /// </summary>
        public void OnDetailsDatas()
        {
            // With stored ids, only listed templates are shown; ids [3,8] over templates 3, 5 and
            // 8 shows 3 and 8. With none, the display shares the full list object.
            var inde = GetDisplaySetting();
            if (inde.IsEmptyAndGreaterThanZero())
            {

                this.DisplayDetailsDatas = this.DetailsDatas.Where(i => inde.Contains(i.Id)).ToList();
            }
            else
            {
                this.DisplayDetailsDatas = this.DetailsDatas;
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        public void Delete(int id)
        {
            if (this._detailsTemplateClient.Delete(id))
            {
                // Clearing the flag is what lets DetailsTemplateLoad fetch again instead of
                // returning at once.
                this.IsDetailsTemplateInitialize = false;
                DetailsTemplateLoad();
            }
        }

        /// <summary>
        /// 新增模
        /// </summary>
        /// <returns></returns>
        public void Save(OnlineShop shop, GtaTemplateInfo Info)
        {
            Info.TemType = JSON.GTA.API.Contract.TemplateType.Details;
            // Id 0 marks a new record, and it is the id passed to the duplicate-name check.
            Info.Id = 0;
            Info.ShopId = shop.ShopId;
            Info.ShopType = shop.ShopType;
            if (this._detailsTemplateClient.ExistNameId(Info.Name, JSON.GTA.API.Contract.TemplateType.Details, Info.Id))
            {
                throw new System.Exception("模版名:" + Info.Name + "重复");
            }
            if (this._detailsTemplateClient.Save(Info))
            {
                this.IsDetailsTemplateInitialize = false;
                DetailsTemplateLoad();
                // Finds the new template by name in the reloaded list to get its id and adds it to
                // the account's displayed ids. OnDetailsDatas then runs again, because the
                // DetailsDatas setter computed the display before that setting changed.
                AddDisplaySetting(this.DetailsDatas.FirstOrDefault(i => i.Name == Info.Name).Id);
                OnDetailsDatas();
            }


        }

        /// <summary>
        /// 修改模板
        /// </summary>
        /// <returns></returns>
        public void Update(OnlineShop shop, GtaTemplateInfo Info)
        {
            Info.TemType = JSON.GTA.API.Contract.TemplateType.Details;
            Info.ShopId = shop.ShopId;
            Info.ShopType = shop.ShopType;
            // Unlike Save, Info.Id is kept, so the name check receives the template's own id.
            if (this._detailsTemplateClient.ExistNameId(Info.Name, JSON.GTA.API.Contract.TemplateType.Details, Info.Id))
            {
                throw new System.Exception("模版名:" + Info.Name + "重复");
            }
            if (this._detailsTemplateClient.Update(Info))
            {
                this.IsDetailsTemplateInitialize = false;
                DetailsTemplateLoad();
            }
        }

        #endregion
    }
}
