/*
 * Sorts orders into a fixed set of list categories and keeps a bindable title and count for each.
 * The constructor maps a CategoryName to a title, an optional local order state, a group and a
 * child-state flag. Filter then uses those values, with the order's marks, MSOrderBLL.IsException
 * and three visibility flags, to decide whether an order belongs to this category. Changes to
 * Title or Count raise PropertyChanged for the combined TitleCount as well, so a bound label stays
 * current. CreateCategories builds the standard set in display order.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    public class Category : INotifyPropertyChanged
    {
        string _title;
        int _count;
        string _titleCount;


        /// <summary>
        /// Each case sets only some properties, and Filter depends on which ones. All and Exception
        /// leave LocalState null and get their own branches in Filter. WaitApply, WaitAllot and
        /// ApplySuccess also leave LocalState null but set IsChildState, so they are matched by
        /// packet tracking numbers. A name with no case keeps a null Title and the default Group,
        /// and Filter never accepts an order for it.
        /// </summary>
        public Category(Ali.Entity.CategoryName name)
        {
            this.CategoryName = name;

            switch (name)
            {
                case Ali.Entity.CategoryName.All:
                    this.Title = Lang.OrderCategoryForAllTitle;
                    this.Group = Entity.OrderGroup.Query;
                    break;
                case Ali.Entity.CategoryName.None:
                    this.Title = Lang.OrderCategoryForNoneTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.None;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Other;
                    break;
                case Ali.Entity.CategoryName.CaiNiao:
                    this.Title = Lang.CaiNiaoTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.CaiNiao;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Other;
                    break;
                case Ali.Entity.CategoryName.WaitSend:
                    this.Title = Lang.OrderCategoryForWaitSendTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.WaitSend;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Processor;
                    break;
                case Ali.Entity.CategoryName.PackDelivery:
                    this.Title = Lang.OrderCategoryForPackDeliveryTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.PackDelivery;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Processor;
                    break;
                case Ali.Entity.CategoryName.SendOff:
                    this.Title = Lang.OrderCategoryForSendOffTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.SendOff;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Processor;
                    break;
                case Ali.Entity.CategoryName.Finish:
                    this.Title = Lang.OrderCategoryForFinishTitle;
                    this.LocalState = Ali.Entity.AliOrderLocalState.Finish;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Processor;
                    break;
                case Ali.Entity.CategoryName.Exception:
                    this.Title = Lang.OrderCategoryForExceptionTitle;
                    this.Group = JSON.GTA.Ali.Entity.OrderGroup.Other;
                    break;
                case Ali.Entity.CategoryName.SendFail:
                    this.Title = Lang.SendFailTitle;
                    this.LocalState = Entity.AliOrderLocalState.SendFail;
                    this.Group = Entity.OrderGroup.Processor;
                    break;
                case Ali.Entity.CategoryName.WaitApply:
                    this.Title = Lang.WaitApplyTitle;
                    this.Group = Entity.OrderGroup.Processor;
                    this.IsChildState = true;
                    break;
                case Ali.Entity.CategoryName.WaitAllot:
                    this.Title = Lang.WaitAllotTitle;
                    this.Group = Entity.OrderGroup.Processor;
                    this.IsChildState = true;
                    break;
                case Ali.Entity.CategoryName.ApplySuccess:
                    this.Title = Lang.ApplySuccessTitle;
                    this.Group = Entity.OrderGroup.Processor;
                    this.IsChildState = true;
                    break;
                default:
                    break;
            }
        }

        public Entity.OrderGroup Group { get; private set; }
        

        public bool IsChildState { get; private set; }
        public Entity.CategoryName CategoryName { get; private set; }
        

        /// <summary>
        /// Raising TitleCount here matters because TitleCount is computed from Title, and a binding
        /// would otherwise keep showing the old text.
        /// </summary>
        public string Title 
        {
            get
            {
                return this._title;
            }
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.OnPropertyChanged("Title");
                    this.OnPropertyChanged("TitleCount");
                }
            }
        }

        /// <summary>
        /// Null means the category is not matched by the order's LocalState. Filter then uses the
        /// Exception branch or the tracking-number branch instead.
        /// </summary>
        public Ali.Entity.AliOrderLocalState? LocalState { get; private set; }       

        
        /// <summary>
        /// Setting the same value again raises no events. A new value raises Count and TitleCount
        /// together.
        /// </summary>
        public int Count
        {
            get
            {
                return this._count;
            }
            set
            {
                if (this._count != value)
                {
                    this._count = value;
                    this.OnPropertyChanged("Count");
                    this.OnPropertyChanged("TitleCount");
                }
            }
        }

        /// <summary>
        /// The getter always formats from Title and Count, so a title of "Finish" with Count 3
        /// reads "Finish(3)".
        /// </summary>
        public string TitleCount
        {
            get
            {
                return string.Format("{0}({1})", Title,Count);
            }
            set
            {
                if (_titleCount != value)
                {
                    _titleCount = value;
                    this.OnPropertyChanged("TitleCount");
                }
            }
        }       


        /// <summary>
        /// Returns false for a null order or for any category that no branch below handles. The
        /// three flags let an order that IsException flags still appear under a normal category,
        /// but only when it carries the matching mark.
        /// </summary>
        public bool Filter(Ali.Entity.AliOrder order,bool isVisibilityVirtualDeliver,bool isVisibilitySalesReturnForWaitSend,bool IsVisibilityFreezeForWaitSend)
        {
            if (order != null)
            {
                if (this.CategoryName == Ali.Entity.CategoryName.All)
                {
                    return true;
                }
                else
                {
                    // Mark checks run in the order SeqId 5, then 6, then 7, and the first one that
                    // matches decides the result. For example, an exception order in the WaitSend
                    // state with marks 5 and 7 and both flags on returns true for WaitSend,
                    // because of mark 5. It never reaches the mark 7 rule.
                    if (this.LocalState.HasValue)
                    {
                        if (order.Marks != null
                            && order.Marks.Contains(m=>m.SeqId==5)
                            && isVisibilitySalesReturnForWaitSend
                            && MSOrderBLL.IsException(order))
                        {
                            return order.LocalState == this.LocalState.Value;
                        }

                        if (order.Marks != null
                            && order.Marks.Contains(m => m.SeqId == 6)
                            && IsVisibilityFreezeForWaitSend
                            && MSOrderBLL.IsException(order))
                        {
                            return order.LocalState == this.LocalState.Value;
                        }

                        // With mark 7 and its flag set, the order's own LocalState is ignored. It
                        // matches the PackDelivery category and no other state category.
                        if (order.Marks != null
                            && order.Marks.Contains(m => m.SeqId == 7)
                            && isVisibilityVirtualDeliver
                            && MSOrderBLL.IsException(order))
                        {
                            return this.LocalState.Value == Ali.Entity.AliOrderLocalState.PackDelivery;
                        }
                        // Without an override, an order must be in this exact state and not be an
                        // exception. Exception orders are listed only under the Exception
                        // category.
                        return order.LocalState == this.LocalState.Value
                            && !MSOrderBLL.IsException(order);
                    }
                    else if (this.CategoryName == Ali.Entity.CategoryName.Exception)
                    {
                        return MSOrderBLL.IsException(order);
                    }
                    else if ((order.LocalState == Ali.Entity.AliOrderLocalState.PackDelivery
                        && (!MSOrderBLL.IsException(order)
                            || (order.Marks != null
                            && order.Marks.Contains(m => m.SeqId == 5)
                            && isVisibilitySalesReturnForWaitSend)
                            || 
                            (order.Marks != null
                            && order.Marks.Contains(m => m.SeqId == 6)
                            && IsVisibilityFreezeForWaitSend)))
                        ||
                        (order.Marks != null
                            && order.Marks.Contains(m => m.SeqId == 7)
                            && isVisibilityVirtualDeliver))
                    {
                        // The three child categories split the same orders by packet tracking
                        // numbers. WaitApply takes orders with any blank number. WaitAllot takes
                        // orders with no blank numbers where at least one matches the
                        // StationNumber pattern. ApplySuccess takes orders with no blank numbers
                        // where none match.
                        if (this.CategoryName == Ali.Entity.CategoryName.WaitApply)
                        {
                            return order.OrderPacketInfoList.Contains(s => string.IsNullOrWhiteSpace(s.TrackingNumber));
                        }
                        else if (this.CategoryName == Ali.Entity.CategoryName.WaitAllot)
                        {
                            // Checking for blank numbers first keeps WaitAllot and WaitApply from
                            // both accepting an order. An order whose packets are one blank and
                            // one station-pattern number goes to WaitApply only.
                            return order.OrderPacketInfoList.Contains(s => string.IsNullOrWhiteSpace(s.TrackingNumber))
                                ? false : order.OrderPacketInfoList.Contains(s => JSON.GTA.Utilities.RegexHelper.IsMatch(Utilities.RegexKinds.StationNumber, s.TrackingNumber));
                        }
                        else if (this.CategoryName == Ali.Entity.CategoryName.ApplySuccess)
                        {
                            return order.OrderPacketInfoList.Contains(s => string.IsNullOrWhiteSpace(s.TrackingNumber))
                                ? false : !order.OrderPacketInfoList.Contains(s => JSON.GTA.Utilities.RegexHelper.IsMatch(Utilities.RegexKinds.StationNumber, s.TrackingNumber));
                        }                        
                    }
                }
            }

            return false;
        }

        #region INotifyPropertyChanged


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checking for null first means nothing is raised when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Returns new instances on each call, with Count at zero, and All first. Each name handled
        /// by the constructor appears exactly once.
        /// </summary>
        public static Category[] CreateCategories()
        {
            return new Category[]
            {
                new Category(Ali.Entity.CategoryName.All),
                new Category(Ali.Entity.CategoryName.WaitSend),
                new Category(Ali.Entity.CategoryName.PackDelivery),
                new Category(Entity.CategoryName.WaitApply),
                new Category(Entity.CategoryName.WaitAllot),
                new Category(Entity.CategoryName.ApplySuccess),
                new Category(JSON.GTA.Ali.Entity.CategoryName.SendFail),
                new Category(Ali.Entity.CategoryName.SendOff),
                new Category(Ali.Entity.CategoryName.Finish),
                new Category(Ali.Entity.CategoryName.Exception),
                new Category(Ali.Entity.CategoryName.None),
                new Category(Ali.Entity.CategoryName.CaiNiao),
            };
        }
    }
}
