/*
 * Holds one bulk message task: the shared template text, the placeholder keys it may use, the
 * target shop and the per-recipient rows. The constructor checks keys and rows, picks a length
 * limit by message source and registers Content for validation; Verify then rejects empty,
 * over-long or unknown-placeholder text. On execution the BLL, content and keys are handed to each
 * row, which fills in its own values. Shop and BLL are not serialized, so after a reload they are
 * rebuilt from ShopIdentity on first access.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Ali;
using JSON.GTA.Ali.BLL;
using System;
using System.Linq;
using JSON.GTA.Infrastructure;
using System.Windows;
using System.Text.RegularExpressions;
using JSON.GTA.Renterix.BLL;

namespace JSON.GTA.Ali.Views.Message
{
    [Serializable]
    public class SendMessageTaskRecord : TaskRecordBase
    {
        string _content;
        [NonSerialized]
        private OnlineShop _currentShop = null;

        /// <summary>
        /// 阿里BLL逻辑层
        /// </summary>
        [NonSerialized]
        MessageBLL _messageBLL;

        public SendMessageTaskRecord(OnlineShop currentShop, bool isTask, MsgSources msgSource, string[] argumentKeys, SendMessageTaskRecordData[] datas)
            : base(CreateTitle(currentShop, msgSource, datas.Length), isTask, datas)
        {
            if (argumentKeys == null)
            {
                throw new ArgumentNullException("argumentKeys");
            }
            if (argumentKeys.Length == 0)
            {
                throw new ArgumentOutOfRangeException("argumentKeys");
            }
            if (datas == null)
            {
                throw new ArgumentNullException("datas");
            }
            if (datas.Length == 0)
            {
                throw new ArgumentOutOfRangeException("datas");
            }
            // Only the first row is compared with the key count; during execution rows are matched
            // to keys by index.
            if (datas[0].Arguments.Length != argumentKeys.Length)
            {
                throw new ArgumentOutOfRangeException("argumentKeys and datas");
            }
            this.ArgumentKeys = argumentKeys;
            _currentShop = currentShop;
            // ShopIdentity is the serialized handle that CurrentShop uses to find the shop again,
            // since _currentShop is not serialized.
            this.ShopIdentity = _currentShop.ShopIdentity;
            _messageBLL = MessageBLL.EnsureInstance(_currentShop);
            this.MsgSource = msgSource;
            if (this.MsgSource == MsgSources.MsgCenter)
            {
                this.AllowContentLength = 3000;
            }
            else
            {
                this.AllowContentLength = 1500;
            }
            this.VerifyColumns.Add("Content");
        }


        public String[] ArgumentKeys { get; private set; }

        public override bool CanView
        {
            get { return true; }
        }

        public override bool CanEdit
        {
            get
            {
                // Editing also needs the shop to be found among the associated shops.
                return CurrentShop != null && base.CanEdit;
            }
        }

        public override string Message
        {
            get
            {
                if (CurrentShop != null)
                {
                    return base.Message;
                }
                // When the shop cannot be found, the base message is replaced by a not-authorized
                // notice.
                return Lang.YouAreNotAuthorizedToOperateTheShop;
            }
        }

        protected override void View()
        {
            SendMessage.ShowMessage(this, null);
        }

        public MsgSources MsgSource { get; private set; }

        public int AllowContentLength { get; private set; }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        public string ShopIdentity { get; private set; }

        public OnlineShop CurrentShop
        {
            get
            {
                if (_currentShop == null)
                {
                    // Lookup is a case-sensitive match on ShopIdentity; if no associated shop
                    // matches, null is returned and the next access searches again.
                    _currentShop = AppContext.AssociatedShops.FirstOrDefault(tmp => string.Compare(tmp.ShopIdentity, this.ShopIdentity) == 0);
                }
                return _currentShop;
            }
        }

        /// <summary>
        /// 阿里BLL逻辑层
        /// </summary>
        protected MessageBLL MessageBLL
        {
            get
            {
                // Rebuilt lazily because the field is not serialized; it stays null while the shop
                // is unknown.
                if (_messageBLL == null && CurrentShop != null)
                {
                    _messageBLL = MessageBLL.EnsureInstance(CurrentShop);
                }
                return _messageBLL;
            }
        }
        protected override bool ChcekIsLicense()
        {
            if (MessageBLL != null)
            {
                return OrderPlugin.Instance.IsLicense;
            }
            // A missing BLL means the shop is unavailable, which is raised as an exception and not
            // returned as an unlicensed result.
            throw new Exception(Lang.YouAreNotAuthorizedToOperateTheShop);
        }

        /// <summary>
        /// 验证列
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <returns>列错误</returns>
        protected override string Verify(string columnName)
        {
            if (columnName == "Content")
            {
                if (String.IsNullOrWhiteSpace(this.Content))
                {
                    return lang.MessageContentNoEmpty;
                }
                if (this.Content.Length > this.AllowContentLength)
                {
                    // For example, 3010 characters from the message center exceed 3000 by 10, and
                    // that 10 goes into the error text.
                    return String.Format(lang.MessageContentToolLength, GetMsgSourceTitle(this.MsgSource),this.AllowContentLength, this.Content.Length - this.AllowContentLength);
                }

                // Finds every bracketed token such as "[name]"; the captured text without brackets
                // is checked against ArgumentKeys.
                MatchCollection mc = Regex.Matches(this.Content, @"\[([^\]]+)\]");
                string leavedContent = this.Content;
                if (mc.Count > 0)
                {
                    var keys = mc.Cast<Match>().Select(tmp => tmp.Groups[1].Value).Distinct().ToArray();
                    foreach (var key in keys)
                    {
                        if (ArgumentKeys.Contains(key))
                        {
                            leavedContent = leavedContent.Replace(SendMessageTaskRecordData.CreateKey(key), "");
                        }
                        else
                        {
                            // The first bracketed token that is not a known key ends validation,
                            // so plain square brackets in ordinary text also fail.
                            return String.Format(lang.MessageContentInvalidAgrumentKey, key);
                        }
                    }
                }

                return String.Empty;
            }
            return base.Verify(columnName);
        }

        protected override object[] GetExecuteSingleArguments()
        {
            // The order matters: SendMessageTaskRecordData.OnExecute reads the BLL, content and
            // keys at indexes 0, 1 and 2.
            return new object[] { MessageBLL, this.Content, ArgumentKeys };
        }

        private static string CreateTitle(OnlineShop currentShop, MsgSources msgSource, int count)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            return String.Format(lang.SendMessageTaskRecordTitle, currentShop.Nickname, count, GetMsgSourceTitle(msgSource));
        }

        public static object GetMsgSourceTitle(MsgSources msgSource)
        {
            switch (msgSource)
            {
                case MsgSources.MsgCenter:
                    return Lang.AliMsgSourcesMsgCenter;
                case MsgSources.OrderMsg:
                    return Lang.AliMsgSourcesOrderMsg;
                // Sources other than the two handled give an empty string, which then shows blank
                // in titles and errors.
                default: return String.Empty;
            }
        }
    }
}
