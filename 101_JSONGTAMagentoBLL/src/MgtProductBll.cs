/*
 * Keeps one business object per online shop for Magento products. It loads a local summary list
 * into the observable Items collection and hands that list to a search tree, which counts products
 * per node. The view is filtered by the selected tree node plus a text search. Downloads fetch
 * product ids and full details from the shop API, mark local products that are gone online as
 * deleted, and save each result locally. Publishing pushes full local products to the API with an
 * attribute set cached in an XML file. Every save or status change goes to the DAL first and is
 * then copied into Items through AppContext.asyncOperation.SynchronizationContext, so the tree
 * counts follow through CollectionChanged.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IDAL;
using JSON.GTA.Magento.DAL;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace JSON.GTA.Magento.BLL
{

/// <summary>
/// The constructor is private; instances come only from CreateInstance, one per OnlineShop.
/// Background work runs through TaskEngine or ThreadProxy and reports through IsRunning and
/// RunMessage.
/// </summary>
public class MgtProductBll : Base<MgtSimpleProduct[]>
{
    /// <summary>
    /// Set only by SearchTree_Selected; Filter and Delete read it to know which tree node is
    /// active.
    /// </summary>
    public SearchItemBase<MgtSimpleProduct,MgtProductTreeKey> CurrentSearchItem { get; private set; }
    public SearchItemBase<MgtSimpleProduct,MgtProductTreeKey> SearchTree
    {
        get;
        private set;
    }

    public MgtProductAttributeSet AttributeSet
    {
        get;
        private set;
    }

    /// <summary>
    /// Both are created in OnInit for the current shop, so every data call here depends on OnInit
    /// having run first.
    /// </summary>
    private IMgtProductApi _api;
    private IMgtProductDAL _dal;
      /// <summary>
      /// Points to attrSet.xml under the shop's database folder; ReadAttributeSets uses it as a
      /// local cache of the API's attribute set.
      /// </summary>
      private string _attributeSetPath;
    /// <summary>
    /// Backing list for Items; it is changed only through the Items setter, so the
    /// CollectionChanged handler stays on the current list.
    /// </summary>
    private ObservableCollection<MgtSimpleProduct> _items;

    


    /// <summary>
    /// Builds the search tree and subscribes to its Selected event before selecting the first
    /// child, so a Selected raised by that selection already reaches SearchTree_Selected.
    /// </summary>
    private MgtProductBll(OnlineShop currentShop)
        : base(currentShop)
    {
        SearchTree = MgtProductSearchItem.CreateInstance();

        SearchTree.Selected += SearchTree_Selected;
        SearchTree.Children[0].IsSelected = true;
        
    }


    /// <summary>
    /// The local XML file wins. A deserialize failure sets AttributeSet to null and falls through
    /// to the API, as does a missing file. A non-null API result is written back to the file, so
    /// later calls skip the API. Example: on first run the file is absent, so the set comes from
    /// _api.GetAttributeSet() and is saved; on the next run it is read from disk.
    /// </summary>
    private void ReadAttributeSets()
    {
        //读取属性集信息
        try
        {
           
            if (File.Exists(_attributeSetPath))
            {
                try
                {
                    AttributeSet = SerializeHelper.Deserialize<MgtProductAttributeSet>(_attributeSetPath);
                }
                catch
                {
                    AttributeSet = null;
                }

                if (AttributeSet != null)
                    return;
            }
        }
        catch
        {
        }

        //没读到，就通过接口读。再存下来，以后优先读本地的
        AttributeSet = _api.GetAttributeSet();

        if (AttributeSet != null)
            SerializeHelper.Serialize(AttributeSet, _attributeSetPath);
    }

    /// <summary>
    /// Records the node that raised Selected and then raises TriggerFilter, so listeners re-run
    /// Filter against the new node.
    /// </summary>
    void SearchTree_Selected(object sender, SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>.RouteEventArgs<MgtSimpleProduct, MgtProductTreeKey> e)
    {
        CurrentSearchItem = e.Source;
        
        OnTriggerFilter();
    }



    /// <summary> 商品列表
    /// </summary>
    public ObservableCollection<MgtSimpleProduct> Items
    {
        get { return _items; }
        // Moves the CollectionChanged handler from the old list to the new one, so tree counts
        // follow only the list currently shown. A null list resets the tree instead of binding it.
        private set
        {
            if (_items != value)
            {
                if (_items != null)
                    _items.CollectionChanged -= Items_CollectionChanged;

                _items = value;

                if (_items != null)
                {
                    _items.CollectionChanged += Items_CollectionChanged;

                    SearchTree.ItemsSource = _items;
                }
                else
                    SearchTree.Reset();
   
                OnPropertyChanged("Items");
            }
        }
    }

    /// <summary>
    /// Keeps the tree's per-node counts in step with the list: removed items are counted down and
    /// added items counted up. A Replace from OnUpdateItem fills both OldItems and NewItems, so the
    /// old version leaves its bucket and the new one enters its own.
    /// </summary>
    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (var item in e.OldItems)
            {
                SearchTree.CountSingle(item as MgtSimpleProduct, false);
            }
        }

        if (e.NewItems != null)
        {
            foreach (var item in e.NewItems)
            {
                SearchTree.CountSingle(item as MgtSimpleProduct, true);
            }
        }
    }



    /// <summary> 通过存储过程读取商品完整信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public MgtProduct GetFullInfo(int id)
    {
        // Ids of zero or below are rejected before reaching the DAL.
        if (id <= 0)
            throw new ArgumentOutOfRangeException("id");

        return _dal.GetFullInfo(id);
    }

   

    #region base override
    /// <summary>
    /// Creates the API and DAL for this shop and fixes the attribute-set cache path.
    /// </summary>
    protected override void OnInit()
    {
        _api = APIFactory.APIFactory.CreateProductAPI((ONLINE_SHOP)CurrentShop);
        _dal = JSON.GTA.Magento.DAL.DALFactory.EnsureInstance().CreateProductDAL((ONLINE_SHOP)CurrentShop);
        
        _attributeSetPath = System.IO.Path.Combine(CurrentShop.GetShopDBPath(true), "attrSet.xml");

    }

    /// <summary>
    /// A null array still produces an empty collection, so Items is non-null after this runs and
    /// Find, OnUpdateItem and Delete can use it.
    /// </summary>
    protected override void OnCallback(MgtSimpleProduct[] value)
    {
        if (value != null)
            Items = new ObservableCollection<MgtSimpleProduct>(value);
        else
            Items = new ObservableCollection<MgtSimpleProduct>();
    }


    /// <summary>
    /// Attribute-set failures are swallowed so the product list still loads. Only the summary list
    /// is returned.
    /// </summary>
    protected override MgtSimpleProduct[] OnLoad()
    {
        try
        {
            ReadAttributeSets();
        }
        catch
        {

        }
        return _dal.GetSummaryList();
    }

    /// <summary>
    /// Refresh reloads the summary list only and leaves the cached AttributeSet alone.
    /// </summary>
    protected override MgtSimpleProduct[] OnRefresh()
    {
        return _dal.GetSummaryList();
    }

    #endregion

    #region Download - 下载产品数据 - 任务处理
    #region 概述
    /*
        ■API提供下载 -> 
        ├新的商品，下载
        ├已有的，按覆盖策略处理
        └线上已不存在的，在本地标记为删除
     */
    #endregion

    /// <summary> 开始全部下载（任务处理）
    /// </summary>
    /// <param name="isCover"></param>
    public void Download(bool isCover)
    {
        // Returns without queuing a task while IsRunning is set.
        if (IsRunning)
            return;

        string taskName = string.Format(isCover ? lang.DownloadProductTaskNameFormatCover : lang.DownloadProductTaskNameFormatNotCover, CurrentShop);

        // The download runs as a GTATask calling OnDownload, with isCover passed as its argument.
        TaskEngine.AddTask(new GTATask(taskName,
            new Action<bool, GTATask>(OnDownload), true, true, isCover));

    }

    /// <summary> 导入其他平台的产品(阿里巴巴【专门】)
    /// </summary>
    /// <param name="items"></param>
    public void ImprotForShop(ICrossPlatform[] items,GTATask task=null)
    {
        // An empty array is treated the same as null.
        if (items == null || items.Length == 0)
            throw new ArgumentNullException("selectedItems");
        // With no task, the method wraps itself in a new GTATask with items as its parameter,
        // queues it and returns. The import loop below runs only when a task is passed in.
        if (task == null)
        {
            task = new GTATask(string.Format("{0} - 网店交互", this.CurrentShop),
          new Action<ICrossPlatform[], GTATask>(ImprotForShop), true, true);
            task.AddMethodParas(items);
            TaskEngine.AddTask(task);
            return;
        }

        int sucessCount = 0;
        for (int i = 0; i < items.Length; i++)
        {
            task.CheckIsPause();

            task.Message = string.Format("正在导入第{0}/{1}个产品……", i + 1, items.Length);

            // The Product module check runs before each item. Only AliProduct items are converted
            // and saved, so sucessCount counts products actually saved, not items seen.
            if (VerifyHelper.Verify(Modules.Product, true, true))
            {
                if (items[i] is AliProduct)
                {
                    // ConvertTo marks the product New, so Save leaves that status unchanged.
                    Save(ConvertTo((AliProduct)items[i]));

                    sucessCount++;
                }

            }
        }

        task.Message = string.Format("已成功导入{0}个产品", sucessCount);
    }

    /// <summary> 转换成magento产品
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <returns></returns>
    private MgtProduct ConvertTo(AliProduct sourceItem)
    {
        if (sourceItem == null)
            throw new ArgumentNullException("sourceItem");

        MgtProduct retVal = new MgtProduct();

        retVal.Subject = sourceItem.Subject;
        retVal.ShortDescription = sourceItem.Subject;

        NameValueCollection tempParas = new NameValueCollection();

        // A property with a chosen value uses that value's English name, unless the value is
        // flagged IsOther, in which case it is skipped. A property with no chosen value uses its
        // free-text AttrValue if it is not blank.
        if (sourceItem.PropertyList != null)
        {
            foreach (var item in sourceItem.PropertyList)
            {
                if (item.Attribute != null)
                {
                    if (item.AttributeValue != null)
                    {
                        if (!item.AttributeValue.IsOther)
                            tempParas.Add(item.Attribute.Names.NameEn, item.AttributeValue.Names.NameEn);
                    }
                    else if (!string.IsNullOrWhiteSpace(item.AttrValue))
                        tempParas.Add(item.Attribute.Names.NameEn,item.AttrValue);
                }
            }
        }

        //自定义参数
        if (sourceItem.CustomPropertyList != null && sourceItem.CustomPropertyList.Count > 0)
        {
            foreach (var item in sourceItem.CustomPropertyList)
            {
                // NameValueCollection joins repeated keys, so a custom name that matches a
                // property name shows both values, comma-separated, in one table row.
                tempParas.Add(item.Name, item.Value);
            }
        }

        //去掉详情中的链接地址
        System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex("href\\s*=\\s*(['\"]).*?\\1", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Multiline);

        if (tempParas.Count > 0)
        {
            StringBuilder buiDescription = new StringBuilder();

            buiDescription.AppendLine("<Table>");

            foreach (string key in tempParas.AllKeys)
            {
                // Keys and values are HTML-encoded; the Detail text appended after the table is
                // not encoded.
                buiDescription.AppendLine(string.Format("    <TR><TD>{0}</TD><TD>{1}</TD></TR>", System.Web.HttpUtility.HtmlEncode(key), System.Web.HttpUtility.HtmlEncode(tempParas[key])));
            }

            buiDescription.AppendLine("</Table>");


            buiDescription.Append(regExp.Replace(sourceItem.Detail, "#")); 

            retVal.Description = buiDescription.ToString();

        }
        else
            retVal.Description = regExp.Replace(sourceItem.Detail, "#"); 
                

        //A
        retVal.Quantity = 10000;   //现在默认统一为10000

        // The product price is the source's MaxPrice.
        retVal.Price = sourceItem.MaxPrice;

        //B
        if (sourceItem.SkuPropertyList != null && sourceItem.SkuPropertyList.Count > 0)
        {
            List<MgtProductOption> listItems = new List<MgtProductOption>();

            // Rows missing an attribute or value are dropped. The rest are grouped by attribute,
            // giving one required drop-down per attribute. Example: Color/Red, Color/Blue and
            // Size/M give two options, Color with Red and Blue, and Size with M. Each field title
            // prefers the custom value text over the value's English name.
            foreach (var item in sourceItem.SkuPropertyList.Where(s => s.Attr != null && s.AttrValue != null).GroupBy(s => s.Attr))
            {
                listItems.Add(new MgtProductOption()
                {
                    Title = item.Key.Names.NameEn,
                    Type = MgtProductOptionType.DropDown,
                    IsRequire = true,
                    Fields = item.Select(tmp => new MgtProductOptionField(true) { Title = string.IsNullOrWhiteSpace(tmp.CustomAttrValue) ? tmp.AttrValue.Names.NameEn : tmp.CustomAttrValue }).ToArray()

                });
            }

            retVal.Options = listItems.ToArray();
        }

        //C
        if (sourceItem.SkuPriceList != null && sourceItem.SkuPriceList.Count > 0)
            retVal.Sku = sourceItem.SkuPriceList.Select(tmp => tmp.SkuCode).Where(tmp => !string.IsNullOrWhiteSpace(tmp)).FirstOrDefault();
        else
            retVal.Sku = sourceItem.SkuCode;

        //D - 实际库存由自有存货决定，这里统一填有库存
        retVal.Stock = MgtProductStock.InStock;

        //E - 状态
        retVal.Status = MgtProductStatus.Enabled; 

        //F - 税类
        retVal.TaxClassId =MgtProductTaxClass.None;

        //G
        retVal.Visibility = MgtProductVisibility.CategoryAndSearch;

        //H - 商品重量
        retVal.Weight = sourceItem.GrossWeight;

        //设置本地状态
        retVal.LocalStatus = MgtProductLocalStatus.New;

        retVal.FromShopType = ShopType.Ali;

        //ROW 3 - 图片
        if (sourceItem.Images != null && sourceItem.Images.Length > 0)
        {
            MgtProductAttributeMedia[] images = new MgtProductAttributeMedia[sourceItem.Images.Length];

            for (int i = 0; i < images.Length; i++)
            {
                images[i] = new MgtProductAttributeMedia()
                {
                    Uri = sourceItem.Images[i].ImageUri
                };
            }

            // The first image becomes the main image and gets all three image roles; the other
            // images get no roles.
            retVal.Image = images[0].Uri; //主图片

            images[0].Types = new string[]
            {
                "image", "small_image", "thumbnail"
            }; //第一张图作为默认图片

            retVal.Images = images; 
        }


        //ROW 4- 来源
        if (sourceItem.SourceList != null)
        {
            // Copies each source's title, link and remark into a new array of the same length.
            retVal.Sources = new MgtProductSource[sourceItem.SourceList.Length];
            for (int i = 0; i < sourceItem.SourceList.Length; i++)
            {
                retVal.Sources[i] = new MgtProductSource()
                {
                    Title = sourceItem.SourceList[i].Title,
                    Uri = sourceItem.SourceList[i].Uri,
                    Remark = sourceItem.SourceList[i].Remark
                };
            }                
        } 

        return retVal;
    }

    /// <summary> 从网上下载ＰＲＯＤＵＣＴ数据(程序内部任务)
    /// </summary>
    /// <param name="isCover"></param>
    private void OnDownload(bool isCover, GTATask task)
    {
        task.Message = lang.DownloadProductListMessage;

        //准备所有网店上的产品编号
        int[] onlineProductIds = _api.GetProductIds();

        //处理网店里不再存在的产品
        AppContext.asyncOperation.SynchronizationContext.Send(ProcessOnlineDelete, onlineProductIds);

        //下载线上存在的产品
        DownloadByIds(isCover, task, onlineProductIds, false);
    }

    /// <summary> 通过产品编号下载
    /// </summary>
    /// <param name="isCover"></param>
    /// <param name="task"></param>
    private void DownloadByIds(bool isCover, GTATask task, int[] productIds, bool isDownloadError)
    {
        int download = 0;
        int ignore = 0;

        List<int> errIds = new List<int>();

        for (int i = 0; i < productIds.Length; i++)
        {
            task.CheckIsPause();

            //进度汇报
            task.Message = string.Format(isDownloadError ? lang.DownloadErrorProductTaskMessageFormat : lang.DownloadProductTaskMessageFormat, productIds.Length, i + 1, download, errIds.Count, ignore);

            // Find runs through the synchronization context rather than on the task's thread.
            MgtSimpleProduct localItem = AppContext.asyncOperation.SynchronizationContext.Send(Find, productIds[i]);

            //如果是覆盖策略　或者　本地无此产品
            if (isCover || localItem == null)
            {
                try
                {
                    DownloadSingle(productIds[i], localItem);
                    download++;
                }
                catch (Exception ex)
                {
                    // Each failure is reported and recorded, and the loop moves on to the next id.
                    ExceptionHelper.OnProcess(this, ex);

                    errIds.Add(productIds[i]);
                }
            }
            else
                //如果不是覆盖策略　并且　本地有此产品
                ignore++;
        }

        //处理下载错误的产品
        if (errIds.Count > 0 && !isDownloadError)
        {
            DownloadByIds(isCover, task, errIds.ToArray(), true);
        }

        if (!isDownloadError)
        {
            // Reports the counts from this first pass.
            task.Message = string.Format(lang.DownloadProductTaskFinishMessageFormat, download, errIds.Count, ignore);
        }
    }


    /// <summary> 在产品列表中查找Ｐｒｏｄｕｃｔ
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    private MgtSimpleProduct Find(int productId)
    {
        return Items.SingleOrDefault(temp => temp.ProductId == productId);
    }

    /// <summary> 线上已删除产品与本地同步处理
    /// </summary>
    /// <param name="val"></param>
    private void ProcessOnlineDelete(object val)
    {
        if (val is int[])
        {
            int[] onlineIds = val as int[];

            //转换成列表，加速数据检查
            List<MgtSimpleProduct> localItems = new List<MgtSimpleProduct>();

            //准备本地不是被删除状态，但是已经不线上存在的产品编号
            foreach (var item in Items)
            {
                if (item.ProductId.HasValue)
                {
                    if (!onlineIds.Contains(item.ProductId.Value)
                        && item.LocalStatus != MgtProductLocalStatus.Delete
                    )
                        localItems.Add(item);
                }
            }

            //处理标记为本地删除的产品
            if (localItems.Count > 0)
            {
                UpdateLocalStatus(localItems.ToArray(), MgtProductLocalStatus.Delete);
            }
        }
    }

    /// <summary> 下载单个产品
    /// </summary>
    /// <param name="productId"></param> 
    /// <param name="source"></param>
    /// <returns></returns>
    private MgtProduct DownloadSingle(int productId, MgtSimpleProduct source)
    {
        MgtProduct ret = _api.GetFullInfo(productId);

        //保持Id一致性
        if (source != null)
            ret.Id = source.Id;

        OnSave(ret);

        return ret;

    }

    /// <summary> 选中下载
    /// </summary>
    /// <param name="products"></param>
    public void Download(MgtSimpleProduct[] products)
    {
        if (products == null || products.Length == 0)
            throw new ArgumentNullException("products");

        IsRunning = true;

        ThreadProxy.Execute(items =>
        {
            for (int i = 0; i < items.Length; i++)
            {
                RunMessage = string.Format(lang.DownloadProductMessageFormat, i + 1, items.Length);

                if (items[i].ProductId.HasValue)
                    DownloadSingle(items[i].ProductId.Value, items[i]);
            }
        }, products, result =>
        {
            if (result.HasError)
            {
                ExceptionHelper.OnProcess(this, result.Error);
            }
            IsRunning = false;
        });
    }

    /// <summary> 下载单个产品(界面任务)
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public MgtProduct DownloadSingle(int productId)
    {
        return DownloadSingle(productId, AppContext.asyncOperation.SynchronizationContext.Send(Find, productId));
    }

    #endregion

    #region Save - 保存产品数据
    /// <summary> 保存产品数据
    /// </summary>
    /// <param name="item"></param>
    public void Save(MgtProduct item)
    {
        // An edited product that was in sync online is marked Update so it shows as changed
        // locally; other statuses are kept.
        if (item.LocalStatus == MgtProductLocalStatus.Online)
            item.LocalStatus = MgtProductLocalStatus.Update;

        OnSave(item);
    }

    /// <summary>
    /// Writes to the DAL first, then copies the result into Items through the synchronization
    /// context, so list and tree counts change only after a successful save.
    /// </summary>
    private void OnSave(MgtProduct item)
    {
        if (item == null)
            throw new ArgumentOutOfRangeException("item");

        _dal.Save(item);
        AppContext.asyncOperation.SynchronizationContext.Send(UpdateItem, item);


    }

    /// <summary> 数据项在列表中更新
    /// </summary>
    /// <param name="value"></param>
    private void UpdateItem(object value)
    {
        if (value is MgtSimpleProduct)
            OnUpdateItem((MgtSimpleProduct)value);

        else if (value is MgtProduct)
            OnUpdateItem(new MgtSimpleProduct((MgtProduct)value));

        else throw new ArgumentOutOfRangeException("value");
    }

    /// <summary>
    /// Matches on the local Id, not ProductId. An existing entry is replaced in place, which raises
    /// a Replace change, and a new one is appended.
    /// </summary>
    private void OnUpdateItem(MgtSimpleProduct item)
    {
        //检查一下集合项中是否包括item
        int index = Items.IndexOfForThread(temp => temp.Id == item.Id);

        //有就把Items中的对象替换
        if (index != -1)
            Items[index] = item;
        //没有才增加item
        else
            Items.Add(item);
    }
    #endregion

    #region 多例
    /// <summary>
    /// Returns the cached instance for this shop, creating and storing it on first request, so all
    /// callers for one shop share the same Items and SearchTree.
    /// </summary>
    public static MgtProductBll CreateInstance(OnlineShop currentShop)
    {
        MgtProductBll  retVal;
        var key = currentShop;

        if (!_dict.TryGetValue(key, out retVal))
        {
            retVal = new MgtProductBll(currentShop);
            _dict[key] = retVal;
        }

        return retVal;
    }

    private static Dictionary<OnlineShop, MgtProductBll> _dict = new Dictionary<OnlineShop, MgtProductBll>();
    #endregion

    #region 产品发布 - Publish
    /// <summary> 发布单个产品
    /// </summary>
    /// <param name="value"></param>
    public void Publish(MgtProduct value)
    {
        Publish(value, true);
    }

    /// <summary>
    /// Saves locally, loads the attribute set if needed, publishes, and on success sets Online and
    /// clears ErrorMessage. A non-blank Error is thrown so the catch records it as ErrorMessage.
    /// The finally block saves again, so both the new status and any error message are stored. With
    /// isProcessError false the exception is rethrown to the caller.
    /// </summary>
    private void Publish(MgtProduct value,bool isProcessError)
    {
        try
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string error = value.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                //本地信息
                OnSave(value);

                //准备属性集
                if (AttributeSet == null)
                    ReadAttributeSets();

                // Without a loaded attribute set, the fixed id 4 is sent instead.
                if (AttributeSet != null)
                    _api.Publish(value, AttributeSet.AttrSetId);
                else
                    _api.Publish(value, 4); //默认属性集
                
                //刷新本地状态
                value.LocalStatus = MgtProductLocalStatus.Online;
                value.ErrorMessage = null;
            }
            else 
                throw new Exception(error);

        }
        catch (Exception ex) {
            value.ErrorMessage = ex.Message;

            if (isProcessError)
            {
                ExceptionHelper.OnProcess(this, ex);
            }
            else
                throw ex;
        }
        finally
        {
            OnSave(value);
        }
    }

    /// <summary> 多个产品发布
    /// </summary>
    /// <param name="products"></param>
    public void Publish(MgtSimpleProduct[] products)
    {
        if (products == null || products.Length == 0)
            throw new ArgumentNullException("products");

        IsRunning = true;
        ThreadProxy.Execute(OnPublish, products,DefaultCallback);
    }

    private void DefaultCallback(ThreadProxyCallbackResult result)
    {
        IsRunning = false;

        if (result.HasError)
        {
            ExceptionHelper.OnProcess(this, result.Error);
        }
    }

    /// <summary>
    /// Reloads each product in full from the DAL before publishing. Publish errors only increase
    /// countError, but GetFullInfo runs outside the try, so a failure there ends the loop and goes
    /// to DefaultCallback.
    /// </summary>
    private void OnPublish(MgtSimpleProduct[] items)
    {
        int countError = 0;
        int countSuccess = 0;

        for (int i = 0; i < items.Length; i++)
        {
            RunMessage = string.Format(lang.PublishProductTaskMessageFormat, i + 1, items.Length, countSuccess, countError);

            //准备完整的信息
            MgtProduct source = GetFullInfo(items[i].Id);
            try
            {
                Publish(source,false);
                countSuccess++;
            }
            catch
            {
                countError++;
            }
        }

        RunMessage = string.Format(lang.PublishProductTaskFinishMessageFormat, countSuccess, countError);
    }
    #endregion

    #region 产品复制
    /// <summary>
    /// Clears the local Id and online ProductId and marks the product New, so the saved copy
    /// carries none of the source's identity.
    /// </summary>
    public void SaveAs(MgtProduct value)
    {
        value.Id = 0;
        value.ProductId = null;
        value.LocalStatus = MgtProductLocalStatus.New;

        OnSave(value);
    }


    #endregion

    #region Filter - 查询商品数据
    public event EventHandler TriggerFilter;
    protected void OnTriggerFilter()
    {
        if (TriggerFilter != null)
            TriggerFilter(this, EventArgs.Empty);
    }

    /// <summary>
    /// The item must pass both the selected tree node's filter and the text search. This needs
    /// CurrentSearchItem to have been set by a Selected event.
    /// </summary>
    public bool Filter(object value)
    {
        MgtSimpleProduct item = (MgtSimpleProduct)value;

        return CurrentSearchItem.Filter(item) && SearchFilter(item);
    }

    

    /// <summary>
    /// A blank search matches everything. Otherwise the text must appear in the Sku or Subject,
    /// ignoring case. Example: "abc" matches the subject "New ABC Pen".
    /// </summary>
    private bool SearchFilter(MgtSimpleProduct item)
    {
        string txt = SearchValue;

        //文本检索
        return
            string.IsNullOrWhiteSpace(txt) //不需要检查
            || (item.Sku != null && item.Sku.IndexOf(txt, StringComparison.CurrentCultureIgnoreCase) != -1) //是否条形码
            || (item.Subject != null && item.Subject.IndexOf(txt, StringComparison.CurrentCultureIgnoreCase) != -1) //产品标题
            || false
        ; //支持新属性，直接在这儿写就可以了
    }


    /// <summary> 查询文本内容
    /// </summary>
    public string SearchValue 
    { 
        get{ return _searchValue;}
        // Stores the trimmed text and raises PropertyChanged only when the incoming value differs
        // from the stored one.
        set 
        {
            if (_searchValue != value)
            {
                if (value != null)
                    _searchValue = value.Trim();
                else
                    _searchValue = null;

                OnPropertyChanged("SearchValue");
            }
        }
    }
    private string _searchValue;



    #endregion

    #region Delete - 产品删除
    /// <summary>
    /// In the Delete tree node, products are removed from the DAL and the list for good. In any
    /// other node they are only marked Delete, which moves them into the Delete node.
    /// </summary>
    public void Delete(MgtSimpleProduct[] products)
    {
        if (products == null || products.Length == 0)
            throw new ArgumentNullException("products");

        if (CurrentSearchItem.Key == MgtProductTreeKey.Delete)
        {
            _dal.Remove(products);

            //更新界面
            foreach (var item in products)
            {
                Items.RemoveForThread(item);
            }
        }
        else
        {
            UpdateLocalStatus(products, MgtProductLocalStatus.Delete);
        }

    }

    /// <summary>
    /// Each product is removed, given its new status, and then added again. The removal is counted
    /// under the old status and the add under the new one, so tree counts move between nodes.
    /// Setting the status before removing would skip that correction.
    /// </summary>
    private void UpdateLocalStatus(MgtSimpleProduct[] products, MgtProductLocalStatus localStatus)
    {
        _dal.UpdateLocalState(products, localStatus);
        for (int i = 0; i < products.Length; i++)
        {
            Items.RemoveForThread(products[i]);
            products[i].LocalStatus = localStatus;
            Items.AddForThread(products[i]);
        }
    }

    #endregion

    #region Restore - 恢复商品

    /// <summary>
    /// Products that exist online go back to Update; products never published go back to New.
    /// </summary>
    public void Restore(MgtSimpleProduct[] products)
    {
        if (products == null || products.Length == 0)
            throw new ArgumentNullException("products");

        List<MgtSimpleProduct> listProduct = new List<MgtSimpleProduct>();
        List<MgtSimpleProduct> listProductInfo = new List<MgtSimpleProduct>();

        foreach (var item in products)
        {
            if (item.ProductId.HasValue)
                listProduct.Add(item);
            else
                listProductInfo.Add(item);
        }

        if (listProduct.Count > 0)
        {
            UpdateLocalStatus(listProduct.ToArray(), MgtProductLocalStatus.Update);
        }

        if (listProductInfo.Count > 0)
        {
            UpdateLocalStatus(listProductInfo.ToArray(), MgtProductLocalStatus.New);
        }

    }
    #endregion

    #region Modify - 商品批量操作
    /// <summary> 编辑产品条形码
    /// </summary>
    /// <param name="product"></param>
    /// <param name="sku"></param>
    public MgtSimpleProduct UpdateSku(MgtSimpleProduct product, string sku)
    {
        // A new summary with the changed SKU replaces the old entry through UpdateItem. If the DAL
        // reports no update, null is returned and the list is untouched.
        if (_dal.UpdateSku(product.Id, sku))
        {
            MgtSimpleProduct retVal = new MgtSimpleProduct(
                product.Id, product.ProductId, sku, product.Subject, product.Image, product.Weight, product.Status,
                    product.Visibility, product.Price, product.Quantity, product.Stock, product.CategoryIds, product.LocalStatus, product.ErrorMessage);


            AppContext.asyncOperation.SynchronizationContext.Send(UpdateItem, retVal);

            return retVal;
        }

        return null;

    }

    /// <summary> 编辑产品分类
    /// </summary>
    /// <param name="product"></param>
    /// <param name="categoryIds"></param>
    /// <returns></returns>
    public MgtSimpleProduct UpdateCategory(MgtSimpleProduct product, int[] categoryIds)
    {
        // Same pattern as UpdateSku, with the category ids replaced.
        if (_dal.UpdateCategory(product.Id, categoryIds))
        {
            MgtSimpleProduct retVal = new MgtSimpleProduct(
                product.Id, product.ProductId, product.Sku, product.Subject, product.Image, product.Weight, product.Status,
                    product.Visibility, product.Price, product.Quantity, product.Stock, categoryIds, product.LocalStatus, product.ErrorMessage);


            AppContext.asyncOperation.SynchronizationContext.Send(UpdateItem, retVal);

            return retVal;
        }


        return null;

    }

    /// <summary> 通过产品编号更新身份编号(店铺)
    /// </summary>
    /// <param name="items"></param>
    public void UpdateOnlineIdsBySku(MgtSimpleProduct[] items)
    {
        // Runs on a ThreadProxy thread. Only New products with a SKU are looked up online. A
        // positive online id is stored by the DAL, and the returned item is copied into Items. The
        // counter in RunMessage is 1-based and counts every item, including skipped ones.
        IsRunning = true;

        ThreadProxy.Execute(datas =>
        {
            int i = 0;
            foreach (var item in datas)
            {
                i++;
                RunMessage = string.Format(lang.UpdateOnlineIdsBySku, i);

                if (item.LocalStatus == MgtProductLocalStatus.New && !string.IsNullOrWhiteSpace(item.Sku))
                {
                    int? productId = _api.GetProductId(item.Sku);
                    if (productId.HasValue && productId.Value > 0)
                    {
                        AppContext.asyncOperation.SynchronizationContext.Send(UpdateItem,_dal.UpdateOnlineIdBySku(item.Sku,productId.Value));
                    }

                }
            }
        }, items, DefaultCallback);
    }

    #endregion

    #region 多媒体
    /// <summary> 通过产品编号,直接读取商品所有媒体资料
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public MgtProductSource[] GetProdcutSourceByProductId(int productId)
    {
        // Reads sources from the DAL without touching Items.
        return _dal.GetProdcutSourceByProductId(productId);
    }
    #endregion
}
}
