/*
 * Reads a Sparkle-style RSS appcast over HTTP and turns its items into NetSparkleAppCastItem
 * objects describing main versions, revisions and data packages. Each item's enclosure carries a
 * four-part version. A main version is matched to the installed one on its first three parts and a
 * revision on all four, and nested Revisions/Revision and Datas/Data nodes hang under each version
 * node. The public Get methods combine GetVersionNode, GetRevisionNode, GetRevisions and
 * GetUpdateDatas, filtering against the installed version, revision and data markers held in the
 * configuration. Each GetVersionNode or GetNextSiblingVersionNode call downloads and parses the
 * feed again, so one public call can fetch it several times.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Net;
namespace JSON.GTA.Update.Core
{
    public class NetSparkleAppCast
    {
        /// <summary>
        /// Source of the InstalledVersion, Revision and Data markers, plus the application name and
        /// title copied into the items built here.
        /// </summary>
        private NetSparkleConfiguration _config = null;
        /// <summary>
        /// for information about the cast file look at the documentation of netsparkle
        /// currently only the most important elements are filled by netsparkle.
        /// </summary>
        private string _castUrl;

        #region Xml Node Names
        /// <summary>
        /// Element and attribute names looked up in the feed; attribute indexers match the
        /// sparkle-prefixed names by their qualified name as written, while the release notes XPath
        /// needs namespaceMan.
        /// </summary>
        private const string itemNode = "item";
        private const string enclosureNode = "enclosure";
        private const string releaseNotesLinkNode = "sparkle:releaseNotesLink";
        private const string isMustNode = "IsMust";
        private const string versionAttribute = "sparkle:version";
        private const string dasSignature = "sparkle:dsaSignature";
        private const string urlAttribute = "url";
        private const string mdfiveAttr = "MD5";
        private const string updateOperation = "Operation";
        #endregion
        public NetSparkleAppCast(string castUrl, NetSparkleConfiguration config)
        {
            _config = config;
            this._castUrl = castUrl;
            // The sparkle prefix must be bound here, otherwise the XPath lookup of the release
            // notes link in CreateItemByXmlNode throws for an undefined prefix.
            namespaceMan = new XmlNamespaceManager(new NameTable());
            namespaceMan.AddNamespace("sparkle", "http://www.andymatuschak.org/xml-namespaces/sparkle");
        }
        /// <summary>
        ///获取最后一次修订版本的数据修订
        /// </summary>
        public NetSparkleAppCastItem GetLastRevisions()
        {
            // Yields null when the installed main version is not in the feed or has no revisions.
            XmlNode revitonNode = GetRevisionNode(false);
            if (revitonNode != null)
            {
                NetSparkleAppCastItem item = CreateItemByXmlNode(revitonNode);
                item.UpdateType = UpdateType.Revision;
                //如果当前版本为修正版，应当通知更新同版本的数据。
                XmlNode versonNode = GetVersionNode(true);
                Version vLocal = new Version(this._config.InstalledVersion);
                if (vLocal.Revision == 0)
                {
                    item.Data = GetUpdateDatas(versonNode, true);
                }
                else
                {
                    XmlNode currentRevisionNode = GetRevisionNode(true);
                    item.Data = GetUpdateDatas(currentRevisionNode, true);
                }
                // Only revisions newer than the configured revision are listed.
                item.Revisions = this.GetRevisions(versonNode, true);
                return item;
            }
            return null;
        }

        public IList<NetSparkleAppCastItem> GetRevisions(XmlNode mainVersionNode, bool filterInstalled)
        {
            XmlNodeList lstNode = this.GetRevisionNodes(mainVersionNode);
            if (lstNode != null)
            {
                IList<NetSparkleAppCastItem> result = new List<NetSparkleAppCastItem>();
                bool hasFoundInstalled = false;
                foreach (XmlNode node in lstNode)
                {
                    NetSparkleAppCastItem item = this.CreateItemByXmlNode(node);
                    item.UpdateType = UpdateType.Revision;
                    if (filterInstalled && !string.IsNullOrEmpty(this._config.Revision))
                    {
                        item.Data = GetUpdateDatas(node, true);
                        if (!hasFoundInstalled)
                        {
                            Version version = new Version(item.Version);
                            Version localVersion = new Version(this._config.Revision);
                            if (version > localVersion)
                            {
                                hasFoundInstalled = true;
                                result.Add(item);
                            }
                        }
                        else
                        {
                            result.Add(item);
                        }
                    }
                    else
                    {
                        item.Data = GetUpdateDatas(node, true);
                        result.Add(item);
                    }

                }
                return result;
            }
            return null;
        }

        public XmlNodeList GetRevisionNodes(XmlNode mainVersionNode)
        {
            // mainVersionNode must be non-null; no revisions gives null rather than an empty list.
            XmlNodeList lstNode = mainVersionNode.SelectNodes("Revisions/Revision");
            if (lstNode != null && lstNode.Count > 0)
            {
                return lstNode;
            }
            return null;
        }

        public XmlNode GetRevisionNode(bool currentRevision)
        {
            XmlNode versionNode = GetVersionNode(true);
            if (versionNode != null)
            {
                XmlNodeList lstNode = this.GetRevisionNodes(versionNode);
                if (lstNode != null && lstNode.Count > 0)
                {
                    if (currentRevision)
                    {
                        foreach (XmlNode kkk in lstNode)
                        {
                            XmlNode kkkItem = kkk.SelectSingleNode(enclosureNode);
                            string versionKkk = kkkItem.Attributes[versionAttribute].Value;
                            Version v1 = new Version(versionKkk);
                            Version v2 = new Version(this._config.InstalledVersion);
                            if (String.Compare(v1.ToString(4), v2.ToString(4), true) == 0)
                            {
                                return kkk;
                            }
                        }
                    }
                    else
                    {
                        //返回最高版本
                        return lstNode[lstNode.Count - 1];
                    }
                }
            }
            return null;
        }

        public IList<XmlNode> GetDataNode(XmlNode versionNode, bool filterInstalled)
        {
            if (versionNode != null)
            {
                XmlNodeList lstNode = versionNode.SelectNodes("Datas/Data");
                if (lstNode != null && lstNode.Count > 0)
                {
                    NetSparkleAppCastItem itemVersion = this.CreateItemByXmlNode(versionNode);
                    bool hasDataInstalled = false;
                    int dataID = 0;
                    if (!string.IsNullOrEmpty(this._config.Data))
                    {

                        // _config.Data holds "version" or "version|ID", the same shape
                        // GetUpdateDatas writes into item.Version; a missing or unparsable ID
                        // becomes 0.
                        string[] dataInfos = this._config.Data.Split('|');
                        Version vVersion = new Version(itemVersion.Version);
                        Version vLocal = new Version(dataInfos[0].ToString());
                        // Filtering applies only when this version is not newer than the recorded
                        // data version; a newer version returns all its data.
                        hasDataInstalled = vVersion <= vLocal;
                        if (dataInfos.Length == 1)
                        {
                            dataID = 0;
                        }
                        else
                        {
                            int.TryParse(dataInfos[1], out dataID);
                        }

                    }
                    //if version <= config.version and nDatt Installed
                    IList<XmlNode> lstResult = new List<XmlNode>();
                    bool findStart = false;
                    foreach (XmlNode node in lstNode)
                    {
                        if (filterInstalled && hasDataInstalled == true)
                        {
                            if (findStart)
                            {
                                lstResult.Add(node);
                            }
                            if (!findStart)
                            {
                                int nDataID = 0;
                                // An unparsable ID counts as 0 and so is never the starting node.
                                int.TryParse(node.Attributes["ID"].Value, out nDataID);
                                if (dataID < nDataID)
                                {
                                    lstResult.Add(node);
                                    findStart = true;
                                }
                            }
                        }
                        else
                        {
                            lstResult.Add(node);
                        }
                    }
                    return lstResult;
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// 获取更新数据
        /// </summary>
        public IList<NetSparkleAppCastItem> GetUpdateDatas(XmlNode versionNode, bool filterInstalled)
        {
            IList<XmlNode> lstNode = this.GetDataNode(versionNode, filterInstalled);
            if (lstNode != null)
            {
                IList<NetSparkleAppCastItem> lstDatas = new List<NetSparkleAppCastItem>();
                foreach (XmlNode node in lstNode)
                {
                    NetSparkleAppCastItem item = new NetSparkleAppCastItem();
                    // Data nodes use a capitalised Url attribute, unlike the enclosure's url.
                    item.DownloadLink = node.Attributes["Url"].Value;
                    item.MD5 = (node.Attributes[mdfiveAttr] == null) ? null : node.Attributes[mdfiveAttr].Value;
                    if (node.Attributes[updateOperation] != null)
                    {
                        // An unknown name makes TryParse leave the default, None.
                        Enum.TryParse<UpdateOperation>(node.Attributes[updateOperation].Value, out item.UpdateOperation);
                    }

                    item.UpdateType = UpdateType.Data;
                    item.AppName = this._config.ApplicationName;;
                    item.AppTitle = this._config.ApplicationTitle;
                    item.AppVersionInstalled = this._config.InstalledVersion;
                    NetSparkleAppCastItem itemDataVersion = GetDataVersionNode(node);
                    item.Version = itemDataVersion.Version + "|" + node.Attributes["ID"].Value;
                    lstDatas.Add(item);
                }
                return lstDatas;
            }
            return null;
        }

        private NetSparkleAppCastItem GetDataVersionNode(XmlNode dataNode)
        {
            // Climbs Data to Datas to the owning version or revision node, whose version is the
            // one reported.
            XmlNode rNode = dataNode.ParentNode;
            if (rNode != null)
            {
                XmlNode versionNode = rNode.ParentNode;
                if (versionNode != null)
                {
                    return CreateItemByXmlNode(versionNode);
                }
            }
            return null;
        }
        /// <summary>
        /// 获取当前已装版本的节点，或最新版本的节点
        /// </summary>
        /// <param name="currentVersion">是否获取当前版本的节点</param>
        private XmlNode GetVersionNode(bool currentVersion)
        {
            // The feed is downloaded and parsed anew on every call.
            WebRequest request = WebRequest.Create(this._castUrl);
            using (WebResponse response = request.GetResponse())
            {
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    XmlDocument dx = new XmlDocument();
                    // A null resolver stops the parser from fetching DTDs or entities referenced
                    // by the feed.
                    dx.XmlResolver = null;
                    dx.Load(stream);
                    XmlNodeList listItem = dx.SelectNodes("rss/channel/item");
                    if (listItem != null && listItem.Count > 0)
                    {
                        if (currentVersion)
                        {
                            foreach (XmlNode nodeItmer in listItem)
                            {
                                XmlNode remark = nodeItmer.SelectSingleNode(enclosureNode);
                                string sversion = remark.Attributes[versionAttribute].Value;
                                Version v1 = new Version(sversion);
                                Version v2 = new Version(this._config.InstalledVersion);
                                if (String.Compare(v1.ToString(3), v2.ToString(3), true) == 0)
                                {
                                    return nodeItmer;
                                }
                            }
                        }
                        else
                        {
                            // The last item in document order is taken as the newest.
                            return listItem[listItem.Count - 1];
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取不低于已装版本的所有版本节点
        /// </summary>
        private IList<XmlNode> GetNextSiblingVersionNode()
        {
            WebRequest request = WebRequest.Create(this._castUrl);
            using (WebResponse response = request.GetResponse())
            {
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    XmlDocument dx = new XmlDocument();
                    dx.XmlResolver = null;
                    dx.Load(stream);
                    XmlNodeList listItem = dx.SelectNodes("rss/channel/item");
                    IList<XmlNode> retResult = new List<XmlNode>();
                    if (listItem != null && listItem.Count > 0)
                    {


                        foreach (XmlNode nodeItmer in listItem)
                        {
                            XmlNode remark = nodeItmer.SelectSingleNode(enclosureNode);
                            string sversion = remark.Attributes[versionAttribute].Value;
                            Version v1 = new Version(sversion);
                            Version v2 = new Version(this._config.InstalledVersion);
                            //共享已装版本大于或等于
                            if (v1 >= v2)
                            {
                                retResult.Add(nodeItmer);
                            }
                        }
                        // Empty list when items exist but none qualify; null when the feed has no
                        // items.
                        return retResult;
                    }
                    return null;
                }
            }
        }
        /// <summary>
        /// 根据版本节点获取版本更新的信息
        /// </summary>
        private NetSparkleAppCastItem CreateItemByXmlNode(XmlNode node)
        {
            if (node != null)
            {
                NetSparkleAppCastItem item = new NetSparkleAppCastItem();
                // Release notes link, enclosure, sparkle:version, url and dsaSignature must all
                // exist or a NullReferenceException follows; IsMust is optional but must read true
                // or false or bool.Parse throws.
                item.ReleaseNotesLink = node.SelectSingleNode(releaseNotesLinkNode, namespaceMan).InnerText.Trim(new char[] { '\r', '\n', ' ' });
                var xmlIsMust = node.SelectSingleNode(isMustNode);
                item.IsMust = xmlIsMust != null && bool.Parse(xmlIsMust.InnerText);
                XmlNode remark = node.SelectSingleNode(enclosureNode);
                item.Version = remark.Attributes[versionAttribute].Value;
                item.DownloadLink = remark.Attributes[urlAttribute].Value;
                item.DSASignature = remark.Attributes[dasSignature].Value;
                item.MD5 = (remark.Attributes[mdfiveAttr] == null) ? null : remark.Attributes[mdfiveAttr].Value;
                item.AppName = this._config.ApplicationName;;
                item.AppTitle = this._config.ApplicationTitle;
                item.AppVersionInstalled = this._config.InstalledVersion;
                if (remark.Attributes[updateOperation] != null)
                {
                    Enum.TryParse<UpdateOperation>(remark.Attributes[updateOperation].Value, out item.UpdateOperation);
                }
                return item;
            }
            return null;
        }

        public NetSparkleAppCastItem GetLatestVersion()
        {
            // Revisions and data of the newest version are filtered against the configured
            // revision and data markers.
            XmlNode versionNode = this.GetVersionNode(false);
            NetSparkleAppCastItem item = this.CreateItemByXmlNode(versionNode);
            item.Revisions = this.GetRevisions(versionNode, true);
            item.Data = this.GetUpdateDatas(versionNode, true);
            return item;
        }

        public NetSparkleAppCastItem GetNextSiblingDatas(NetSparkleAppCastItem lastItem)
        {
            IList<XmlNode> lstVersionNode = this.GetNextSiblingVersionNode();
            // With one or no qualifying version, lastItem comes back unchanged.
            if (lstVersionNode.Count <= 1)
            {
                return lastItem;
            }
            // The newest node is skipped; for nodes A, B, C this processes B then A, inserting
            // each one's data at the front of lastItem.Data, so A's data, then B's, precede the
            // existing entries.
            for (int i = lstVersionNode.Count - 2; i >= 0; i--)
            {
                IList<NetSparkleAppCastItem> lstItems = this.GetUpdateDatas(lstVersionNode[i], true);
                if (lstItems == null)
                {
                    continue;
                }
                for (int j = 0; j < lstItems.Count; j++)
                {
                    lastItem.Data.Insert(j, lstItems[j]);
                }
            }
            return null;
        }

        /// <summary>
        /// Set in the constructor and used only by CreateItemByXmlNode to resolve the sparkle
        /// prefix.
        /// </summary>
        XmlNamespaceManager namespaceMan;
    }

    /// <summary>
    /// nuaDownloadAndInstallUpdate shares value 2, so it compares equal to performUpdateUnattended.
    /// </summary>
    public enum nNextUpdateAction
    {
        /// <summary>
        /// 显示用户界面
        /// </summary>
         showStandardUserInterface = 1,
        /// <summary>
        /// 不显示界面自动更新
        /// </summary>
        performUpdateUnattended = 2,
        /// <summary>
        /// 禁止更新。
        /// </summary>
        prohibitUpdate = 3,
        /// <summary>
        /// 下载并安装（同 performUpdateUnattended）
        /// </summary>
        nuaDownloadAndInstallUpdate = performUpdateUnattended
    }

    public enum UpdateType
    {
        MainVersion,
        Revision,
        Data,
        None,
        /// <summary>
        /// 数据更新（同 Data）
        /// </summary>
        M = Data
    }
}
