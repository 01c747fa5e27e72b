/*
 * Shows one message thread, either a buyer conversation from the message center or the messages of
 * one order, and lets the user reply, refresh or mark the thread read. The constructor works out
 * the buyer id for message-center threads and then starts the first load. Loading, sending and
 * marking read each run their work function through ThreadProxy.Execute and hand the result to a
 * callback. Each callback checks that the window is still open, turns the progress bar off and
 * then updates the rich-text document. A successful reply is shown by inserting a locally built
 * block above the existing ones, without reloading the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.ViewModels;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// LookMessageDetails.xaml 的交互逻辑
    /// </summary>
    public partial class LookMessageDetails : BaseWindow
    {
        private readonly MessageBLL _messageBLL;
        private readonly MsgSources _msgType;
        private readonly AliMessage _msg;
        /// <summary>
        /// Set only for message-center threads; order threads leave it null, and only the MsgCenter
        /// branches read it.
        /// </summary>
        private readonly string _buyerId;
        /// <summary>
        /// LoadDatas always asks for this one page of 50 entries; the mark-read queries call
        /// overloads that take no paging arguments.
        /// </summary>
        private readonly int PageIndex = 1;
        private readonly int PageSize = 50;
        
        public LookMessageDetails(MessageBLL messageBLL,MsgSources msgSources,AliMessage msg)
        {
            InitializeComponent();
            _messageBLL = messageBLL;
            _msgType = msgSources;
            _msg = msg;

            if (_msgType== MsgSources.MsgCenter)
            {
                // Picks the other party by comparing each login with the shop identity, ignoring
                // case (third argument true): if the shop sent the message, the buyer is the
                // receiver, and if the shop received it, the buyer is the sender.
                if (string.Compare(_msg.SenderLoginId, _messageBLL.CurrentShop.ShopIdentity, true) == 0)
                {
                    _buyerId = _msg.ReceiverLoginId;
                }
                else if (string.Compare(_msg.ReceiverLoginId, _messageBLL.CurrentShop.ShopIdentity, true) == 0)
                {
                    _buyerId = _msg.SenderLoginId;
                }
                else if (_msg.SenderLoginId.IndexOf("cn", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    _buyerId = _msg.ReceiverLoginId;
                }
                else
                {
                    _buyerId = _msg.SenderLoginId;
                }

            }
         
            // The load starts from the constructor, so its callback can arrive after the window is
            // shown.
            OnLoadDatas();
        }

        private void OnLoadDatas()
        {
            
            // Stays on until LoadDatasCallback turns it off.
            IsShowProgressBar = true;

            ThreadProxy.Execute<AliMessage[]>(LoadDatas, LoadDatasCallback);
           
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // The load can finish after the user has closed the window; returning early leaves the
            // closed window untouched.
            if (!this.IsOpen()) return;
            IsShowProgressBar = false;
            // A failed load shows the error and closes the window instead of leaving an empty
            // thread open.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                this.Close();
                return;
            }

            // Clearing first makes refresh and mark-read replace the thread rather than append a
            // second copy.
            document.Blocks.Clear();
            var lstMsg = obj.Result as AliMessage[];
            document.Blocks.AddRange(MessageList.CreateMessageList(lstMsg,_messageBLL.CurrentShop));
          
        }

        /// <summary>
        /// The work function passed to ThreadProxy.Execute; the total count is received but not
        /// used.
        /// </summary>
        private AliMessage[] LoadDatas()
        {
            int totalCount;

            switch (_msgType)
            {
                case MsgSources.MsgCenter:
                return _messageBLL.QueryBuyerMsgList(PageIndex, PageSize, out totalCount, buyerId: _buyerId);
                case MsgSources.OrderMsg:
                return _messageBLL.QueryOrderMsgList(PageIndex, PageSize, out totalCount, orderId: _msg.TypeId);
                default: throw new ArgumentOutOfRangeException("_msgType");
                   
            }
          
        }

        private void OnSendMessage()
        {
           
            // Blank or whitespace-only text is rejected before any send is attempted.
            if (string.IsNullOrWhiteSpace(message.Text))
            {
                MessageBoxHelper.ShowMessage(lang.MessageContentNoEmpty);
                return;
            }
            IsShowProgressBar = true;

            // The text is passed in at call time, but SendMessageCallback reads message.Text again
            // to build the locally shown copy.
            ThreadProxy.Execute<string,bool>(SendMessage, message.Text, SendMessageCallback);
        }

        private bool SendMessage(string content)
        {

            switch (_msgType)
            {
                case MsgSources.MsgCenter:
                  return _messageBLL.AddBuyerMsg(_buyerId, content); 
                
                case MsgSources.OrderMsg:
                    return _messageBLL.AddOrderMsg(_msg.TypeId, content);
                default: throw new ArgumentOutOfRangeException("_msgType");

            }
           
        }

        private void SendMessageCallback(ThreadProxyCallbackResult obj)
        {
            if (!this.IsOpen()) return;
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // On success, a local copy of the reply is built: id 0, the current time, the shop
            // identity as both sender and receiver, and the original message's RelationId, Type
            // and TypeId.
            if ((bool)obj.Result)
            {
                var msg = new AliMessage(0, DateTime.Now, _messageBLL.CurrentShop.ShopIdentity, _messageBLL.CurrentShop.ShopIdentity, string.Empty, string.Empty, this.message.Text, string.Empty, false, _msg.RelationId, _msg.Type, _msg.TypeId, null, _msgType);
                var block = MessageList.CreateMessageContent(msg, true);
                // The new block goes above any existing blocks; an empty document gets it as its
                // only block.
                if (document.Blocks.Count > 0)
                {
                    document.Blocks.InsertBefore(document.Blocks.First(),block);

                }
                else
                {
                    document.Blocks.Add(block);
                }
                // The box is cleared only after a successful send, so the text stays in place
                // after a failure.
                message.Text = string.Empty;
            }

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            OnSendMessage();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            OnLoadDatas();
        }

        /// <summary>
        /// Each branch asks for confirmation first, and its result feeds LoadDatasCallback so the
        /// thread is redrawn; any other source does nothing.
        /// </summary>
        private void MarkRead_Click(object sender, RoutedEventArgs e)
        {
            switch (_msgType)
            {
                case MsgSources.MsgCenter:
                    if (MessageBoxHelper.Confirm(Confirms.MarkReadSelectForBurerMsg))
                    {
                        IsShowProgressBar = true;
                        // Buyer threads are marked by RelationId and order threads by TypeId.
                        ThreadProxy.Execute<long, AliMessage[]>(MarkReadAndQueryBuyerMsg, _msg.RelationId, LoadDatasCallback);
                    }
                    break;
                case MsgSources.OrderMsg:
                    if (MessageBoxHelper.Confirm(Confirms.MarkReadSelectForOrderMsg))
                    {
                        IsShowProgressBar = true;
                        ThreadProxy.Execute<long, AliMessage[]>(MarkReadAndQueryOrderMsg, _msg.TypeId, LoadDatasCallback);
                    }
                    break;
            }
        }

        private AliMessage[] MarkReadAndQueryOrderMsg(long orderId)
        {
            _messageBLL.MarkReadOrderMsg(orderId);
            return _messageBLL.QueryOrderMsgList(orderId);
         
        }

        private AliMessage[] MarkReadAndQueryBuyerMsg(long relationId)
        {
            _messageBLL.MarkReadBuyerMsg(relationId);
            // The query is by _buyerId, not by the relation id that was marked.
            return _messageBLL.QueryBuyerMsgList( _buyerId);
        }
    }
}
