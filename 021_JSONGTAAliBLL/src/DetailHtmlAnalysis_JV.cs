/*
 * Turns an HTML product-detail fragment into an ordered list of text and image blocks for mobile
 * display. The public GetMobileDetails parses the HTML with HtmlAgilityPack and walks the node
 * tree recursively into a flat list of text, image and separator items. It then merges
 * neighbouring items, so a run of images becomes one image block and a run of text becomes one
 * text block. When a minimum size is given, each image group goes through DownLImageTaskInfo,
 * where five tasks download the images in parallel and drop any that are too small; the original
 * image order is kept.
 */
using HtmlAgilityPack;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using JSON.GTA.Caching;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Threading;

namespace JSON.GTA.Ali.BLL
{
    public class DetailHtmlAnalysis
    {
        /// <summary>
        /// Tags that end a line of text; the merge step turns them into line breaks only when some
        /// text is already pending.
        /// </summary>
        static string[] SeparatorElements = { "p", "div", "tr", "table", "br", "li", "dt", "dd" };
        /// <summary>
        /// Inline tags whose whole inner text is taken as one text item, provided no img element
        /// lies anywhere beneath them.
        /// </summary>
        static string[] InlineBlock = { "a", "input", "textarea", "select", "label", "br", "b", "strong", "sup", "sub", "i", "em", "del", "u" };

        public static MobileDetail[] GetMobileDetails(string detail, DetailExtractType extractType = DetailExtractType.ImageAndText, int imgMinWidth = 0, int imgHeight=0,bool isFiltration=false)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(detail);
            // An empty or blank fragment has no child nodes and yields an empty array.
            if (document.DocumentNode?.HasChildNodes ?? false)
            {
                List<MobileDetail> datas = GetMobileDetails(document.DocumentNode.ChildNodes, extractType);
                List<MobileDetail> newList = new List<MobileDetail>();
                List<MobileDetailForImageItem> images = new List<MobileDetailForImageItem>();
                StringBuilder text = new StringBuilder();
                // Only one of the two buffers can hold data at a time: a text item flushes pending
                // images, and an image item flushes pending text. The final if/else therefore
                // loses nothing.
                foreach (var data in datas)
                {
                    switch (data.Type)
                    {
                        case MobileDetailType.Text:
                            if (images.Count > 0)
                            {
                                TaskImageVerify(ref newList, images, imgMinWidth, imgHeight);
                                images.Clear();
                            }
                            text.Append(Product.ReplaceBlankCharts(((MobileDetailForText)data).Content));
                            break;
                        case MobileDetailType.Image:
                            if (text.Length > 0)
                            {
                                TryCreateText(ref newList, text.ToString());
                                text.Clear();
                            }
                            var imgs = ((MobileDetailForImage)data).Images;
                            images.AddRange(imgs);
                            break;
                        // Example: "<p>a</p><p>b</p>" flattens to Separator, "a", Separator, "b".
                        // The first separator adds nothing because no text is pending yet, and the
                        // second adds a newline, so one text block "a" / "b" results.
                        case MobileDetailType.Separator:
                            if (text.Length > 0)
                            {
                                if (((MobileDetailForSeparator)data).TagName == "td")
                                    text.Append("\t");
                                else
                                    text.AppendLine();
                            }
                            break;
                        default:
                            break;
                    }
                }
                if (images != null && images.Count() > 0)
                {
                    TaskImageVerify(ref newList, images, imgMinWidth, imgHeight);
                }
                else
                {
                    if (text.Length > 0)
                    {
                        TryCreateText(ref newList, text.ToString());
                    }
                }

                return newList.ToArray();
            }
            return new MobileDetail[0];
        }


        #region 图片获取
        //多线程图片
        private static void TaskImageVerify(ref List<MobileDetail> newList, List<MobileDetailForImageItem> images, int imgMinWidth, int imgHeight)
        {
            // With both limits zero nothing is downloaded, and the whole group is kept as one
            // block.
            if (imgHeight == 0 && imgMinWidth == 0)
            {
                newList.Add(new MobileDetailForImage
                {
                    Images = images.ToArray()
                });
                return;
            }
            var imageItem = new DownLImageTaskInfo(imgMinWidth, imgHeight);
            imageItem.GetImagesList(images.ToList());
            imageItem.Start();
            // Setting this flag after Start lets workers that claim an index past the end stop
            // instead of polling every 300 ms. TaskCompleted then blocks until all five tasks
            // finish.
            imageItem.ListDownloadCompleted = true;
            imageItem.TaskCompleted();
            if (imageItem.ImageList != null && imageItem.ImageList.Count > 0)
            {
                // Keys are the original positions, so sorting by them restores document order even
                // though downloads finish in any order. If no image passes, the group is left out
                // entirely.
                newList.Add(new MobileDetailForImage{
                    Images = imageItem.ImageList.OrderBy(m => m.Key).Select(m => m.Value).ToArray()
                });
            }
        }
        #endregion

        /// <summary>
        /// True for null, empty or whitespace-only strings.
        /// </summary>
        private static bool IsNullOrEmpty(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return true;
            return Regex.IsMatch(content, @"^\s+$");
        }


        private static void TryCreateText(ref List<MobileDetail> newList, string content)
        {
            // Splits on both CR and LF, drops blank lines and trims each line, so "a\r\n\r\n  b "
            // becomes the two lines "a" and "b".
            string[] datas = content.Split(new char[]{'\r','\n'}).Where(o => !IsNullOrEmpty(o)).Select(o => o.Trim()).ToArray();
            newList.Add(new MobileDetailForText { Content = string.Join(Environment.NewLine, datas) });
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any descendant at any depth is an img
        /// element.
        /// </summary>
        public static bool BoolImages(HtmlNodeCollection node, bool hasChildNodes)
        {
            if (hasChildNodes)
            {
                foreach (var item in node)
                {
                    if (item.HasChildNodes && BoolImages(item.ChildNodes, item.HasChildNodes))
                        return true;
                    if (item.Name == "img")
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Flattens the nodes into text, image and separator items in document order. TargetUrl is
        /// the link inherited from an enclosing anchor and is attached to images found under it.
        /// </summary>
        private static List<MobileDetail> GetMobileDetails(HtmlNodeCollection node, DetailExtractType extractType, string TargetUrl = null)
        {
            List<MobileDetail> datas = new List<MobileDetail>();

            foreach (var n in node)
            {
                // A separator tag also falls through to the checks below, so its content is still
                // visited.
                if (SeparatorElements.Contains(n.Name))
                {
                    datas.Add(new MobileDetailForSeparator(n.Name));
                }

                // Inline elements that contain an image, or any element when only images are
                // wanted, go on to the recursive branch instead.
                if (InlineBlock.Contains(n.Name) && extractType != DetailExtractType.Image && !BoolImages(n.ChildNodes, n.HasChildNodes))
                {
                    // Rewrites br tags as CRLF before InnerText is read, so line breaks inside an
                    // inline element survive into the text.
                    n.InnerHtml = n.InnerHtml.Replace("<br>", "\r\n");
                    string content = HttpUtility.HtmlDecode(n.InnerText);
                    if (!IsNullOrEmpty(content))
                    {
                        datas.Add(new MobileDetailForText
                        {
                            Content = content
                        });
                    }
                }
                else if (n.HasChildNodes)
                {
                    string style = n.Attributes["style"]?.Value;

                    string url = null;
                    // An anchor's decoded href becomes the link for everything beneath it.
                    if (n.Name == "a")
                    {
                        url = HttpUtility.HtmlDecode(n.Attributes["href"]?.Value);
                    }

                    // A strong element passes on its parent's link. Any other non-anchor element
                    // passes null, so for example "<a><strong><img></strong></a>" keeps the link,
                    // but "<a><span><img></span></a>" does not.
                    if (n.Name == "strong" && TargetUrl != null && url == null)
                    {
                        url = TargetUrl;
                    }

                    // Subtrees whose inline style contains one of these exact substrings are
                    // skipped along with all their content.
                    if (style == null || (!style.Contains("height: 1.0px;") && !style.Contains("display: none;")))
                    {
                        datas.AddRange(GetMobileDetails(n.ChildNodes, extractType, url));
                    }
                }
                else if (n.NodeType == HtmlNodeType.Text && extractType != DetailExtractType.Image)
                {
                    string content = HttpUtility.HtmlDecode(n.InnerText);
                    if (!IsNullOrEmpty(content))
                    {
                        datas.Add(new MobileDetailForText
                        {
                            Content = content
                        });
                    }
                }
                else if (n.NodeType == HtmlNodeType.Element && n.Name == "img" && n.Attributes["src"] != null)
                {
                    string uri = HttpUtility.HtmlDecode(n.Attributes["src"].Value);
                    if (!string.IsNullOrWhiteSpace(uri))
                    {
                        string finalPath = uri;
                        Regex rw;
                        // The greedy match cuts the URL after the last GIF, BMP, JPG or JPEG
                        // extension, so "x.jpg?v=2" becomes "x.jpg". URLs without such an
                        // extension, such as PNG, are kept unchanged.
                        rw = new Regex(@"(^.+\.(GIF|BMP|JPG|JPEG))", RegexOptions.IgnoreCase);
                        if (rw.IsMatch(finalPath))
                        {
                            finalPath = rw.Match(finalPath).Value;
                        }
                        datas.Add(new MobileDetailForImage
                        {
                            Images = new MobileDetailForImageItem[]
                            {
                                new MobileDetailForImageItem
                                {
                                    ImgUrl = finalPath,
                                    TargetUrl = TargetUrl
                                }
                            }
                        });
                    }
                }
            }

            return datas;
        }

        /// <summary>
        /// Decodes HTML entities and collapses runs of tabs, spaces and U+3000 ideographic spaces
        /// into one space. Blank input returns null.
        /// </summary>
        private static string ProcessString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            return Regex.Replace(HttpUtility.HtmlDecode(text), "[\\t \u3000]+", " ");
        }
    }

    /// <summary>
    /// 图片处理任务
    /// </summary>
    internal class DownLImageTaskInfo
    {
        /// <summary>
        /// Stays uncancelled unless Cancel is called on it. Both the workers and TaskCompleted
        /// observe its token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private int _imgMinWidth = 0;//最小宽度
        private int _imgHeight = 0;//高度
        private Task[] _downloadTask;
        /// <summary>
        /// Shared claim counter; starting at -1 makes the first Interlocked.Increment return index
        /// 0.
        /// </summary>
        private int _currentIndex = -1;
        private List<MobileDetailForImageItem> _images;
        public DownLImageTaskInfo(int imgMinWidth = 0, int imgHeight = 0)
        {
            ImageList = new Dictionary<int, MobileDetailForImageItem>();
            _imgMinWidth = imgMinWidth;
            _imgHeight = imgHeight;
        }

        /// <summary>
        /// 最终图片结果
        /// </summary>
        public Dictionary<int, MobileDetailForImageItem> ImageList
        {
            get;set;
        }

        /// <summary>
        /// 图片文件下载是否执行完成
        /// </summary>
        public bool ListDownloadCompleted
        {
            get;
            set;
        }

        /// <summary>
        /// 是否停止等待
        /// </summary>
        public bool IsCanceled
        {
            get;
            private set;
        }

        /// <summary>
        /// 开始处理
        /// </summary>
        internal void Start()
        {
            // GetImagesList must be called first, because _images is read here. A second call does
            // nothing once the tasks exist.
            if (_downloadTask == null && _images.Count > 0)
            {
                _cancellationTokenSource = new CancellationTokenSource();
                // Five workers share one list. With 3 images, the workers claim indices 0–2, and
                // every later claim gets 3 or more and exits once ListDownloadCompleted is set.
                _downloadTask = new Task[5];
                for (int i = 0; i < _downloadTask.Length; i++)
                {
                    _downloadTask[i] = new Task(DownloadProductForTask, _cancellationTokenSource.Token);
                    _downloadTask[i].Start();
                }
            }
        }


        /// <summary>
        /// 图片最小值判断
        /// </summary>
        /// <param name="imgUri"></param>
        /// <returns></returns>
        public bool AliImageVerify(string imgUri)
        {
            // Defaults to keep, so an empty URL or bytes that cannot be decoded as an image leave
            // the image in the result.
            bool isImgMinValue = true;
            if (!string.IsNullOrEmpty(imgUri))
            {
                ImageItem ImageModel = new ImageItem();
                // The download completes through DownloadCompletedCallback, which fills
                // ImageModel, so this method polls the flag instead of awaiting.
                ImageDownloader.Download(imgUri, DownloadCompletedCallback, ImageModel);
                int count = 0;
                // Polls every 300 ms and gives up after just over 30 seconds by forcing the flag.
                // The picture may then be missing, and the decode below falls into the catch.
                while (!ImageModel.IsDownloaded)
                {
                    System.Threading.Thread.Sleep(300);
                    count += 300;
                    if (count > 30000)
                    {
                        ImageModel.IsDownloaded = true;
                    }
                }

                try
                {
                    using (MemoryStream mss = new MemoryStream(ImageModel.Picture))
                    {
                        Image img = Image.FromStream(mss);
                        // Rejected only if narrower than the minimum width or shorter than
                        // _imgHeight; an image meeting both limits is kept.
                        if (img.Width < _imgMinWidth || img.Height < _imgHeight)
                        {
                            isImgMinValue = false;
                        }
                    }
                }
                catch
                {
                }
            }
            return isImgMinValue;

        }

        public void GetImagesList(List<MobileDetailForImageItem> images)
        {
            _images = images;
        }

        /// <summary>
        /// 产品详细页面，抓取多线程
        /// </summary>
        public void DownloadProductForTask()
        {
            while (true)
            {
                // Each increment hands out a distinct index, so no image is checked twice across
                // the workers.
                int index = Interlocked.Increment(ref _currentIndex);
                bool processed = false;
                while (true)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                        break;

                    if (index < _images.Count)
                    {
                        if (AliImageVerify(_images[index].ImgUrl))
                        {
                            // ImageList is a plain Dictionary shared by all five workers, so each
                            // insert is locked.
                            lock (ImageList)
                            {
                                ImageList.Add(index, _images[index]);
                            }
                        }
                        processed = true;
                        break;
                    }
                    else
                    {
                        // An index past the end means no work remains; the worker waits only until
                        // the caller marks the list complete.
                        if (ListDownloadCompleted)
                            break;
                    }
                    Thread.Sleep(300);
                }
                // After handling an image, the worker claims the next index; otherwise it ends.
                if (processed)
                    continue;
                break;
            }
        }

        #region 图片验证


        private void DownloadCompletedCallback(ImageDownlaodResult result)
        {

            // The Tag is the ImageItem that AliImageVerify passed to the downloader, which links
            // this callback to the waiting caller.
            var param = result.Tag as ImageItem;
            if (param != null)
            {
                if (result.Error == null)
                {
                    try
                    {
                        // A failure to read the local file is swallowed, but the flag is still
                        // set, so the waiter stops with no picture.
                        param.Picture = File.ReadAllBytes(result.LocalFile);
                    }
                    catch
                    {

                    }
                    param.IsDownloaded = true;
                }
                else
                {
                    // On a download error the flag stays false, so the waiting loop runs until its
                    // timeout forces it.
                    param.IsDownloaded = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// 等待下载完成
        /// </summary>
        internal void TaskCompleted()
        {
            if (_downloadTask != null)
            {
                try
                {
                    // Waits for every worker, then disposes all tasks in the finally, even if the
                    // wait is cancelled.
                    Task.WaitAll(_downloadTask, _cancellationTokenSource.Token);
                }
                finally
                {
                    for (int i = 0; i < _downloadTask.Length; i++)
                    {
                        _downloadTask[i].Dispose();
                    }
                }
            }
        }
    }
}
