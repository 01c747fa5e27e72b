/*
 * Holds one blacklist record (tag count, whether it is the user's own list, buyer login id,
 * platform type and a list of reasons) for data binding. Each setter stores the new value and
 * raises PropertyChanged only when the value actually differs, so re-assigning the same value
 * stays silent.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
  public class AllBlackList : INotifyPropertyChanged
  {
    #region 属性变更通知

    /// <summary>
    /// Marked non-serialized so that subscribed handlers, such as UI bindings, are not carried
    /// along when the record is serialized.
    /// </summary>
    [System.NonSerialized()]
    private PropertyChangedEventHandler _propertyChanged;

    /// <summary>
    /// The accessors are written out by hand so that the NonSerialized attribute can sit on the
    /// backing delegate field.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add => this._propertyChanged += value;

      remove => this._propertyChanged -= value;
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // With no subscribers the delegate is null, so nothing is raised.
      if (_propertyChanged != null)
      {
        _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
    #region TagNumber 标签数

    private int _tagNumber;


    /// <summary>
    /// 标签数
    /// </summary>
    public int TagNumber
    {
      get => _tagNumber;
      set
      {
        if (_tagNumber != value)
        {
          _tagNumber = value;
          OnPropertyChanged(nameof(TagNumber));
        }
      }
    }
    #endregion
    #region IsMyBlackList 是否本人黑名单

    /// <summary>
    /// 是否本人黑名单
    /// </summary>
    private bool _isMyBlackList;

    /// <summary>
    /// 是否本人黑名单
    /// </summary>
    public bool IsMyBlackList
    {
      get => this._isMyBlackList;
      set
      {
        if (this._isMyBlackList != value)
        {
          this._isMyBlackList = value;
          this.OnPropertyChanged(nameof(this.IsMyBlackList));
        }
      }
    }
    #endregion
    #region BuyerLoginId 买家ID

    /// <summary>
    /// 买家ID
    /// </summary>
    private string _buyerLoginId;

    /// <summary>
    /// 买家ID
    /// </summary>
    public string BuyerLoginId
    {
      get => this._buyerLoginId;
      set
      {
        if (this._buyerLoginId != value)
        {
          this._buyerLoginId = value;
          this.OnPropertyChanged(nameof(this.BuyerLoginId));
        }
      }
    }
    #endregion
    #region PlatFormType 平台类型

    /// <summary>
    /// 平台类型
    /// </summary>
    private string _platFormType;

    /// <summary>
    /// 平台类型
    /// </summary>
    public string PlatFormType
    {
      get => this._platFormType;
      set
      {
        if (this._platFormType != value)
        {
          this._platFormType = value;
          this.OnPropertyChanged(nameof(this.PlatFormType));
        }
      }
    }
    #endregion
    #region Reasons 原因集合

    /// <summary>
    /// 原因集合
    /// </summary>
    private List<string> _reasons;

    /// <summary>
    /// 原因集合
    /// </summary>
    public List<string> Reasons
    {
      get => this._reasons;
      set
      {
        // The comparison is by reference, so adding to or removing from the current list raises no
        // notification; only assigning a different list instance does.
        if (this._reasons != value)
        {
          this._reasons = value;
          this.OnPropertyChanged(nameof(this.Reasons));
        }
      }
    }
    #endregion 
  }

}
