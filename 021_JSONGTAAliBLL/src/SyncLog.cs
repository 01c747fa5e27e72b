/*
 * Persists, per shop, when each kind of data was last synchronized, using an XML file named
 * LASTSYNCTIME.XML under either the shop's or the general settings folder, and decides from that
 * record whether a new sync should run. GetInstance hands out one object per shop name. Each
 * record sits under the root "setting" in an element named after a SyncLogType member. A
 * whole-type record keeps lastSync, taskID and isfinish attributes, while a per-ID record is a
 * "category" child with an ID attribute and the time as its text. The IsAsyncData overloads read
 * through GetLastAsyncTime, which writes a fresh record itself when one is missing or unreadable.
 * The SetLast… methods load the file, change it and rewrite it through SaveFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security.Permissions;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using Microsoft.Win32;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Tasks;
using System.Xml.XPath;


namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 淘宝数据Log
    /// </summary>
    public class SyncLog
    {
        /// <summary>
        /// Instances keyed by shop name and shared process-wide; it is read and written only inside
        /// the lock in GetInstance.
        /// </summary>
        private static Dictionary<string, SyncLog> dicInstan = new Dictionary<string, SyncLog>();

        /// <summary>
        /// The same file name is used in both scopes, so the Shop and non-Shop scopes each keep
        /// their own separate file.
        /// </summary>
        private const string LASTSYNCTIME_FILENAME = "LASTSYNCTIME.XML";

        /// <summary>
        /// 修改文件时的锁
        /// </summary>
        private static object objSaveLock = new object();
   
        /// <summary>
        /// Maps each SyncLogType numeric value to its member name, and that name is used directly
        /// as the XML element name for the type's record.
        /// </summary>
        public Dictionary<int, string> EnumLoginErrorNames = new Dictionary<int, string>();

        /// <summary>
        /// Private, so instances come only from GetInstance; the name map is filled before anything
        /// can look names up in it.
        /// </summary>
        private SyncLog(ONLINE_SHOP currentShop)
        {
            AddEnumLoginErrorToDic();
            CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取淘宝Log实例
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public static SyncLog GetInstance(ONLINE_SHOP shop)
        {
            // Locking the dictionary makes the check-then-add atomic, so two threads asking for
            // the same shop get one shared instance.
            lock (dicInstan)
            {
                // Keyed by SHOP_NAME only: a later call with a different ONLINE_SHOP object of the
                // same name gets the instance built for the first one, with that first object as
                // CurrentShop.
                string key = shop.SHOP_NAME;
                if (dicInstan.ContainsKey(key))
                {
                    return dicInstan[key];
                }
                SyncLog syncLog = new SyncLog(shop);
                dicInstan[key] = syncLog;
                return syncLog;
            }
        }

        /// <summary>
        /// 当前应用的店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 获取已同步分类的上次同步时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastAsyncTime(SyncLogType syncLog, Int64 ID, SynlogScope synlogPath, out string taskID, out bool isFinish)
        {
            // The enum member name becomes the element name, for example a member named Orders is
            // looked up at "setting/Orders/category[@ID='…']".
            var name = EnumLoginErrorNames[(int)syncLog];
            var path = "";
            // Shop scope reads from ShopSettingPath; every other scope value falls to SettingPath.
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }
            // With no file yet, a record is written with isFinish false and MinValue is returned,
            // so callers see "never synced".
            if (!File.Exists(path))
            {
                DateTime dt = DateTime.Now;
                // This call uses the whole-type overload, which creates the file with a type
                // element but no category; the next call for this ID then finds no category and
                // adds one.
                SetLastAsyncTime(syncLog, dt, synlogPath, null, false);
                taskID = string.Empty;
                isFinish = false;
                return DateTime.MinValue;
            }

            // FileShare.ReadWrite lets this read proceed while another handle has the file open
            // for writing.
            using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var doc = new XmlDocument();
                doc.Load(readStream);
                // The ID is inserted as a decimal number, so ID 42 selects category[@ID='42']
                // under the type's element.
                XmlNode node = doc.SelectSingleNode("setting/" + name + "/category[@ID='" + ID + "']");
                if (node != null)
                {
                    try
                    {
                        // A missing taskID attribute is treated the same as an empty one.
                        var attrTaskID = node.Attributes["taskID"];
                        if (attrTaskID == null)
                        {
                            taskID = string.Empty;
                        }
                        else
                        {
                            taskID = attrTaskID.Value;
                        }
                        var attrIsFinish = node.Attributes["isfinish"];
                        if (attrIsFinish != null)
                        {
                            // Only the text "1" (after trimming) counts as finished; "0", any
                            // other text, or a missing attribute counts as not finished.
                            if (attrIsFinish.Value.ToString().Trim() == "1")
                            {
                                isFinish = true;
                            }
                            else
                            {
                                isFinish = false;
                            }
                        }
                        else
                        {
                            isFinish = false;
                        }
                        // The per-ID time is stored as the category element's text, written with
                        // DateTime.ToString and parsed here with Convert.ToDateTime, both in the
                        // current culture.
                        return Convert.ToDateTime(node.InnerText);
                    }
                    catch
                    {
                        // An unparsable date resets the category to now with isFinish false and
                        // returns now; the caller still sees not finished.
                        DateTime dt = DateTime.Now;
                        SetLastAsyncTime(syncLog, dt, ID, synlogPath, null, false);
                        taskID = string.Empty;
                        isFinish = false;
                        return dt;
                    } 
                }
                // The file exists but has no category for this ID, so one is created and MinValue
                // reports that this ID has never synced.
                DateTime dt1 = DateTime.Now;
                SetLastAsyncTime(syncLog, dt1, ID, synlogPath, null, false);
                taskID = string.Empty;
                isFinish = false;
                return DateTime.MinValue;
            }            
        }


        /// <summary>
        /// 获取已同步分类的上次同步时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastAsyncTime(SyncLogType syncLog, SynlogScope synlogPath, out string taskID, out bool isFinish)
        {
            // Same flow as the per-ID overload, but the record is the type element itself, and the
            // time is read from its lastSync attribute.
            var name = EnumLoginErrorNames[(int)syncLog];
            var path = "";
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }
                
            // Only the missing-file case returns MinValue here; the other fallbacks below return
            // the current time.
            if (!File.Exists(path))
            {
                DateTime dt = DateTime.Now;
                SetLastAsyncTime(syncLog, dt, synlogPath, null, false);
                taskID = string.Empty;
                isFinish = false;
                return DateTime.MinValue;
            }

            using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var doc = new XmlDocument();
                doc.Load(readStream);
                // Selects the type's element directly under the root, with no category level.
                XmlNode node = doc.SelectSingleNode("setting/" + name);
                if (node != null)
                {
                    // An element without lastSync is treated like a missing record and is
                    // rewritten below.
                    if (node.Attributes["lastSync"] != null)
                    {
                        try
                        {
                            var attrTaskID = node.Attributes["taskID"];
                            if (attrTaskID != null)
                            {
                                taskID = attrTaskID.Value;
                            }
                            else
                            {
                                taskID = string.Empty;
                            }
                            var attrIsFinish = node.Attributes["isfinish"];
                            if (attrIsFinish != null)
                            {
                                if (attrIsFinish.Value.ToString().Trim() == "1")
                                {
                                    isFinish = true;
                                }
                                else
                                {
                                    isFinish = false;
                                }
                            }
                            else
                            {
                                isFinish = false;
                            }
                            // Parses lastSync, which SetLastAsyncTime writes with
                            // DateTime.ToString in the current culture.
                            return Convert.ToDateTime(node.Attributes["lastSync"].Value);
                        }
                        catch
                        {

                            // This rewrite relies on the default isFinish of true and an empty
                            // taskID, so the file now says finished, although the caller gets
                            // isFinish false for this call.
                            DateTime dt = DateTime.Now;
                            SetLastAsyncTime(syncLog, dt, synlogPath);
                            taskID = string.Empty;
                            isFinish = false;
                            return dt; 
                        }                       
                    }
                    // The element lacks lastSync: it is stamped with now and not finished, and now
                    // is returned.
                    DateTime dt1 = DateTime.Now;
                    SetLastAsyncTime(syncLog, dt1, synlogPath, null, false);
                    taskID = string.Empty;
                    isFinish = false;
                    return dt1;
                }
                // No element for this type yet: one is created as not finished and now is
                // returned. Together with the cases above, isFinish false makes IsAsyncData answer
                // NeedSync.
                DateTime dt2 = DateTime.Now;
                SetLastAsyncTime(syncLog, dt2, synlogPath, null, false);
                taskID = string.Empty;
                isFinish = false;
                return dt2;
            }            
        }

        /// <summary>
        /// 设置最后异步时间
        /// </summary>
        /// <param name="syncLog"></param>
        public void SetLastAsyncTime(SyncLogType syncLog, DateTime dt, SynlogScope synlogPath, string taskID = null, bool isFinish = true)
        {
            // Writes the whole-type record: lastSync gets dt, taskID gets the given value or "",
            // and isfinish gets "1" or "0". An existing element is updated in place and a missing
            // one is added.
            var name = EnumLoginErrorNames[(int)syncLog];
            var doc = new XmlDocument();
            var path = "";
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }           
            // No file yet: a new document is built with "setting" as its root and this type's
            // element as its only child.
            if (!File.Exists(path))
            {
                var settingEle = doc.CreateElement("setting");
                doc.AppendChild(settingEle);
                XmlNode xns = doc.SelectSingleNode("setting");
                XmlElement ele = doc.CreateElement(name);
                // The time is written with DateTime.ToString in the current culture and read back
                // later with Convert.ToDateTime.
                ele.SetAttribute("lastSync", dt.ToString());
                // Null and empty both store taskID as "", which the readers treat as no running
                // task.
                if (!string.IsNullOrEmpty(taskID))
                {
                    ele.SetAttribute("taskID", taskID);
                }
                else
                {
                    ele.SetAttribute("taskID", "");
                }
                // isFinish is stored as "1" or "0", matching the "1" test in GetLastAsyncTime.
                if (isFinish)
                {
                    ele.SetAttribute("isfinish", "1");
                }
                else
                {
                    ele.SetAttribute("isfinish", "0");
                }
                xns.AppendChild(ele);
                doc.AppendChild(xns);
            }
            else
            {
                // The existing file is loaded and edited in memory; the stream is closed at the
                // end of the using block, before SaveFile rewrites the same path.
                using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    doc.Load(readStream);
                    // Only the first element with this type name is updated.
                    XmlNode xmlNode = doc.SelectSingleNode("setting/" + name);
                    if (xmlNode != null)
                    {
                        // Updating overwrites all three attributes, so passing no taskID clears
                        // any stored one.
                        XmlElement xnsName = (XmlElement)xmlNode;
                        xnsName.SetAttribute("lastSync", dt.ToString());
                        if (!string.IsNullOrEmpty(taskID))
                        {
                            xnsName.SetAttribute("taskID", taskID);
                        }
                        else
                        {
                            xnsName.SetAttribute("taskID", "");
                        }
                        if (isFinish)
                        {
                            xnsName.SetAttribute("isfinish", "1");
                        }
                        else
                        {
                            xnsName.SetAttribute("isfinish", "0");
                        }
                    }
                    else
                    {
                        // The new element is appended under the existing root "setting".
                        XmlNode xns = doc.SelectSingleNode("setting");
                        XmlElement ele = doc.CreateElement(name);
                        ele.SetAttribute("lastSync", dt.ToString());
                        if (!string.IsNullOrEmpty(taskID))
                        {
                            ele.SetAttribute("taskID", taskID);
                        }
                        else
                        {
                            ele.SetAttribute("taskID", "");
                        }
                        if (isFinish)
                        {
                            ele.SetAttribute("isfinish", "1");
                        }
                        else
                        {
                            ele.SetAttribute("isfinish", "0");
                        }
                        xns.AppendChild(ele);
                    }
                }
            }
            // Both branches end here, so every call rewrites the whole file with the modified
            // document.
            SaveFile(doc, path);
        }

        public void SetLastAsyncTaskID(SyncLogType syncLog, SynlogScope synlogPath, string taskID)
        {
            // Sets only the taskID attribute of a whole-type record. The time and isfinish are
            // left as they are unless the record has to be created.
            var name = EnumLoginErrorNames[(int)syncLog];
            var doc = new XmlDocument();
            var path = "";
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }
            // Every failure is swallowed, including a missing file, which FileMode.Open reports by
            // throwing; in that case nothing is written.
            try
            {
                using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    doc.Load(readStream);
                    XmlNode xmlNode = doc.SelectSingleNode("setting/" + name);
                    if (xmlNode != null)
                    {
                        XmlElement xnsName = (XmlElement)xmlNode;
                        // A null or empty taskID leaves the stored value untouched, so this method
                        // cannot clear a task ID.
                        if (!string.IsNullOrEmpty(taskID))
                        {
                            xnsName.SetAttribute("taskID", taskID);
                        }
                    }                   
                    else
                    {
                        // A missing record is created with the current time, this taskID and
                        // isFinish false; that call saves on its own, so the return skips the
                        // second save below.
                        SetLastAsyncTime(syncLog, DateTime.Now, synlogPath, taskID, false);
                        return;
                    }
                }
                // Reached only when the element existed; the read stream is already closed here.
                SaveFile(doc, path);
            }
            catch
            {

            }
        }


        public void SetLastAsyncTaskID(SyncLogType syncLog, SynlogScope synlogPath, long ID, string taskID)
        {
            // Per-ID counterpart of the method above. Unlike it, errors propagate to the caller,
            // so a missing file surfaces as an exception.
            var name = EnumLoginErrorNames[(int)syncLog];
            var doc = new XmlDocument();
            var path = "";
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }
            try
            {
                using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    doc.Load(readStream);
                    XmlNode xmlNode = doc.SelectSingleNode("setting/" + name);
                    if (xmlNode != null)
                    {
                        // The category is looked up relative to the type element, by its numeric
                        // ID.
                        XmlNode node = xmlNode.SelectSingleNode("category[@ID='" + ID + "']");
                        if (node != null)
                        {
                            XmlElement xnsName = (XmlElement)node;
                            if (!string.IsNullOrEmpty(taskID))
                            {
                                xnsName.SetAttribute("taskID", taskID);
                            }
                        }
                        else
                        {
                            // A missing category is created through the per-ID SetLastAsyncTime,
                            // which saves itself; returning avoids saving the stale document.
                            this.SetLastAsyncTime(syncLog, DateTime.Now, ID, synlogPath, taskID, false);
                            return;
                        }
                    }
                    else
                    {
                        this.SetLastAsyncTime(syncLog, DateTime.Now, ID, synlogPath, taskID, false);
                        return;
                    }
                }
                SaveFile(doc, path);
            }
            catch
            {
                // Rethrowing keeps the original exception and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// 设置最后异步时间
        /// </summary>
        /// <param name="syncLog"></param>
        public void SetLastAsyncTime(SyncLogType syncLog, DateTime dt, Int64 ID, SynlogScope synlogPath, string taskID = null, bool isFinish = true)
        {
            // Writes the per-ID record: a category element under the type's element, with ID,
            // taskID and isfinish attributes and the time as its text. Missing levels are created.
            var name = EnumLoginErrorNames[(int)syncLog];
            var doc = new XmlDocument();
            var path = "";
            if (synlogPath == SynlogScope.Shop)
            {
                path = Path.Combine(CurrentShop.ShopSettingPath, LASTSYNCTIME_FILENAME);
            }
            else
            {
                path = Path.Combine(CurrentShop.SettingPath, LASTSYNCTIME_FILENAME);
            }           
            // No file: root, type element and category are all created together.
            if (!File.Exists(path))
            {
                var settingEle = doc.CreateElement("setting");
                doc.AppendChild(settingEle);
                XmlNode xns = doc.SelectSingleNode("setting");
                XmlElement ele = doc.CreateElement(name);
                XmlElement category = doc.CreateElement("category");
                // The ID is stored in decimal form, which is the form the readers' XPath lookups
                // compare against.
                category.SetAttribute("ID", ID.ToString());
                if (!string.IsNullOrEmpty(taskID))
                {
                    category.SetAttribute("taskID", taskID);
                }
                else
                {
                    category.SetAttribute("taskID", "");
                }
                if (isFinish)
                {
                    category.SetAttribute("isfinish", "1");
                }
                else
                {
                    category.SetAttribute("isfinish", "0");
                }                
                // The time goes into the element text, not into an attribute as in the whole-type
                // record.
                category.InnerText = dt.ToString();
                ele.AppendChild(category);
                xns.AppendChild(ele);
                doc.AppendChild(xns);
            }
            else
            {
                using (var readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    doc.Load(readStream);
                    XmlNode xmlNode = doc.SelectSingleNode("setting/" + name);
                    if (xmlNode != null)
                    {
                        // Looks for an existing category with this ID under the type element.
                        XmlNode node = xmlNode.SelectSingleNode("category[@ID='" + ID + "']");
                        if (node != null)
                        {
                            XmlElement xnsName = (XmlElement)node;
                            if (!string.IsNullOrEmpty(taskID))
                            {
                                xnsName.SetAttribute("taskID", taskID);
                            }
                            else
                            {
                                xnsName.SetAttribute("taskID", "");
                            }
                            if (isFinish)
                            {
                                xnsName.SetAttribute("isfinish", "1");
                            }
                            else
                            {
                                xnsName.SetAttribute("isfinish", "0");
                            }
                            // Setting InnerText replaces the element's whole content with the new
                            // time string.
                            xnsName.InnerText = dt.ToString();
                        }
                        else
                        {
                            // The type element exists but this ID does not, so a category is
                            // appended next to the other IDs' categories.
                            XmlElement category = doc.CreateElement("category");
                            category.SetAttribute("ID", ID.ToString());
                            if (taskID != null)
                            {
                                category.SetAttribute("taskID", taskID);
                            }
                            else
                            {
                                category.SetAttribute("taskID", "");
                            }
                            if (isFinish)
                            {
                                category.SetAttribute("isfinish", "1");
                            }
                            else
                            {
                                category.SetAttribute("isfinish", "0");
                            }
                            category.InnerText = dt.ToString();
                            // Appended to the found type element, so the other categories under it
                            // stay unchanged.
                            xmlNode.AppendChild(category);
                        }
                    }
                    else
                    {
                        // The type element is missing too, so it is created with this single
                        // category and added under the root.
                        XmlNode xns = doc.SelectSingleNode("setting");
                        XmlElement ele = doc.CreateElement(name);
                        XmlElement category = doc.CreateElement("category");
                        category.SetAttribute("ID", ID.ToString());
                        if (!string.IsNullOrEmpty(taskID))
                        {
                            category.SetAttribute("taskID", taskID);
                        }
                        else
                        {
                            category.SetAttribute("taskID", "");
                        }
                        if (isFinish)
                        {
                            category.SetAttribute("isfinish", "1");
                        }
                        else
                        {
                            category.SetAttribute("isfinish", "0");
                        }
                        
                        category.InnerText = dt.ToString();
                        ele.AppendChild(category);
                        xns.AppendChild(ele);
                    }
                }
            }
            // As in the whole-type overload, the file is rewritten only after the read stream is
            // closed.
            SaveFile(doc, path);
        }

        /// <summary>
        /// 保存设置文件
        /// </summary>
        private bool SaveFile(XmlDocument doc, string path)
        {
            // A static lock serializes doc.Save across all instances, so two shops cannot write at
            // once through this method. It always returns true when no exception is thrown, and
            // any exception goes to the caller.
            bool ok;
            try
            {
                lock (objSaveLock)
                {
                    doc.Save(path);
                    ok = true;
                }
            }
            catch
            {
                throw;
            }
            return ok;
        }

        /// <summary>
        /// 是否允许异步
        /// </summary>
        /// <returns></returns>
        public SynclogState IsAsyncData(SyncLogType syncLog, SynlogScope synlogPath)
        {
            // Uses the configured AliSetting.Default.SyncIntervalTime as the interval in minutes.
            return IsAsyncData(syncLog, synlogPath, AliSetting.Default.SyncIntervalTime);
        }

        /// <summary>
        /// 是否允许异步
        /// </summary>
        /// <param name="syncLog"></param>
        /// <param name="intervalTime"></param>
        /// <returns></returns>
        public SynclogState IsAsyncData(SyncLogType syncLog, SynlogScope synlogPath, int intervalTime, out string taskID)
        {
            // Reading the record can itself write to the file, because GetLastAsyncTime creates
            // missing records.
            var state = SynclogState.Notsync;
            bool isFinish;
            DateTime lastTime = GetLastAsyncTime(syncLog, synlogPath, out taskID, out isFinish);
            // A stored task ID wins over everything else: the sync is reported as Running whatever
            // the time or finish flag says.
            if (!string.IsNullOrEmpty(taskID))
            {
                return SynclogState.Running;
            }
            // An unfinished record always needs a sync, and every fallback path in
            // GetLastAsyncTime reports not finished.
            if (!isFinish)
            {
                return SynclogState.NeedSync;
            }
            // MinValue means no file existed, which is already covered by isFinish false above;
            // the check remains for a finished record that somehow holds MinValue.
            if (lastTime == DateTime.MinValue)
            {
                state = SynclogState.NeedSync;
            }
            else
            {
                // Compares whole elapsed minutes with the interval, strictly: with an interval of
                // 30, a sync 45 minutes ago gives NeedSync, and one exactly 30 minutes ago gives
                // Notsync.
                var timeSpan = DateTime.Now - lastTime;
                var min = timeSpan.TotalMinutes;
                if (min > intervalTime)
                {
                    state = SynclogState.NeedSync;
                }
                else
                {
                    state = SynclogState.Notsync;
                }
            }
            return state;
        }

        /// <summary>
        /// 是否允许异步
        /// </summary>
        /// <param name="syncLog"></param>
        /// <param name="intervalTime"></param>
        /// <returns></returns>
        public SynclogState IsAsyncData(SyncLogType syncLog, SynlogScope synlogPath, int intervalTime)
        {
            // The task ID is fetched but dropped by this overload.
            string taskID;
            return IsAsyncData(syncLog, synlogPath, intervalTime, out taskID);
        }

        /// <summary>
        /// 是否允许异步
        /// </summary>
        /// <param name="syncLogType"></param>
        /// <param name="intervalTime"></param>
        /// <returns></returns>
        public SynclogState IsAsyncData(SyncLogType syncLogType, Int64 ID, SynlogScope synlogPath, int intervalTime, out string taskID)
        {
            // Same decision order as the whole-type overload: Running, then unfinished, then
            // MinValue, then the interval. It reads the category record for this ID instead.
            var state = SynclogState.Notsync;
            bool isFinish;
            DateTime lastTime = GetLastAsyncTime(syncLogType, ID, synlogPath, out taskID, out isFinish);
            if (!string.IsNullOrEmpty(taskID))
            {
                return SynclogState.Running;
            }
            if (!isFinish)
            {
                return SynclogState.NeedSync;
            }
            if (lastTime == DateTime.MinValue)
            {
                state = SynclogState.NeedSync;
            }
            else
            {
                var timeSpan = DateTime.Now - lastTime;
                var min = timeSpan.TotalMinutes;
                if (min > intervalTime)
                {
                    state = SynclogState.NeedSync;
                }
                else
                {
                    state = SynclogState.Notsync;
                }
            }
            return state;
        }

        /// <summary>
        /// Per-ID check with an explicit interval, discarding the task ID.
        /// </summary>
        public SynclogState IsAsyncData(SyncLogType syncLogType, Int64 ID, SynlogScope synlogPath, int intervalTime)
        {
            string taskID;
            return IsAsyncData(syncLogType, ID, synlogPath, intervalTime, out taskID);
        }

        /// <summary>
        /// 是否允许异步
        /// </summary>
        /// <param name="syncLogType"></param>
        /// <param name="intervalTime"></param>
        /// <returns></returns>
        public SynclogState IsAsyncData(SyncLogType syncLogType, Int64 ID, SynlogScope synlogPath)
        {
            // The interval comes from the configured AliSetting.Default.SyncIntervalTime, in
            // minutes.
            var intervalTime = AliSetting.Default.SyncIntervalTime;
            string taskID;
            return IsAsyncData(syncLogType, ID, synlogPath, intervalTime, out taskID);
        } 

        private void AddEnumLoginErrorToDic()
        {
            // GetNames and GetValues return members in the same value order, so index i pairs a
            // value with its own name.
            var names = Enum.GetNames(typeof(SyncLogType));
            var values = Enum.GetValues(typeof(SyncLogType)) as int[];
            for (int i = 0; i < values.Length; i++)
            {
                // For members sharing one value, only the first name in that order is kept.
                if (!EnumLoginErrorNames.ContainsKey(values[i]))
                {
                    EnumLoginErrorNames.Add(values[i], names[i]);
                }
            }
        }
    }
}
