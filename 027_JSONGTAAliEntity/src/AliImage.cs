/*
 * Represents an image handled for an online shop: its identity in the platform's image bank, its
 * file on disk, and its upload and selection state. The shop passed to the constructors supplies
 * the platform image and temp roots. The static helpers lay files out under numbered Images and
 * Temp subfolders of the image root, each filled to 3000 files before the next one is used. When a
 * target name is taken, GenFileSavePath appends or bumps a (n) counter before the extension, and
 * the instance save path compares MD5 hashes so an identical file keeps its name.
 */
using System.ComponentModel;
using JSON.GTA.ComponentModel;
using JSON.GTA.Utilities;
using System.IO;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通的图片。
    /// </summary>
    public class AliImage : INotifyPropertyChanged, ISelectable, IEquatable<AliImage>
    {
        /// <summary>
        /// 当前的店铺
        /// </summary>
        private readonly OnlineShop _currentShop;

        /// <summary>
        /// id
        /// </summary>
        private int id = -1;

        /// <summary>
        /// 构造一个速卖通的图片
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        AliImage(OnlineShop currentShop)
        {
            // Every public constructor chains here, so each image keeps the shop it was built for.
            // The shop may be null, in which case LocalImagePath falls straight back to the Url.
            this._currentShop = currentShop;
        }

        /// <summary>
        /// 构造一个速卖通的图片
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="id">速卖通图片银行中图片Id。</param>
        public AliImage(OnlineShop currentShop,int id)
            : this(currentShop)
        {
            // The URL constructors leave ID at its initial -1; only this constructor sets it.
            this.ID = id;
        }

        /// <summary>
        /// 构造一个速卖通的图片。
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="url">图片连接。</param>
        public AliImage(OnlineShop currentShop, string url)
            : this(currentShop)
        {
            this.Url = url;
        }

        /// <summary>
        /// 构造一个速卖通的图片。
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="url">图片连接。</param>
        /// <param name="groupId">图片分组编号。</param>
        public AliImage(OnlineShop currentShop, string url, long groupId)
            : this(currentShop,url)
        {
            this.GroupID = groupId;
        }

        #region Property

        /// <summary>
        ///ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string srcFileName;
        /// <summary>
        /// 图片的源文件名称
        /// </summary>
        public string SrcFileName
        {
            get { return srcFileName; }
            set
            {
                // Setting the source name also overwrites LocalFileName, so assign LocalFileName
                // afterwards if it must differ.
                srcFileName = value;
                this.LocalFileName = value;
            }
        }

        /// <summary>
        /// 图片的高度。
        /// </summary>
        public Int32 Height { get; set; }

        /// <summary>
        /// 图片的宽度。
        /// </summary>
        public Int32 Width { get; set; }

        /// <summary>
        /// 图片的链接地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 获取本地图片的路径，如果本地图片不存在则返回网络路劲。
        /// </summary>
        public string LocalImagePath
        {
            get
            {
                // Without a local file name or a shop there is no folder to search, so the path
                // comes from the Url alone.
                if (!string.IsNullOrEmpty(this.LocalFileName) && _currentShop != null)
                {
                    string local = Path.Combine(_currentShop.GetPlatformImagePath(), this.LocalFileName);
                    // An image that is Uploaded or marked DuplicateImage is looked for only under
                    // the image root. Any other state also tries the platform temp folder when the
                    // image-root copy is missing.
                    if (!File.Exists(local)&&ImageState!=JSON.GTA.Ali.Entity.ImageState.Uploaded
                        && ImageState != JSON.GTA.Ali.Entity.ImageState.DuplicateImage)
                    {
                        local= Path.Combine(_currentShop.GetPlatformTempPath(), this.LocalFileName);
                    }
                    if (File.Exists(local))
                    {
                        return local;
                    }
                    else
                    {
                        // No local copy exists. A file URI yields its local path, and any other
                        // absolute URL is returned unchanged. Constructing the Uri throws if Url
                        // is null or not an absolute URI.
                        Uri o = new Uri(this.Url);
                        if (o.IsFile)
                        {
                            return o.LocalPath;
                        }
                        else
                        {
                            return this.Url;
                        }

                    }
                }
                else
                {
                    Uri o = new Uri(this.Url);
                    if (o.IsFile)
                    {
                        return o.LocalPath;
                    }
                    else
                    {
                        return this.Url;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置图片组编号
        /// </summary>
        public long GroupID { get; set; }

        /// <summary>
        /// 获取或设置图片MD5
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// 获取或设置本地图片名
        /// </summary>
        public string LocalFileName { get; set; }

        /// <summary>
        /// 图片类型
        /// </summary>
        public ImageType ImageType { get; set; }

        /// <summary>
        /// 获取图片绝对路径
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public string GetImageFileSavePath(OnlineShop shop)
        {
            // The name may already exist in the chosen folder; renaming happens only while an
            // existing file has different content, judged by MD5.
            string saveDir = Path.Combine(GetCanSaveImageDir(shop, false), this.LocalFileName);

            string filename = Path.GetFileNameWithoutExtension(saveDir);
            string extension = Path.GetExtension(saveDir);
            // GenFileSavePath loops until its candidate passes ShouldCreate, so this outer loop
            // normally runs its body once.
            while (ShouldCreate(saveDir, this.MD5))
            {
                saveDir = GenFileSavePath(GetCanSaveImageDir(shop, false), filename, extension, this.MD5);
            }
            // Reaching here with an existing file means its MD5 equals this image's MD5, and that
            // file is deleted so the caller can write the image to the returned path afresh.
            if (File.Exists(saveDir))
            {
                File.Delete(saveDir);
            }
            return saveDir;
        }

        /// <summary>
        /// 生成一个文件名
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filename"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        private static string GenFileSavePath(string path, string filename, string extension, string MD5)
        {
            // Formatted with the extension, so .jpg gives .*?\((\d+)\).jpg, which captures n from
            // names like photo(3).jpg.
            string pattern = @".*?\((\d+)\){0}";
            // Matches only the digits inside the parentheses directly before the extension, so
            // Replace swaps the counter and keeps the rest of the name.
            string replacePattern = @"(?<=\()\d+(?=\){0})";
            string saveDir = Path.Combine(path, filename + extension);
            string newFileName;
            Regex regex = new Regex(string.Format(pattern, extension));
            Regex replaceRegex = new Regex(string.Format(replacePattern, extension));
            while (ShouldCreate(saveDir, MD5))
            {
                string searchPattern = string.Empty;
                string fileNameOnly = Path.GetFileName(saveDir);
                string fileNameExcludeExtension = Path.GetFileNameWithoutExtension(saveDir);
                // A name that already carries a counter is searched with that counter turned into
                // a wildcard, so photo(3).jpg searches photo(*).jpg.
                if (regex.IsMatch(fileNameOnly))
                {
                    searchPattern = replaceRegex.Replace(fileNameOnly, @"*");
                }
                else
                {
                    // An uncounted name searches for its counted variants, for example photo + (*)
                    // + .jpg.
                    searchPattern = filename + @"(*)" + extension;
                }

                string[] files = Directory.GetFiles(path, searchPattern);
                if (files.Length > 0)
                {
                    int max = 0;
                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        if (regex.IsMatch(fileName))
                        {
                            // Keeps the highest counter among matching files; the captured group
                            // holds only digits.
                            int intPattern = int.Parse(regex.Match(fileName).Groups[1].Value);
                            if (intPattern > max)
                            {
                                max = intPattern;
                            }
                        }

                    }
                    // Trace: photo.jpg has a different MD5, and photo(0).jpg and photo(2).jpg
                    // exist, so max is 2 and the candidate becomes photo(3).jpg. If that file also
                    // exists with other content, the next pass searches photo(*).jpg, finds max 3,
                    // and replaces the counter to give photo(4).jpg.
                    if ( regex.IsMatch(fileNameOnly))
                    {
                        newFileName = replaceRegex.Replace(fileNameOnly, (max + 1).ToString());
                    }
                    else
                    {
                        newFileName = fileNameExcludeExtension + @"({0})" + extension;
                        newFileName =string.Format(newFileName, (max + 1).ToString());
                    }
                }
                else
                {
                    // No counted variants exist yet, so numbering starts at 0 and photo.jpg
                    // becomes photo(0).jpg.
                    newFileName = fileNameExcludeExtension + @"(0)" + extension;
                }
                saveDir = Path.Combine(path, newFileName);
            }
            return saveDir;
        }

        /// <summary>
        /// 获取某目录下的文件相对路径
        /// </summary>
        /// <param name="saveFullPath">目标文件全路径</param>
        /// <returns></returns>
        public string GetRelativePath(string saveFullPath)
        {
            string dir= Path.GetDirectoryName(saveFullPath);
            string filename = Path.GetFileName(saveFullPath);
            // Keeps only the last folder and the file name, so ...\Images2\a.jpg gives
            // Images2\a.jpg. GetFileNameWithoutExtension on the folder path also drops anything
            // after a dot in that folder's name.
            return Path.Combine(Path.GetFileNameWithoutExtension(dir),filename);
        }

        /// <summary>
        /// 获取可保存图片的路径
        /// </summary>
        /// <param name="shop">online shop</param>
        /// <param name="isTemp">是否是临时文件</param>
        /// <returns></returns>
        public static string GetCanSaveImageDir(OnlineShop shop,bool isTemp)
        {
            string strDirType;
            // Temporary files go into Temp1, Temp2 and so on, and saved images into Images1,
            // Images2 and so on, all directly under the platform image root.
            if (isTemp)
            {
                strDirType = "Temp";
            }
            else
            {
                strDirType = "Images";
            }
            string path;
            int dirNum = 1;
            do
            {
                path = Path.Combine(shop.GetPlatformImagePath(), strDirType + dirNum);
                // The first missing folder is created and returned empty, which ends the scan.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    return path;
                }
                // The while test still looks at the folder just checked, so the loop ends on the
                // first existing folder holding fewer than 3000 top-level files and returns it.
                // With Images1 full at 3000 files and Images2 at 10, Images2 is returned.
                dirNum++;
            }
            while (Directory.GetFiles(path).Length >= 3000);

            return path;
        }

        /// <summary>
        /// 获取一个临时文件的保存路径
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="filePath">要保存的文件路径</param>
        /// <param name="extension">文件扩展名,如.jpg，如果为空则获取源文件的扩展名</param>
        /// <returns></returns>
        public static string GetImageFileTempSavePath(OnlineShop shop, string filePath, string extension = null)
        {
            // With an extension of .jpg, a.png is stored as a.jpg; without an extension, the
            // original name and extension are kept.
            string saveDir = Path.Combine(GetCanSaveImageDir(shop, true),
                string.IsNullOrEmpty(extension) ?
                Path.GetFileName(filePath)
                : Path.GetFileNameWithoutExtension(filePath) + extension);

            string filename = Path.GetFileNameWithoutExtension(saveDir);
            if (string.IsNullOrEmpty(extension))
            {
                extension = Path.GetExtension(saveDir);
            }
            // Any existing file forces a counted name; unlike the instance GetImageFileSavePath,
            // content is not compared here.
            while (File.Exists(saveDir))
            {
                saveDir = GenFileSavePath(GetCanSaveImageDir(shop, true), filename, extension, string.Empty);
            }
            return saveDir;
        }

        /// <summary>
        /// 已经存在临时文件
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="filePath">要保存的文件路径</param>
        /// <param name="extension">文件扩展名,如.jpg，如果为空则获取源文件的扩展名</param>
        /// <returns></returns>
        public static string ExistTempFile(OnlineShop shop, string filePath, string extension = null)
        {
            DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(filePath));
            string curFullPath = info.FullName;
            bool isExist = false;
            // Walks up from the file's folder looking for the platform image root, compared
            // case-insensitively; the drive root itself is never compared.
            while (info.Parent!=null)
            {
                if (string.Compare(info.FullName, shop.GetPlatformImagePath(), true) == 0)
                {
                    // The test is on the file's own folder name, not on the ancestor. A file in
                    // Temp3 under the image root is reported as already temporary and returned as
                    // is; the Temp match is case-sensitive.
                    string dirName = Path.GetFileNameWithoutExtension(curFullPath);
                    if (dirName.IndexOf("Temp") == -1)
                    {
                        break;
                    }
                    else
                    {
                        isExist = true;
                        break;
                    }
                }
                info = info.Parent;
            }
            if (isExist)
            {
                return filePath;
            }
            // Otherwise, the only candidate is a file of the same name directly in the platform
            // temp path; null means no such file was found.
            string saveDir = Path.Combine(shop.GetPlatformTempPath(), Path.GetFileName(filePath));
            if (string.IsNullOrEmpty(extension))
            {
                extension = Path.GetExtension(saveDir);
            }
            if (File.Exists(saveDir))
            {
                return saveDir;
            }
            return null;
        }


        /// <summary>
        /// 返回最终的路径
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetImageFileSavePath(OnlineShop shop, string filePath)
        {
            // Keeps the original file name and switches to a counted name whenever any file of
            // that name exists, with no MD5 check.
            string saveDir = Path.Combine(GetCanSaveImageDir(shop, false), Path.GetFileName(filePath));
            string filename = Path.GetFileNameWithoutExtension(saveDir);
            string extension = Path.GetExtension(saveDir);
            while (File.Exists(saveDir))
            {
                saveDir = GenFileSavePath(GetCanSaveImageDir(shop, false), filename, extension, string.Empty);
            }
            return saveDir;
        }

        /// <summary>
        /// 如果文件存在且MD5不同则返回true，否则返回false。
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="MD5">文件md5</param>
        /// <returns></returns>
        private static bool ShouldCreate(string fileName, string MD5)
        {
            // A missing file needs no new name. An existing file needs one only if its hash
            // differs from the given MD5, compared case-sensitively.
            if (File.Exists(fileName))
            {
                if (string.Compare(FileUtility.GetMD5Hash(fileName), MD5, false) == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        private ImageState imageState;
        /// <summary>
        /// 图片状态
        /// </summary>
        public ImageState ImageState
        {
            get { return imageState; }
            set
            {
                // Raises ImageState on every assignment, even when the state is unchanged.
                imageState = value;
                OnPropertyChanged("ImageState");
            }
        }

        private string errorMessage = null;
        /// <summary>
        /// 错误描述
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                // HasError is derived from ErrorMessage, so its notification is raised here too; a
                // null or empty message means no error.
                OnPropertyChanged("ErrorMessage");
                OnPropertyChanged("HasError");
            }
        }
        /// <summary>
        /// 当前对象中是否包含错误
        /// </summary>
        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        private bool _isSelected;
        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // IsSelectedChanged fires before the PropertyChanged notification for
                    // IsSelected.
                    OnIsSelectedChanged();
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 选中状态改变时
        /// </summary>
        public event System.EventHandler IsSelectedChanged;
        /// <summary>
        /// OnIsSelectedChanged。
        /// </summary>
        protected void OnIsSelectedChanged()
        {
            if (IsSelectedChanged != null)
            {
                IsSelectedChanged(this, System.EventArgs.Empty);
            }
        }


        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged.
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 图片银行中的ID
        /// </summary>
        public long? ImageID { get; set; }

        /// <summary>
        /// 引用数（用于删除）
        /// </summary>
        public int ReferenceCount { get; set; }

        /// <summary>
        /// 是否引用
        /// </summary>
        public bool HasReference
        {
            get
            {
                return ReferenceCount > 0;
            }
        }

        /// <summary>
        /// Total Count
        /// </summary>
        public UInt32 TotalCount { get; set; }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(AliImage other)
        {
            // An ID of 0 on either side switches to a case-insensitive Url comparison. Any other
            // pair, including two at the initial -1, is compared by ID alone.
            if (this.ID == 0 || other.ID == 0)
            {
                if (string.Compare(this.Url, other.Url, true) != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return this.ID == other.ID;
            }
        }

        /// <summary>
        /// 返回当前对象的字符串表示形式
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns LocalImagePath, so it performs the same file checks and can throw as that
            // property does when Url is not a valid absolute URI.
            return this.LocalImagePath;
        }


        private bool _addWatermark;
        /// <summary>
        /// 是否添加水印
        /// </summary>
        public bool AddWatermark
        {
            get
            {
                return _addWatermark;
            }
            set
            {
                // Only a real change of the flag raises AddWatermark; AddedWaterMark is a plain
                // property and raises nothing.
                if (_addWatermark != value)
                {
                    _addWatermark = value;
                    OnPropertyChanged("AddWatermark");
                }
            }
        }

        /// <summary>
        /// 是否已经添加水印
        /// </summary>
        public bool AddedWaterMark { get; set; }
    
        #endregion
    }
}
