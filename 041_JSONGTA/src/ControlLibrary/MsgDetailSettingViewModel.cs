/*
 * Edits message detail settings, with a paged editor for the list of shortcut replies. The
 * constructor copies the stored settings from MsgDetailSettingBLL.Current into a new instance
 * through MsgDetailsSetting.Clone, and SaveDetailSetting later assigns that instance back and
 * saves it. MessageCount holds the page numbers 1..N of the reply list, and CurrentMessageIndex is
 * the 1-based page shown. ShortcutMessage is the text of that page and is reloaded whenever the
 * index changes. AddMessage and DeleteMessage change the list, then rebuild MessageCount and move
 * to the last page.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    internal class MsgDetailSettingViewModel : INotifyPropertyChanged
    {

        #region 变量

        /// <summary>
        /// Shared settings source; its MsgDetailsSettings is read in the constructor and replaced
        /// by the edited instance on save.
        /// </summary>
        private MsgDetailSettingBLL bll = MsgDetailSettingBLL.Current;
        private MsgDetailsSetting _Settings;
        private int[] _messageCount;
        private int _currentMessageIndex;
        private string _shortcutMessage;
        #endregion

        #region 构造
        public MsgDetailSettingViewModel()
        {
            Settings = new MsgDetailsSetting();
            MsgDetailsSetting.Clone(bll.MsgDetailsSettings, Settings);

            MessageCountPlus();

            if (Settings.ShortcutReply != null && Settings.ShortcutReply.Count > 0)
            {
                // Starts on the first reply when any exist; with no replies the index stays 0 and
                // ShortcutMessage stays null.
                CurrentMessageIndex = 1;
            }
        }

        /// <summary>
        /// Rebuilds the page numbers from the reply count: 3 replies give [1, 2, 3]. An empty or
        /// null list sets MessageCount to null, so the page selector has no items.
        /// </summary>
        private void MessageCountPlus()
        {
            if (Settings.ShortcutReply != null && Settings.ShortcutReply.Count() > 0)
            {
                List<int> Count = new List<int>();
                for (int i = 1; i <= Settings.ShortcutReply.Count(); i++)
                {
                    Count.Add(i);
                }
                MessageCount = Count.ToArray();
            }
            else
            {
                MessageCount = null;
            }
        }
        //时间下拉项
        public ReadOnlyCollection<KeyValuePair<string, int>> TimeItems => new ReadOnlyCollection<KeyValuePair<string, int>>(new KeyValuePair<string, int>[] {
            new KeyValuePair<string, int>("美国时间",-7 ),
             new KeyValuePair<string, int>("北京时间",8 ),
        });

        //图片下拉项
        public ReadOnlyCollection<KeyValuePair<string, int>> ImageItems => new ReadOnlyCollection<KeyValuePair<string, int>>(new KeyValuePair<string, int>[] {
            new KeyValuePair<string, int>("大图片",1 ),
            new KeyValuePair<string, int>("中图片", 2),
            new KeyValuePair<string, int>("小图片", 3)
        });
        #endregion

        #region 属性
        #region PropertyChanged
        /// <summary>
        /// The handler delegate is kept in an explicit field marked NonSerialized so subscribers
        /// are not serialized with the object; the event accessors below add and remove on it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        public MsgDetailsSetting Settings
        {
            get
            {
                return _Settings;
            }
            set
            {
                if (_Settings != value)
                {
                    _Settings = value;

                    OnPropertyChanged(nameof(Settings));
                }
            }
        }


        /// <summary>
        /// 系统消息数量
        /// </summary>
        public int[] MessageCount
        {
            get
            {
                return _messageCount;
            }
            set
            {
                if (_messageCount != value)
                {
                    _messageCount = value;

                    OnPropertyChanged(nameof(MessageCount));
                }
            }
        }
        /// <summary>
        /// 系统消息当前页
        /// </summary>
        public int CurrentMessageIndex
        {
            get
            {
                return _currentMessageIndex;
            }
            set
            {
                if (_currentMessageIndex != value)
                {
                    _currentMessageIndex = value;

                    OnPropertyChanged(nameof(CurrentMessageIndex));

                    // Maps the 1-based page to the list: index 2 reads ShortcutReply[1]. An index
                    // of 0 or less clears the text.
                    if (CurrentMessageIndex > 0)
                    {
                        ShortcutMessage = Settings.ShortcutReply[CurrentMessageIndex - 1];
                    }
                    else
                    {
                        ShortcutMessage = null;
                    }
                }
            }
        }



        /// <summary>
        /// 系统消息
        /// </summary>
        public string ShortcutMessage
        {
            get
            {
                return _shortcutMessage;
            }
            set
            {
                if (_shortcutMessage != value)
                {
                    _shortcutMessage = value;

                    OnPropertyChanged(nameof(ShortcutMessage));
                }
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 添加系统消息
        /// </summary>
        public void AddMessage()
        {
            // When the edited text is not already in the list, it replaces the entry on the
            // current page before any new entry is considered.
            if (Settings.ShortcutReply != null && Settings.ShortcutReply.Count > 0 && !Settings.ShortcutReply.Contains(ShortcutMessage))
            {
                Settings.ShortcutReply.RemoveAtForThread(CurrentMessageIndex - 1);
                Settings.ShortcutReply.InsertForThread(CurrentMessageIndex - 1, ShortcutMessage);
            }

            int index = -1;

            if (Settings.ShortcutReply != null && Settings.ShortcutReply.Count > 0)
            {
                // Keeps the position of the last blank entry; a blank entry means a page was left
                // empty, so the user is sent there instead of getting another page.
                for (int i = 0; i < Settings.ShortcutReply.Count; i++)
                {
                    if (string.IsNullOrWhiteSpace(Settings.ShortcutReply[i]))
                    {
                        index = i;
                    }
                }
            }

            if (index < 0)
            {
                // With no list yet, a new one is created that holds the current text as its first
                // entry.
                if (Settings.ShortcutReply == null || Settings.ShortcutReply.Count == 0)
                {
                    Settings.ShortcutReply = new ObservableCollection<string>
                    {
                        ShortcutMessage
                    };
                }
                else
                {
                    // Blank text is refused with a message and nothing is appended, but the index
                    // still moves to the last page below.
                    if (string.IsNullOrWhiteSpace(ShortcutMessage))
                    {
                        MessageBoxHelper.ShowMessage("消息内容不能为空！");
                    }
                    else
                    {
                        // Clearing ShortcutMessage before appending it adds an empty string, which
                        // gives a new blank page for the user to fill in.
                        ShortcutMessage = string.Empty;
                        Settings.ShortcutReply.AddForThread(ShortcutMessage);
                    }
                }

                MessageCountPlus();
                // Jumps to the last page; with 3 replies the index becomes 3 and shows
                // ShortcutReply[2].
                CurrentMessageIndex = Settings.ShortcutReply.Count();
            }
            else
            {
                // Converts the 0-based blank position to its 1-based page and shows it along with
                // the warning.
                CurrentMessageIndex = index + 1;
                MessageBoxHelper.ShowMessage("消息内容不能为空！");
            }
        }

        /// <summary>
        /// 删除系统消息
        /// </summary>
        public void DeleteMessage()
        {
            if (Settings.ShortcutReply != null && Settings.ShortcutReply.Count > 0)
            {
                // Removes the entry on the current page; an emptied list is set to null so the
                // other methods treat it as having no replies.
                Settings.ShortcutReply.RemoveAtForThread(CurrentMessageIndex - 1);

                if (Settings.ShortcutReply.Count == 0)
                {
                    Settings.ShortcutReply = null;
                }

                MessageCountPlus();

                if (Settings.ShortcutReply != null)
                {
                    CurrentMessageIndex = Settings.ShortcutReply.Count();
                }
                else
                {
                    // -1 leaves no page selected and, through the index setter, clears
                    // ShortcutMessage.
                    CurrentMessageIndex = -1;
                }
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public bool SaveDetailSetting()
        {
            try
            {
                // Text still shown on the current page is written back into its slot first; an
                // index of 0 is moved to 1 so that the text targets the first slot.
                if(!string.IsNullOrWhiteSpace(ShortcutMessage))
                {
                    if(CurrentMessageIndex == 0)
                    {
                        CurrentMessageIndex++;
                    }
                    Settings.ShortcutReply.RemoveAtForThread(CurrentMessageIndex - 1);
                    Settings.ShortcutReply.InsertForThread(CurrentMessageIndex - 1, ShortcutMessage);
                }

                if (Settings.ShortcutReply != null)
                {
                    // Blank entries are removed before saving; i-- re-checks the element that
                    // shifted into the freed position.
                    for(int i=0;i< Settings.ShortcutReply.Count;i++)
                    {
                        if (string.IsNullOrWhiteSpace(Settings.ShortcutReply[i]))
                        {
                            Settings.ShortcutReply.Remove(Settings.ShortcutReply[i]);
                            i--;
                        }
                    }
                }

                // The edited instance replaces the shared settings and is then persisted through
                // the shared BLL.
                bll.MsgDetailsSettings = Settings;

                MsgDetailSettingBLL.Current.Save();

                MessageBoxHelper.ShowMessage("保存成功！");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and reported as false, which keeps the dialog
                // open.
                MessageBoxHelper.ShowMessage(ex.Message);
                return false;
            }
        }
        #endregion
    }
}
