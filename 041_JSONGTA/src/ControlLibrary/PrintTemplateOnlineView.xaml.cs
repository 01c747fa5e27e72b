/*
 * Shows the print templates published online and lets the user filter, preview and download them.
 * The nested ViewModes reads an XML catalog from the API server through ThreadProxy and exposes
 * Models and LogisticsComplanys for binding. The window keeps the company and keyword filter state
 * and refreshes the CollectionViewSource to apply it. Zip templates are downloaded and unpacked
 * into one shared temp folder under a fresh GUID name, and dic records that name by template id so
 * that preview and download reuse it. Downloaded files carry a one-byte type flag that decides
 * whether each is saved as .frx or .config, and closing the window deletes the temp folder.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// PrintTemplateOnlineView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintTemplateOnlineView : BaseWindow
    {
        /// <summary>
        /// Also serves as the DataContext. All catalog loading, unpacking, saving and temp-path
        /// work goes through this instance.
        /// </summary>
        private  readonly ViewModes _viewModes;
        /// <summary>
        /// Looked up from the window resources on the first search and reused on every later
        /// search.
        /// </summary>
        private CollectionViewSource ModelSource;
        //搜索关键词
        private string KeyWorads;
        //选择的物流公司
        private string LogisticsComplany;
        //缓存已下载的模板文件
        Dictionary<int, string> dic = new Dictionary<int, string>();

        public PrintTemplateOnlineView(ShopType shopType)
        {
            InitializeComponent();
            // DataContext is assigned before LoadDatas runs, so the bindings to Models and
            // LogisticsComplanys receive the PropertyChanged raised when loading finishes.
            this.DataContext = _viewModes = new ViewModes(shopType);
            // On close the cached GUID names and the temp folder that holds the unpacked files are
            // removed.
            this.Closed += new EventHandler(PrintTemplateOnlineView_Closed);
            // Picking another company re-runs the filter at once, with no need to press the query
            // button.
            this.CmbComplanys.SelectionChanged += CmbComplanys_SelectionChanged;
            //初始化数据
            this._viewModes.LoadDatas();
        }

        void CmbComplanys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SecahTemplates();
        }

        /// <summary>
        /// 搜索适配模板
        /// </summary>
        void SecahTemplates()
        {
            // The guard keeps a search from running before the window has finished initializing.
            if (IsInitialized)   //如果初始化完成后查询
            {
                // The text and the company are copied into fields because the Filter callback
                // reads these fields for every item instead of reading the controls.
                this.KeyWorads = this.TxtTeplateName.Text;
                // The items are the strings from LogisticsComplanys, and the first of them is the
                // show-all entry.
                this.LogisticsComplany = CmbComplanys.SelectedItem.ToString();

                if (ModelSource == null)
                {
                    ModelSource = this.FindResource("ReportTemplatesCollection") as CollectionViewSource;
                }

                // View stays null until the source has a collection. Refresh re-runs
                // CollectionViewSource_Filter on every item.
                if (ModelSource.View != null)
                {
                    ModelSource.View.Refresh();
                }

            }

        }
        /// <summary>
        /// 清除缓存的临时文件
        /// </summary>
        void PrintTemplateOnlineView_Closed(object sender, EventArgs e)
        {
            // The cache is cleared together with the folder because every key points at a
            // GUID-named file inside it. GetPrintTempPath recreates the folder if it is missing,
            // so Delete always finds a folder to remove recursively.
            dic.Clear();
            Directory.Delete(this._viewModes.GetPrintTempPath(), true);
        }
        /// <summary>
        /// 过滤数据
        /// 条件：1.关键字；2.物流公司

        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // An item must match the selected company unless "所有模板" is selected, and a non-blank
            // keyword must also occur, case-sensitively, in its name, company or memo. Example:
            // with company "A" and keyword "box", an item of company "A" named "big box" is
            // accepted, and any item of company "B" is rejected.
            PrintTemplates t = e.Item as PrintTemplates;

            // "所有模板" is the show-all entry that loadDatas puts first in the company list.
            if (this.LogisticsComplany != "所有模板")
            {
                if (t.LogisticsComplay == this.LogisticsComplany)
                {
                    if (!string.IsNullOrWhiteSpace(this.KeyWorads))
                    {
                        if (t.TemplateName.Contains(this.KeyWorads) || t.LogisticsComplay.Contains(this.KeyWorads) || t.Memo.Contains(this.KeyWorads))
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                    else
                    {
                        e.Accepted = true;
                    }
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                // With the show-all entry selected, only the keyword test applies, and a blank
                // keyword accepts everything.
                if (!string.IsNullOrWhiteSpace(KeyWorads))
                {
                    if (t.TemplateName.Contains(this.KeyWorads) || t.LogisticsComplay.Contains(this.KeyWorads) || t.Memo.Contains(this.KeyWorads))
                    {
                        e.Accepted = true;
                    }
                    else
                    {
                        e.Accepted = false;
                    }
                }
                else
                {
                    e.Accepted = true;
                }
            }

        }
        /// <summary>
        /// 下载模板
        /// </summary>
        void DownLoad_Click(object sender, RoutedEventArgs e)
        {
            // dic is passed by ref so that files unpacked during a download land in this window's
            // cache and a later preview reuses them.
            this._viewModes.DownLoadFile(sender, ref dic);
        }
        /// <summary>
        /// 模板预览
        /// </summary>
        void Preview_Click(object sender, RoutedEventArgs e)
        {
            // The clicked Hyperlink carries the template in its Tag.
            PrintTemplates template = this._viewModes.GetPrintTemplate(sender);
            // The extension of the URI decides the path. A zip is unpacked locally, and any other
            // file is handed to the preview as its remote URI.
            if (Path.GetExtension(template.TemplateUri) == ".zip")
            {
                // The cached GUID names the unpacked .frx file. For example, id 7 mapped to "g"
                // opens "<temp>\g.frx" with no new download.
                if (dic.Keys.Contains(template.TemplateId)) //此次打开已下载过该模板
                {
                    //打开文件
                    OnPrintPreview(dic[template.TemplateId], new Uri(this._viewModes.GetPrintTempPath() + "\\" + dic[template.TemplateId] + ".frx"));
                }
                else
                {
                    //先解压
                    string savePath = this._viewModes.GetPrintTempPath(); //解压的地址
                    // A GUID file stem keeps the unpacked files of different templates apart
                    // inside the shared temp folder.
                    string guids = Guid.NewGuid().ToString(); //缓存文件的唯一验证编号
                    // The entry is recorded before unpacking, so the following lookup by
                    // TemplateId finds it.
                    dic.Add(template.TemplateId, guids);  //将当前模板缓存到临时空间
                    // Each extracted entry is saved as the GUID plus that entry's own extension.
                    this._viewModes.UnpackFiles(template.TemplateUri, savePath, guids);
                    //打开文件
                    OnPrintPreview(dic[template.TemplateId], new Uri(this._viewModes.GetPrintTempPath() + "\\" + dic[template.TemplateId] + ".frx"));

                }
            }
            else
            {
                // For a URI that is not a zip, the preview name is its file name without
                // extension, so ".../abc.frx" gives "abc".
                OnPrintPreview(System.IO.Path.GetFileNameWithoutExtension(template.TemplateUri), new Uri(template.TemplateUri));
            }
        }

        #region 打印预览

        /// <summary>
        /// 打印预览事件
        /// </summary>
        public event EventHandler<PrintPreviewEventArgs> PrintPreview;
        /// <summary>
        /// 打印预览
        /// </summary>
        /// <param name="templateName">模板名称</param>
        /// <param name="templateUri">模板路径</param>
        protected void OnPrintPreview(string templateName, Uri templateUri)
        {
            // With no subscriber nothing happens and the progress bar is not shown.
            if (this.PrintPreview != null)
            {
                //启动进度提示条
                this.SetIsShowProgressBar(true);
                // The handler receives Callback, and the progress bar stays visible until that
                // delegate is invoked.
                this.PrintPreview(this, new PrintPreviewEventArgs(templateName, templateUri, Callback));
            }
        }
        /// <summary>
        /// 回退方法
        /// </summary>
        void Callback()
        {
            //关闭进度条
            this.SetIsShowProgressBar(false);
        }
        #endregion

        #region 模板筛选

        /// <summary>
        /// Searches when Enter is pressed, or as soon as the box is emptied so that the full list
        /// comes back.
        /// </summary>
        private void TxtTeplateName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return ||string.IsNullOrWhiteSpace(TxtTeplateName.Text))
            {
                SecahTemplates();
            }

        }

        /// <summary>
        /// 查询
        /// </summary>
        private void QueryTeplate_Click(object sender, RoutedEventArgs e)
        {
            SecahTemplates();
        }
        #endregion

        /// <summary>
        /// Holds the catalog and the waiting state for binding, and performs the download, unpack
        /// and save steps on behalf of the window.
        /// </summary>
        private class ViewModes : INotifyPropertyChanged
        {
            /// <summary>
            /// 发布属性值更改时事件
            /// </summary>
            [NonSerializedAttribute]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 表示是否正在等待
            /// </summary>
            private bool _isWaiting;
            /// <summary>
            /// 等待提示消息
            /// </summary>
            private string _waitMessage;
            /// <summary>
            /// Chooses the local folder that downloaded templates are saved into.
            /// </summary>
            private ShopType shopType;
            private ReadOnlyCollection<PrintTemplates> models;

            private ReadOnlyCollection<string> logisticsComplanys;

            /// <summary>
            /// Explicit accessors store subscribers in the _propertyChanged field, which is the
            /// delegate that OnPropertyChanged invokes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                private set
                {
                    // Each setter raises PropertyChanged only when the value actually changes.
                    if (this._isWaiting == value)
                        return;
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }
                private set
                {
                    // The negated inequality amounts to an equality check, so an unchanged message
                    // raises no notification.
                    if (!(this._waitMessage != value))
                        return;
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }

            public string newPath { get; set; }

            /// <summary>
            /// 初始化新的<see cref="ViewModes"/>类的实例
            /// </summary>
            public ViewModes(ShopType shopType)
            {
                this.shopType = shopType;
            }
            /// <summary>
            /// 模板列表
            /// </summary>
            public ReadOnlyCollection<PrintTemplates> Models
            {
                get
                {
                    return this.models;
                }
                private set
                {
                    // This compares references. loadDatas always builds a new collection, so every
                    // load raises the notification.
                    if (this.models == value)
                        return;

                    this.models = value;
                    this.OnPropertyChanged("Models");
                }
            }
            /// <summary>
            /// 物流公司集合
            /// </summary>
            public ReadOnlyCollection<string> LogisticsComplanys
            {
                get
                {
                    return this.logisticsComplanys;
                }
                private set
                {
                    if (this.logisticsComplanys == value)
                        return;

                    this.logisticsComplanys = value;
                    this.OnPropertyChanged("LogisticsComplanys");
                }
            }
            /// <summary>
            /// 加载模板信息
            /// </summary>
            public void LoadDatas()
            {
                // Runs the loading routine through ThreadProxy.Execute.
                ThreadProxy.Execute(() => loadDatas());
            }

            /// <summary>
            /// 执行加载模板
            /// </summary>
            private void loadDatas()
            {
                // The waiting flag and message stay set while the catalog loads, and the finally
                // block resets them even when loading throws.
                this.IsWaiting = true;
                this.WaitMessage = "正在加载线上模板数据……";

                try
                {
                    List<PrintTemplates> ps = new List<PrintTemplates>();

                    List<string> states = new List<string>();

                    string url = Utilities.WebUtility.GetApiUri();   //服务器中最新的模板地址

                    // The catalog is read from the API base address joined with
                    // PrintTemplates/Templates/PrintTemplatesV2.xml.
                    XmlElement doc = Utilities.WebUtility.LoadXml(Path.Combine(url, "PrintTemplates", "Templates", "PrintTemplatesV2.xml")).DocumentElement;
                    // Each PrintTemplate element becomes one template. Its children are matched by
                    // element name, unknown names are ignored, and DownLoadUri fills TemplateUri.
                    XmlNodeList nodeTemplates = doc.GetElementsByTagName("PrintTemplate");

                    // The show-all entry goes first, so it is the first choice in the company list
                    // and matches the filter's show-all branch.
                    states.Add("所有模板");
                    foreach (XmlNode node in nodeTemplates)
                    {
                        // If a number, date or boolean fails to convert, Convert throws and the
                        // empty catch skips that whole template, including the fields already
                        // parsed. The remaining nodes are still read.
                        try
                        {
                            PrintTemplates p = new PrintTemplates();
                            foreach (XmlNode chilnode in node.ChildNodes)
                            {
                                switch (chilnode.Name)
                                {
                                    case "TemplateId":
                                        p.TemplateId = Convert.ToInt32(chilnode.InnerText);
                                        break;
                                    case "TemplateName":
                                        p.TemplateName = chilnode.InnerText;
                                        break;
                                    case "LogisticsComplay":
                                        p.LogisticsComplay = chilnode.InnerText;
                                        break;
                                    case "Memo":
                                        p.Memo = chilnode.InnerText;
                                        break;
                                    case "UpdataTime":
                                        p.UpdataTime = Convert.ToDateTime(chilnode.InnerText);
                                        break;
                                    case "CreateTime":
                                        p.CreateTime = Convert.ToDateTime(chilnode.InnerText);
                                        break;
                                    case "IsHot":
                                        p.IsHot = Convert.ToBoolean(chilnode.InnerText);
                                        break;
                                    case "DownLoadUri":
                                        p.TemplateUri = chilnode.InnerText;
                                        break;
                                }
                            }
                            // The company list holds distinct non-empty names in the order they
                            // are first seen.
                            if (!string.IsNullOrEmpty(p.LogisticsComplay) && !states.Contains(p.LogisticsComplay))
                                states.Add(p.LogisticsComplay);

                            ps.Add(p);
                        }
                        catch { }
                    }


                    // Both collections are replaced only after the whole catalog has been parsed.
                    this.LogisticsComplanys = new ReadOnlyCollection<string>(states);

                    this.Models = new ReadOnlyCollection<PrintTemplates>(ps);
                }
                finally
                {
                    this.IsWaiting = false;
                    this.WaitMessage = string.Empty;
                }

            }

            /// <summary>
            /// Saves the clicked template into the shop's local template folder. Zip files are
            /// unpacked through the temp cache, and other files are downloaded directly into
            /// memory.
            /// </summary>
            public void DownLoadFile(object sender, ref Dictionary<int, string> dic)
            {
                this.IsWaiting = true;
                try
                {
                    PrintTemplates template = this.GetPrintTemplate(sender);
                    // The folder is chosen by shopType, and unlisted types get a fallback folder.
                    string savePath = this.GetTemplatesLoacalPath();
                    //找到模板保存的本地路径
                    if (savePath == null)
                        return;
                    // A missing local folder means the current platform has no template folder,
                    // and the user is told so.
                    if (Directory.Exists(savePath))
                    {
                        if (Path.GetExtension(template.TemplateUri) == ".zip")
                        {
                            // If preview already unpacked this template during this window's
                            // lifetime, its files are reused instead of being downloaded again.
                            if (dic.Keys.Contains(template.TemplateId) == false) //此次打开还没有下载过该模板
                            {

                                string guids = Guid.NewGuid().ToString();
                                dic.Add(template.TemplateId, guids);  //将当前模板缓存到临时空间
                                this.UnpackFiles(template.TemplateUri, this.GetPrintTempPath(), guids);
                            }
                            List<object> temp = new List<object>();
                            string guid = dic[template.TemplateId];
                            //获取物理文件
                            Directory.GetFiles(this.GetPrintTempPath())
                                .Where(s => s.Contains(guid)).ToList()
                                .ForEach(paths =>
                                {
                                    // The flag is 0 for .frx files and 1 for any other extension.
                                    // SaveFile reads it back to pick the extension.
                                    int extFlag = 0;
                                    //获取文件的扩张名 目前forst内两种类型文件一个是.frx,另一个是config
                                    string ext = Path.GetExtension(paths);
                                    if (ext.Contains("frx") == false)
                                        extFlag = 1;
                                    //读取二进制流
                                    byte[] temparr = File.ReadAllBytes(paths);
                                    //得到新的byte[] 同时在新的数组头上加个标志位，方便在保存文件时区分文件，同时数据也不会丢失
                                    byte[] newarr = this.MakeNewArrWithFlag(temparr, extFlag);

                                    temp.Add(newarr);
                                });
                            SaveFile(template, savePath, temp.ToArray()); //保存下载的文件
                        }
                        else
                        {
                            using (WebClient wc = new WebClient())
                            {
                                //得到新的byte[] 同时在新的数组头上加个标志位，方便在保存文件时区分文件，同时数据也不会丢失
                                byte[] newarr = this.MakeNewArrWithFlag(wc.DownloadData(template.TemplateUri), 0);
                                SaveFile(template, savePath, new object[] { newarr });
                            }
                        }

                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("当前平台不支持加载模板！");
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The waiting flag is cleared on both the success and the failure path.
                    this.IsWaiting = false;
                }
            }

            /// <summary>
            /// 得到新的byte[] 同时在新的数组头上加个标志位，方便在保存文件时区分文件
            /// </summary>
            /// <param name="oldArr"></param>
            /// <returns></returns>
            byte[] MakeNewArrWithFlag(byte[] oldArr, int extFlag)
            {
                // Example: bytes {0x41, 0x42} with flag 1 become {1, 0x41, 0x42}.
                byte[] newArr = new byte[oldArr.Length + 1];
                newArr[0] = (byte)extFlag;
                oldArr.CopyTo(newArr, 1);
                return newArr;
            }

            /// <summary>
            /// Decides whether to overwrite, rename or skip when the template already exists
            /// locally, then writes the flagged arrays.
            /// </summary>
            static void SaveFile(PrintTemplates template, string path, object[] obj)
            {
                //给出相同的根据物流公司接收的模板名称
                string[] arr = Directory.GetFiles(path).Where(s => s.Contains(template.TemplateName)).ToArray();

                // The stem is "[company]name", and each file's extension is added later. Company
                // "X" and name "Y" give "<path>\[X]Y.frx".
                string lastpath = path + "\\" + "[" + template.LogisticsComplay + "]" + template.TemplateName;
                // Throws if the stem resolves outside the folder, for example when a name contains
                // "..\" segments.
                EnsureInsideFolder(path, lastpath);

                if (arr.Length != 0)  //表明相同的公司下面具有相同的模板文件
                {
                    // Yes overwrites the existing files, No saves under a new name, and Cancel
                    // (null) saves nothing.
                    bool? isDelete = MessageBoxHelper.ConfirmYesNoCancel("当前模板已存在，是否替换当前模板？");
                    if (isDelete == true) //替换模板
                    {
                        SaveFile(obj, lastpath);
                    }
                    else if (isDelete == false) //修改模板文件名
                    {
                        // Appends "-副本" until no file contains "[company]name", so "Y" becomes
                        // "Y-副本" and then "Y-副本-副本". The loop changes TemplateName on the shared
                        // template object itself.
                        string name = "";
                        do
                        {
                            template.TemplateName += "-副本";
                            name = template.TemplateName;
                        } while (Directory.GetFiles(path).Where(s => s.Contains("[" + template.LogisticsComplay + "]" + name)).ToArray().Length != 0);

                        lastpath = path + "\\" + "[" + template.LogisticsComplay + "]" + template.TemplateName;
                        EnsureInsideFolder(path, lastpath);
                        SaveFile(obj, lastpath);
                    }
                }
                else
                {
                    SaveFile(obj, lastpath);
                }



            }

            /// <summary>
            /// 确认文件路径位于指定目录内
            /// </summary>
            private static void EnsureInsideFolder(string folder, string filePath)
            {
                // A trailing separator is appended so that a sibling such as "Orders2" cannot pass
                // a prefix check against "Orders". The comparison ignores case.
                string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(filePath);
                if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("模板路径无效：" + filePath);
            }

            /// <summary>
            /// Each array's first byte selects the extension: 1 gives .config and anything else
            /// gives .frx. The rest of the array is written without that byte, and FileMode.Create
            /// overwrites an existing file of the same name.
            /// </summary>
            static void SaveFile(object[] objs, string lastPath)
            {
                foreach (byte[] d in objs)
                {
                    string ext = ".frx";
                    if (d[0] == 1)
                        ext = ".config";
                    using (FileStream fs = new FileStream(lastPath + ext, FileMode.Create, FileAccess.Write))
                    {
                        //去掉第一个索引位,第一个索引位是扩展路由标记。
                        fs.Write(d, 1, d.Length - 1);
                    }
                }
                // The success message is shown once, after all the files have been written.
                MessageBoxHelper.ShowMessage("下载成功，在打印里面打开模板！");
            }

            /// <summary>
            /// 得到模板实体类
            /// </summary>
            /// <returns></returns>
            public PrintTemplates GetPrintTemplate(object sender)
            {
                // The sender must be a Hyperlink whose Tag is a PrintTemplates, or the casts throw
                // InvalidCastException.
                return (PrintTemplates)((Hyperlink)sender).Tag;
            }
            /// <summary>
            /// 获取默认模板路径
            /// </summary>
            /// <returns></returns>

            string GetTemplatesLoacalPath()
            {
                // The folder sits under the entry assembly's directory. AliInternational maps to
                // the CNAlibaba folder, and shop types not listed fall back to MsOrderTemplate.
                string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                switch (shopType)
                {
                    case ShopType.Ali:
                        return path + "\\Platforms\\Ali\\PrintTemplates\\Orders";

                    case ShopType.AliInternational:
                        return path + "\\Platforms\\CNAlibaba\\PrintTemplates\\Orders";

                    case ShopType.DhGate:
                        return path + "\\Platforms\\DhGate\\PrintTemplates\\Orders";

                    case ShopType.Ebay:
                        return path + "\\Platforms\\Ebay\\PrintTemplates\\Orders";

                    case ShopType.Magento:
                        return path + "\\Platforms\\Magento\\PrintTemplates\\Orders";

                    case ShopType.TaoBao:
                        return path + "\\Platforms\\TaoBao\\PrintTemplates\\Orders";

                    case ShopType.Wish:
                        return path + "\\Platforms\\Wish\\PrintTemplates\\Orders";

                    default:
                        return path + "\\MsOrderTemplate\\Print\\Orders";
                }
            }


            /// <summary>
            /// 获取缓存打印模板临时文件夹文件夹路径,不存在会自动创建
            /// </summary>
            /// <returns></returns>
            public string GetPrintTempPath()
            {
                // One temp folder, created on demand under AppUtility.ExecPath, is shared by every
                // template. This is why the unpacked files get GUID names.
                string path = Path.Combine(AppUtility.ExecPath, "Platforms\\PrintTemp");
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
            /// <summary>
            /// 解压文件
            /// </summary>
            /// <param name="file">远程文件</param>
            /// <param name="dir">解压目标目录</param>
            public bool UnpackFiles(string file, string dir, string fileName1)
            {
                // Returns false only when temp.zip is missing after it was written, and any
                // exception is rethrown to the caller.
                bool result;
                try
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir); //生成目录
                    }

                    //先下载指定的zip文件
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        // The whole zip is held in memory and then written to temp.zip in dir,
                        // replacing any earlier temp.zip.
                        byte[] buffer = wc.DownloadData(file);
                        using (FileStream fs = new FileStream(dir+ "\\temp.zip", FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(buffer, 0, buffer.Length);
                        }
                    }
                    //在将zip解压工具类
                    if (File.Exists(dir  + "\\temp.zip"))
                    {
                        ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(dir +"\\temp.zip"));
                        ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                        while ((theEntry = s.GetNextEntry()) != null)
                        {
                            // Entry folders are created under dir after EnsureInsideFolder checks
                            // them, but the file contents are written flat into dir.
                            string directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);
                            string fileName = Path.GetFileName(theEntry.Name);
                            if (directoryName != string.Empty)
                            {
                                string entryDir = Path.Combine(dir, directoryName);
                                EnsureInsideFolder(dir, entryDir);
                                Directory.CreateDirectory(entryDir);
                            }
                            if (fileName != String.Empty)
                            {
                                // The output name is fileName1 plus the entry's extension, so GUID
                                // "g" and the entry "sub/a.frx" give "dir\g.frx". Entries that
                                // share an extension overwrite each other.
                                FileStream streamWriter = System.IO.File.Create( Path.Combine(dir,fileName1 + Path.GetExtension(theEntry.Name)));
                                // Copies the current entry in 2048-byte chunks until Read returns
                                // 0 at the end of that entry.
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else break;
                                }
                                streamWriter.Close();
                            }

                        }
                        // Closing the ZipInputStream also closes the file stream that reads
                        // temp.zip.
                        s.Close();
                        result = true;
                    }
                    else result = false;
                }
                catch (Exception)
                {
                    throw;
                }
                return result;
            }

        }

        /// <summary>
        /// 物流快递模板
        /// </summary>
        class PrintTemplates
        {
            /// <summary>
            /// 模板编号
            /// </summary>
            public int TemplateId { get; set; }

            /// <summary>
            /// 模板名称
            /// </summary>
            public string TemplateName { get; set; }

            /// <summary>
            /// 下载量
            /// </summary>
            public int DownloadsCount { get; set; }

            /// <summary>
            /// 供应商名称
            /// </summary>
            public string LogisticsComplay { get; set; }


            /// <summary>
            /// 备注
            /// </summary>
            public string Memo { get; set; }
            /// <summary>
            /// 更新时间
            /// </summary>

            public DateTime UpdataTime { get; set; }
            /// <summary>
            /// 创建时间
            /// </summary>
            public DateTime CreateTime { get; set; }
            /// <summary>
            /// Sort
            /// </summary>
            public int Sort { get; set; }
            /// <summary>
            /// 是否下架
            /// </summary>
            public bool IsHidden { get; set; }

            /// <summary>
            /// 是否热门
            /// </summary>
            public bool IsHot { get; set; }

            /// <summary>
            /// 下载地址
            /// </summary>
            public string TemplateUri { get; set; }
        }  


    }

}
