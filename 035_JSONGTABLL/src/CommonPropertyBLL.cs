/*
 * Keeps the saved common SKU property combinations in one shared, bindable collection. A single
 * instance is created on first EnsureInstance call; its constructor gets a DAL from the factory
 * and loads all stored properties into Datas. Save and Delete write through the DAL first and then
 * update Datas with the collection's thread-marshalling helpers, so the UI list mirrors the store.
 * IsWaiting, WaitMessage and SelectedItem are plain notifying properties for the view.
 */
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
  public class CommonPropertyBLL : INotifyPropertyChanged
  {
    #region 属性变更通知

    [NonSerialized]
    private PropertyChangedEventHandler _propertyChanged;


    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        this._propertyChanged += value;
      }

      remove
      {
        this._propertyChanged -= value;
      }
    }


    protected virtual void OnPropertyChanged(string propertyName)
    {
      this._propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    static CommonPropertyBLL instance = null;
    /// <summary>
    /// The instance is created on the first call and reused by every later call.
    /// </summary>
    public static CommonPropertyBLL EnsureInstance()
    {
      if (instance == null)
      {
        instance = new CommonPropertyBLL();
        return instance;
      }
      return instance;
    }

    readonly ICommonPropertyDAL _dal;
    public void Delete(CommonSkuProperty property)
    {
      // The store is changed before the in-memory list; if the DAL call throws, Datas is left
      // untouched.
      this._dal.DeleteCommonProperty(property.PropertyId);
      this.Datas.RemoveForThread(property);
    }

    private CommonPropertyBLL()
    {
      this._dal = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateCommonPropertyDAL();
      CommonSkuProperty[] propertys = this._dal.SelectCommonProperty();
      // A null or empty result still leaves Datas as an empty collection, so it is never null
      // after construction.
      if (propertys != null && propertys.Any())
      {
        this.Datas = new ObservableCollection<CommonSkuProperty>(propertys);
      }
      else
      {
        this.Datas = new ObservableCollection<CommonSkuProperty>();
      }
    }

    ObservableCollection<CommonSkuProperty> _datas;
    public ObservableCollection<CommonSkuProperty> Datas
    {
      get => this._datas;
      set
      {
        // Notifies only when a different collection instance is assigned; item changes are
        // reported by the ObservableCollection itself.
        if (this._datas != value)
        {
          this._datas = value;
          this.OnPropertyChanged(nameof(Datas));
        }
      }
    }

    #region IsWaiting 提示UI线程正在任务中
    /// <summary>
    /// 保存 是否正在等待子线程的响应结果
    /// </summary>
    bool _isWaiting;
    /// <summary>
    /// 保存 是否正在等待子线程的响应结果
    /// </summary>
    public bool IsWaiting
    {
      get => this._isWaiting;
      set
      {
        if (this._isWaiting != value)
        {
          this._isWaiting = value;
          this.OnPropertyChanged(nameof(IsWaiting));
        }
      }
    }
    #endregion

    #region WaitMessage 等待提示内容
    /// <summary>
    /// 保存 等待提示内容
    /// </summary>
    string _waitMessage;
    /// <summary>
    /// 保存 等待提示内容
    /// </summary>
    public string WaitMessage
    {
      get => this._waitMessage;
      set
      {
        if (this._waitMessage != value)
        {
          this._waitMessage = value;
          this.OnPropertyChanged(nameof(this.WaitMessage));
        }
      }
    }
    #endregion

    CommonSkuProperty _selectedItem;
    public CommonSkuProperty SelectedItem
    {
      get => this._selectedItem;
      set
      {
        if (this._selectedItem != value)
        {
          this._selectedItem = value;
          this.OnPropertyChanged(nameof(SelectedItem));
        }
      }
    }

    /// <summary>
    /// 保存属性组合
    /// </summary>
    /// <param name="commonSkuProperty"></param>
    public void Save(CommonSkuProperty commonSkuProperty)
    {
      this._dal.SaveCommonProperty(commonSkuProperty);
      // Matches on PropertyId, so saving an existing combination replaces its entry instead of
      // adding a duplicate.
      this.Datas.InsertOrReplaceForThread(commonSkuProperty, (x, y) => x.PropertyId == y.PropertyId);
    }
  }
}
