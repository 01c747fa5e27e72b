/*
 * Builds the list of logistics entries the program knows about, and decides which of them to show
 * and in what order. The constructor loads every item from LogisticsConfig.xml plus the built-in
 * company list. If LogisticsHidden.txt exists, it drops the values listed there and reorders the
 * rest by LogisticsAll.txt. SetDisplayItems rewrites the hidden file, replaces DisplayItems and
 * raises DisplayItemsChanged. SaveAllLogistics rewrites the order file, which only a new instance
 * reads back. All three files live under LogisticsHelper.SettingPath, and the text files hold one
 * value per line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流配置文件
    /// </summary>
    public class LogisticsConfig
    {
        /// <summary>
        /// Shared instance behind Current; once built, later reads of Current return it without
        /// reading the settings files again.
        /// </summary>
        private static LogisticsConfig _current;
        public static LogisticsConfig Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new LogisticsConfig();
                }
                return _current;
            }
        }

        /// <summary>
        /// 所有物流方式
        /// </summary>
        public LogisticsCompanyEnum[] Newlogistics = new LogisticsCompanyEnum[] {
            LogisticsCompanyEnum.AnjunPost,
            LogisticsCompanyEnum.BangkokPost,
            LogisticsCompanyEnum.BelpostSaSU,
            LogisticsCompanyEnum.Boxc,
            LogisticsCompanyEnum.ByAIR,
            LogisticsCompanyEnum.CNEimsFast,
            LogisticsCompanyEnum.CNPostParcelTracked,
            LogisticsCompanyEnum.CNPostParcelTrackedSmall,
            LogisticsCompanyEnum.DPD,
            LogisticsCompanyEnum.DPDNorwayGrouptage,
            LogisticsCompanyEnum.ESTLINE,
            LogisticsCompanyEnum.GB,
            LogisticsCompanyEnum.Hong_Kong_Post,
            LogisticsCompanyEnum.LATVIJAPOSTA,
        };

        /// <summary>
        /// Backing field for DisplayItems, so that its setter can raise DisplayItemsChanged.
        /// </summary>
        private ReadOnlyCollection<LogisticsConfigItem> _displayItems;

        /// <summary>
        /// Lines of LogisticsAll.txt; this stays null when the hidden file or the order file is
        /// missing, or when IsEmptyAndGreaterThanZero returns false for the lines.
        /// </summary>
        ReadOnlyCollection<string> _allLogisticsFile;

        /// <summary>
        /// Display order: values listed in LogisticsAll.txt come first in file order, then every
        /// other non-hidden item in AllItems order. Example: AllItems values A, B, C, D; the hidden
        /// file holds B and the order file holds D then A; the result is D, A, C. Without the
        /// hidden file neither text file is read and all items are shown. No handler can be
        /// subscribed yet, so setting DisplayItems here raises no event.
        /// </summary>
        public LogisticsConfig()
        {
            // 加载logisticsconfig.xml文件
            AllItems = new ReadOnlyCollection<LogisticsConfigItem>(GetItems());
            if (File.Exists(GetHiddenLogisticsFile()))
            {
                List<LogisticsConfigItem> tempDisplayItems = new List<LogisticsConfigItem>();
                //读取HiddenLogistics文件
                string[] hiddenItems = File.ReadAllLines(GetHiddenLogisticsFile());
                //过滤显示的物流方式
                List<LogisticsConfigItem> restItems = AllItems.Where(i => !hiddenItems.Contains(i.Value)).ToList();
                //判断LogisticsAll文件是否存在
                if (File.Exists(GetAllLogisticsFile()))
                {
                    //读取AllLogistics文件
                    string[] allItems = File.ReadAllLines(GetAllLogisticsFile());
                    //判读AllItems是否为空
                    if (allItems.IsEmptyAndGreaterThanZero())
                    {
                        AllLogisticsFile = new ReadOnlyCollection<string>(allItems);
                        foreach (string item in allItems)
                        {
                            // Removing each matched item from restItems means a value repeated in
                            // the order file is placed only once, and lines with no matching item
                            // are skipped.
                            if (restItems.Contains(s => s.Value == item))
                            {
                                LogisticsConfigItem needitems = restItems.FirstOrDefault(s => s.Value == item);
                                tempDisplayItems.Add(needitems);
                                restItems.Remove(needitems);
                            }
                        }
                    }
                }
                // Items not named in the order file keep their AllItems order after the ordered
                // ones.
                tempDisplayItems.AddRange(restItems);
                DisplayItems = new ReadOnlyCollection<LogisticsConfigItem>(tempDisplayItems);
            }
            else
            {
                DisplayItems = new ReadOnlyCollection<LogisticsConfigItem>(AllItems);
            }
        }

        /// <summary>
        /// 所有的物流方式
        /// </summary>
        public ReadOnlyCollection<LogisticsConfigItem> AllItems { get; private set; }

        /// <summary>
        /// 显示的物流方式
        /// </summary>
        public ReadOnlyCollection<LogisticsConfigItem> DisplayItems
        {
            get { return _displayItems; }
            private set
            {
                _displayItems = value;

                if (DisplayItemsChanged != null)
                {
                    DisplayItemsChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// 显示物流方式改变事件
        /// </summary>
        public event EventHandler DisplayItemsChanged;

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        private LogisticsConfigItem[] GetItems()
        {
            // 配置文件
            string file = Path.Combine(LogisticsHelper.SettingPath, "LogisticsConfig.xml");

            // Any failure, whether a missing file, bad XML or an error while building an item,
            // surfaces as one Exception whose message carries the file path.
            try
            {
                List<LogisticsConfigItem> items = new List<LogisticsConfigItem>();

                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the file.
                doc.XmlResolver = null;
                doc.Load(file);
                // Only top-level Item elements under the List root become entries here; nested
                // Items are built as their children by LogisticsConfigItem.Create.
                foreach (XmlNode node in doc.SelectNodes("List/Item"))
                {
                    if (node.NodeType == XmlNodeType.Element && node.Name == "Item")
                    {
                        items.Add(LogisticsConfigItem.Create(node));
                    }
                }

                // The built-in companies are appended after the XML entries, so they come last in
                // AllItems and in the default display order.
                foreach (var e in Newlogistics)
                {
                    items.Add(LogisticsConfigItem.Create(e));
                }

                return items.ToArray();
            }
            catch
            {
                // 有异常则返回出错
                throw new Exception(string.Format("无法找到文件或文件有误({0})。", file));
            }
        }
        /// <summary>
        /// 设置显示的物流
        /// </summary>
        /// <param name="items"></param>
        public void SetDisplayItems(LogisticsConfigItem[] items)
        {
            // Collects the Value of each known item that was not chosen. Contains matches by
            // object identity because this class does not override Equals, so callers must pass
            // the same instances found in AllItems.
            List<string> ss = new List<string>();
            foreach (LogisticsConfigItem item in AllItems)
            {
                if (!items.Contains(item))
                {
                    ss.Add(item.Value);
                }
            }

            // The hidden file is written before DisplayItems changes, so if the write throws, the
            // display list stays as it was and no event fires.
            File.WriteAllLines(GetHiddenLogisticsFile(), ss.ToArray());

            // The new display order follows each item's Sort value, not LogisticsAll.txt; OrderBy
            // keeps the given order for equal Sort values.
            DisplayItems = new ReadOnlyCollection<LogisticsConfigItem>(items.OrderBy(s => s.Sort).ToArray());
        }


        /// <summary>
        /// LogisticsAll.txt中所有的物流方式
        /// </summary>
        public ReadOnlyCollection<string> AllLogisticsFile
        {
            get { return _allLogisticsFile; }
            set
            {
                // Only the reference is compared, and unlike DisplayItems no event is raised.
                if (_allLogisticsFile != value)
                {
                    _allLogisticsFile = value;
                }
            }
        }
        /// <summary>
        /// 保存排序规则
        /// </summary>
        /// <param name="items"></param>
        public void SaveAllLogistics(LogisticsConfigItem[] items)
        {
            // Writes one Value per line in the given order; only the constructor reads this file,
            // so the saved order affects DisplayItems only on a new instance.
            File.WriteAllLines(GetAllLogisticsFile(), items.Select(s => s.Value));
            AllLogisticsFile = new ReadOnlyCollection<string>(items.Select(s => s.Value).ToArray());
        }
        /// <summary>
        /// 返回保存所有物流方式的文件
        /// </summary>
        /// <returns></returns>
        private string GetAllLogisticsFile()
        {
            return Path.Combine(LogisticsHelper.SettingPath, "LogisticsAll.txt");
        }
        /// <summary>
        /// 返回保存隐藏物流方式的文件
        /// </summary>
        /// <returns></returns>
        private string GetHiddenLogisticsFile()
        {
            // The existence of this file switches the constructor from showing all items to
            // filtering and reordering them.
            return Path.Combine(LogisticsHelper.SettingPath, "LogisticsHidden.txt");
        }
    }
}
