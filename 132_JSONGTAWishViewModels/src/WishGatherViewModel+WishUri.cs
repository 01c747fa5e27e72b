/*
 * Extends Uri with a bindable gather status. A WishUri is parsed from a string by the Uri
 * constructor. It then carries a State and an Error message, and each raises PropertyChanged only
 * when its value actually changes, so a bound list row can show each address's progress.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.ViewModels
{
    public partial class WishGatherViewModel
    {
        public class WishUri : Uri, INotifyPropertyChanged
        {
            /// <summary>
            /// Parsing is left entirely to Uri, so a malformed or relative string throws here and
            /// no object is created.
            /// </summary>
            public WishUri(string uriString)
                : base(uriString)
            {
            }


            #region 属性变更委托

            /// <summary>
            /// 当数据发生变化后，通知调用程序
            /// </summary>
            /// <param name="propertyName"></param>
            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 当数据源发生改变时所引发一个事件
            /// <remarks>
            /// 在xaml界面上，所数据绑定的时候，需要在DataContext的ViewModel需要继承此接口
            /// </remarks>
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            #endregion


            #region property

            /// <summary>
            /// Starts at Waiting, the enum's first value, and stays there until gathering assigns
            /// another state.
            /// </summary>
            private UriState _state;

            public UriState State
            {
                get { return _state; }
                set
                {
                    // Equal assignments are ignored, so setting the same state twice raises no
                    // notification and bindings are not refreshed needlessly.
                    if (_state != value)
                    {
                        _state = value;
                        OnPropertyChanged("State");
                    }
                }
            }

            private String error;

            public String Error
            {
                get { return error; }
                set
                {
                    if (error != value)
                    {
                        error = value;
                        OnPropertyChanged("Error");
                    }
                }
            }
            #endregion

        }

    }
}
