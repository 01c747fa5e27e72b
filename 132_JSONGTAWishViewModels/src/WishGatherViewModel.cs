/*
 * Gathers Wish product pages from a block of pasted text. ExecGather splits the text into WishUri
 * objects and publishes them through Uris so the view can bind to them. It then hands each one in
 * turn to GatherItem, which asks ProductBLL to gather the product and records the outcome on that
 * item's State and Error. Parse and gather errors are shown through Factory.Message instead of
 * being thrown.
 */
using JSON.GTA.Entity;
using JSON.GTA.UserInterfaceFactory;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Wish.ViewModels
{
    public partial class WishGatherViewModel : INotifyPropertyChanged
    {
        private ProductBLL _proBLL;

        public WishGatherViewModel(ONLINE_SHOP currentShop)
        {
            _proBLL = ProductBLL.CreateInstances(AppContext.CurrentShop);
        }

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


        #region Uris

        private WishUri[] _uris;

        public WishUri[] Uris
        {
            get { return _uris; }
            set
            {
                if (_uris != value)
                {
                    _uris = value;
                    this.OnPropertyChanged("Uris");
                }
            }
        }

        public void ExecGather(String urisString)
        {
            // Uris is replaced before any gathering starts, so bound views first list every
            // address as Waiting. The loop then runs synchronously, one address after another.
            Uris = GetUriObjs(urisString);

            foreach (WishUri uriObj in this.Uris)
            {
                GatherItem(uriObj);
            }
        }
        public void GatherItem(Object obj)
        {
            // The caller must pass a WishUri. The cast sits outside the try, so any other object
            // throws straight to the caller.
            WishUri uriObj = (WishUri)obj;

            try
            {
                uriObj.State = UriState.Start;

                if (_proBLL.GatherWishProduct(uriObj.AbsoluteUri))
                {
                    uriObj.State = UriState.Successful;
                }
                else
                {
                    uriObj.State = UriState.Failure;
                }
            }
            catch (Exception ex)
            {
                Factory.Message.ShowMessage(ex.Message);
                // Error is set before State becomes Failure, so a listener reacting to the state
                // change already sees the message.
                uriObj.Error = ex.Message;
                uriObj.State = UriState.Failure;
            }
        }
        #endregion

        #region utility

        private static Regex _regWihsUri = new Regex("^https?://www.wish.com",
            RegexOptions.Multiline | RegexOptions.Singleline);

        public WishUri[] GetUriObjs(String urisString)
        {
            List<WishUri> uriObjs = new List<WishUri>();

            // Only CRLF separates entries, and empty lines are dropped. Text separated by bare LF
            // stays together as one entry.
            String[] uriStrs = urisString.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (String uriStr in uriStrs)
            {
                try
                {
                    uriObjs.Add(new WishUri(uriStr));
                }
                catch (Exception ex)
                {
                    JSON.GTA.UserInterfaceFactory.Factory.Message.ShowMessage(String.Format("{0}\r\n{1}", ex.Message, uriStr));
                }
            }

            return uriObjs.ToArray();
        }

        #endregion


        public enum UriState { Waiting, Start, Successful, Failure }
    }
}
