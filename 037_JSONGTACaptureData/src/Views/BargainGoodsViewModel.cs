/*
 * View model for a goods browsing window. It fetches either a recommended offer list or search
 * results one page at a time through ThreadProxy. Each callback clears the waiting flag, reports
 * errors in a message box, and passes results to DatasConvert, which updates Datas and the owner
 * window's next button. Changing PageIndex triggers the next fetch, and IsSearch decides between
 * the stored search and the recommended list. Finding similar offers and adding an offer to the
 * collection box follow the same waiting-flag and callback pattern.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using GTA.Collect.Model.Product;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.CaptureData.Views
{
  public  class BargainGoodsViewModel : INotifyPropertyChanged
    {
      /// <summary>
      /// The event uses explicit accessors over this delegate field so that the field can carry
      /// NonSerialized and its handlers are left out of serialization.
      /// </summary>
      [NonSerialized]
      private PropertyChangedEventHandler _propertyChanged;

      public event PropertyChangedEventHandler PropertyChanged
      {
          add { this._propertyChanged += value; }
          remove { this._propertyChanged -= value; }
      }
      protected virtual void OnPropertyChanged(string propertyName)
      {
          if (this._propertyChanged != null)
          {
              this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
          }
      }
      private Union1688Goods[] _datas;

      public Union1688Goods[] Datas
      {
          get { return _datas; }
          set
          {
              // Setters raise PropertyChanged only when the value actually changes.
              if (this._datas != value)
              {
                  this._datas = value;
                  this.OnPropertyChanged("Datas");
              }
          }
      }


      private string _waitMessage;

      public string WaitMessage
      {
          get { return _waitMessage; }
          set
          {
              if (this._waitMessage != value)
              {
                  this._waitMessage = value;
                  this.OnPropertyChanged("WaitMessage");
              }
          }
      }


      private bool _isWaiting;

      public bool IsWaiting
      {
          get { return _isWaiting; }
          set
          {
              if (this._isWaiting != value)
              {
                  this._isWaiting = value;
                  this.OnPropertyChanged("IsWaiting");
              }
          }
      }

      /// <summary>
      /// Also the page size sent to the load and search calls, and the threshold DatasConvert uses
      /// to decide whether another page exists.
      /// </summary>
      private int _pageSize = 35;

      public int PageSize
      {
          get { return _pageSize; }
          set
          {
              if (this._pageSize  != value)
              {
                  this._pageSize = value;
                  this.OnPropertyChanged("PageSize");
              }
          }
      }

      private int _pageIndex = 1;

      public int PageIndex
      {
          get { return _pageIndex; }
          set
          {
              // Changing the page re-fetches at once: after a successful search the stored
              // UnionSearch is reused with the new page number, otherwise the recommended list is
              // reloaded. Assigning the same page does nothing.
              if (this._pageIndex  != value)
              {
                  this._pageIndex = value;
                  this.OnPropertyChanged("PageIndex");
                  if (IsSearch)
                  {
                      UnionSearch.pageNo = PageIndex;
                      Serch(UnionSearch);
                  }
                  else
                  {
                      Load();
                  }
                 

              }
          }
      }

      private int _pageCount;

      public int PageCount
      {
          get {
          
          return _pageCount;
          
          
          }
          set
          {
              if (this._pageCount != value)
              {
                  this._pageCount = value;
                  this.OnPropertyChanged("PageCount");
              }
          }
      }

      private string _serchText;

      public string SearchText
      {
          get {
              return _serchText;
           }
          set
          {
              if (this._serchText != value)
              {
                  this._serchText = value;
                  this.OnPropertyChanged("SearchText");
              }
          }
      }

      /// <summary>
      /// Filled with every value of the SearchType enum, for the search type picker.
      /// </summary>
      private SearchType[] _searchTypes = Enum.GetValues(typeof(SearchType)).Cast<SearchType>().ToArray();

      public SearchType[] SearchTypes
      {
          get { return _searchTypes; }
          set
          {
              if (this._searchTypes != value)
              {
                  this._searchTypes = value;
                  this.OnPropertyChanged("SearchTypes");
              }
          }
      }


      private SearchType _searchType;

      public SearchType SearchType
      {
          get {
          return _searchType;
          }
          set
          {
              if (this._searchType != value)
              {
                  this._searchType = value;
                  this.OnPropertyChanged("SearchType");
              }
          }
      }

      /// <summary>
      /// Set only by the load and search callbacks, so it records which kind of fetch last
      /// succeeded; a failed call leaves it unchanged.
      /// </summary>
      public bool IsSearch { get; set; }

      public UnionSearch UnionSearch { get; set; }

      BargainGoods Ownm;
      public BargainGoodsViewModel(BargainGoods ownm)
      {

          // Ownm is assigned before any Load because DatasConvert writes to the owner's next
          // button.
          Ownm = ownm;
          // With no members, the user is sent to AlibabaShopManager; if there are still none
          // afterwards, the owner's grid is disabled and nothing is loaded.
          if (CollectAPI.CreateInstance().GetAlibabaMembers().Length == 0)
          {
              //没有1688账户
              MessageBoxHelper.ShowMessage("当前账号没有授权1688");
              AlibabaShopManager alibabaShopManager = new AlibabaShopManager();
              alibabaShopManager.ShowDialog();
              if (CollectAPI.CreateInstance().GetAlibabaMembers().Length == 0)
              {
                  Ownm._grid.IsEnabled = false;
              }
              else
              {
                  Load();
              }
             
          }
          else
          {
              Load();
          }
          
      }
      public void Load()
      {
          IsWaiting = true;
          WaitMessage = "正在加载数据....";
          // Runs GetCpsRecommendOfferList with PageIndex and the page size through ThreadProxy,
          // and LoadCallbackMethod receives the result.
          ThreadProxy.Execute<int, int, Union1688Goods[]>(CollectAPI.CreateInstance().GetCpsRecommendOfferList, PageIndex, _pageSize, LoadCallbackMethod);
      }
      public void GetCpsRecommendSameOfferList(Union1688Goods union)
      {
          IsWaiting = true;
          WaitMessage = "正在查找相似....";
          ThreadProxy.Execute<Union1688Goods, Union1688Goods[]>(CollectAPI.CreateInstance().GetCpsRecommendSameOfferList, union, GetCpsRecommendSameOfferListCallbackMethod);
      }

      private void GetCpsRecommendSameOfferListCallbackMethod(ThreadProxyCallbackResult obj)
      {
          // IsWaiting is cleared before the error check so the wait state ends on both success and
          // failure; the other callbacks follow the same order.
          IsWaiting = false;
          if (obj.HasError)
          {
              MessageBoxHelper.ShowMessage(obj.Error.Message);
              return;
          }
          var res = obj.Result as Union1688Goods[];
          // A non-empty result opens SimilarGoods modally; an empty one only shows a message.
          if (res.Length != 0)
          {
              SimilarGoods similar = new SimilarGoods(res);
              similar.ShowDialog();
          }
          else
          {
              MessageBoxHelper.ShowMessage("相似产品为零");
          }
      }
      public void Save(Union1688Goods data)
      {
          IsWaiting = true;
          WaitMessage = "正在加入采集箱....";
          // The offer is mapped into a CollectionInfo, with OfferId turned into the string
          // ProductId and the platform fixed to Alibaba.
          ThreadProxy.Execute<CollectionInfo, bool>(CollectAPI.CreateInstance().SaveAlibaba, new CollectionInfo()
          {
              ProductId = data.OfferId.ToString(),
              Url = data.LongClickUrl,
              Image=data.ImgUrl,
              Title=data.Title,
              PlatFormType=PlatFormType.Alibaba
          }, SaveCallbackMethod);
      }

      private void SaveCallbackMethod(ThreadProxyCallbackResult obj)
      {
          IsWaiting = false;
          if (obj.HasError)
          {
              MessageBoxHelper.ShowMessage(obj.Error.Message);
              return;
          }
          MessageBoxHelper.ShowMessage("加入采集箱成功");
      }

      private void LoadCallbackMethod(ThreadProxyCallbackResult obj)
      {
          IsWaiting = false;
          if (obj.HasError)
          {
              MessageBoxHelper.ShowMessage(obj.Error.Message);
              return;
          }
          var res = obj.Result as Union1688Goods[];
          IsSearch = false;
          DatasConvert(res);
      }

      public void DatasConvert(Union1688Goods[] union1688Goods)
      {
          // Next is re-enabled first, then disabled when the page is empty or shorter than
          // PageSize, which is treated as the last page: with PageSize 35, 20 items disable it and
          // 35 items keep it on.
          Ownm.next.IsEnabled = true;
          Datas = union1688Goods;
          if (union1688Goods.Length == 0)
          {
              Ownm.next.IsEnabled = false;
          }
          else
          {
              if (union1688Goods.Length < PageSize) {

                  Ownm.next.IsEnabled = false;
              }
          }

      }

      internal void Serch()
      {
          // Blank or whitespace text falls back to the unfiltered recommended list.
          if (string.IsNullOrWhiteSpace(SearchText))
          {
              Load();
              return;
          }
          // The query starts from the current PageIndex and is kept in UnionSearch so later page
          // changes can repeat it with a new pageNo.
          UnionSearch = new UnionSearch()
         {
             pageNo = PageIndex,
             pageSize = PageSize,
             SearchText=SearchText.Trim(),
             Type=SearchType
         };
          Serch(UnionSearch);
      }

      internal void Serch(UnionSearch search)
      {
          IsWaiting = true;
          WaitMessage = "正在查找相似....";
          ThreadProxy.Execute<UnionSearch, Union1688Goods[]>(CollectAPI.CreateInstance().SearchProduct, search, SerchCallbackMethod);
      }

      private void SerchCallbackMethod(ThreadProxyCallbackResult obj)
      {
          IsWaiting = false;
          if (obj.HasError)
          {
              MessageBoxHelper.ShowMessage(obj.Error.Message);
              return;
          }
          var res = obj.Result as Union1688Goods[];
          // Marks search mode so the PageIndex setter pages through this query instead of the
          // recommended list.
          IsSearch = true;
          DatasConvert(res);
      }

  }
}
