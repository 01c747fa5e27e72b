/*
 * Imports product packets into ONLINE_SHOP products, where a packet is either a bare .csv file
 * with an image folder beside it or an archive that is unpacked into a new GUID-named folder next
 * to it. Import finds the image folder and the CSV, renames .tbi images to .jpg, and reads the CSV
 * into a DataTable. It then builds one TaoBaoProduct per row, saves it through SaveProvider and
 * collects it. GetImageList turns each row's 新图片 cell into image URLs or local .jpg paths.
 * GetImportShopType recognises the format by checking the CSV header for five required columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.TaoBao.Entity;
using JSON.GTA.Plugins.Packet;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System.IO;
using JSON.GTA.Utilities;
using System.Data;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.Exceptions;

namespace JSON.GTA.TaoBao.Plugins.ProductPacket
{
    /// <summary>
    /// TaobaoProductPacket
    /// </summary>
    public class TaobaoProductPacket : BaseProductPacket
    {
        #region IPacket 成员

        public override int ExportShopType
        {
            get { return (int)ShopType.TaoBao; }
        }

        /// <summary>
        /// 导入数据包
        /// </summary>
        /// <param name="packetFile">包的地址</param>
        /// <returns>数据包列表</returns>
        public override IList<ICrossPlatform> Import(string packetFile, ONLINE_SHOP toShop)
        {
            // Slot 0 holds the image folder and slot 1 holds the CSV path. For a bare .csv such as
            // D:\pk\items.csv, the image folder is the sibling D:\pk\items, so nothing is
            // unpacked.
            string[] imgAndCsv = new string[2];
            bool isDirectory = true;
            if (Path.GetExtension(packetFile) == ".csv")
            {
                string tempFile = Path.GetFileNameWithoutExtension(packetFile);
                string csvFile= Path.GetFileName(packetFile);
                string directory = Path.GetDirectoryName(packetFile);
                imgAndCsv[0] = Path.Combine(directory, tempFile);
                imgAndCsv[1] = Path.Combine(directory, csvFile);
                isDirectory = false;
            }
                       
            string guid = Guid.NewGuid().ToString();            

            // The archive is unpacked beside the packet under a fresh GUID, so repeated imports do
            // not collide; only the archive branch below uses this folder.
            string unpackDirectory = Path.Combine(Path.GetDirectoryName(packetFile), guid);

            try
            {
                IList<TaoBaoProduct> taoBaoProducts = new List<TaoBaoProduct>();

                // A missing packet file is not an error here: the method returns an empty list.
                if (File.Exists(packetFile))
                {
                    if (isDirectory)
                    {
                        FileUtility.UnpackFiles(packetFile, unpackDirectory);
                        // The unpacked layout must contain a subfolder for images and a .csv file,
                        // otherwise GetDirectoryNames throws.
                        imgAndCsv = GetDirectoryNames(unpackDirectory);
                    }

                    // Renaming happens before rows are read because GetImageList only accepts
                    // local images that already exist as .jpg files.
                    ReNameImages(imgAndCsv[0]);                    

                    string csvPath = imgAndCsv[1];

                    DataTable dt = CSVHelper.ToDataTable2(csvPath);

                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // Skips rows that repeat the header text, where the name and price
                            // cells equal their own column titles.
                            if (row["宝贝名称"].ToString() == "宝贝名称" && row["宝贝价格"].ToString() == "宝贝价格") continue;

                            TaoBaoProduct taoBaoProduct = new TaoBaoProduct();
                            taoBaoProduct.Subject = row["宝贝名称"].ToString().Trim(new char[] { '\"' });
                            // Rows whose name is blank after stripping quotes are skipped and
                            // never saved.
                            if (taoBaoProduct.Subject.Trim() == "") continue;
                            taoBaoProduct.Price = (decimal)ConvertToObj<decimal>(row["宝贝价格"]);
                            taoBaoProduct.Price = (decimal)ConvertToObj<decimal>(row["宝贝价格"]);
                            taoBaoProduct.Descrption = ((string)ConvertToObj<string>(row["宝贝描述"])).Trim(new char[] { '\"' });
                            // Doubled quotes are CSV escapes and are collapsed to single quotes in
                            // the description.
                            taoBaoProduct.Descrption = taoBaoProduct.Descrption.Replace("\"\"", "\"");
                            taoBaoProduct.Images = GetImageList(row["新图片"].ToString(), imgAndCsv[0]);

                           // Each product is saved as soon as it is built, so rows that were
                           // already processed stay saved even if a later row throws out of the
                           // loop.
                           SaveProvider.SaveOne(null, toShop, taoBaoProduct, true);
                           
                            taoBaoProducts.Add(taoBaoProduct);
                                
                        }
                        catch (SaveProductImagesErrorException)
                        { continue; }
                        catch (SavedButHasException)
                        { continue; }                        
                        
                    }
                }

                return taoBaoProducts.Cast<ICrossPlatform>().ToList();
            }
            catch
            {
                throw;
            }
        }

        string[] GetDirectoryNames(string packetFile)
        {
            try
            {
                string[] imgAndCsv = new string[2];
                DirectoryInfo dir = new DirectoryInfo(packetFile);

                // Takes the first subfolder and the first .csv found; if either is missing, the
                // index fails and becomes the generic packet error below.
                imgAndCsv[0] = dir.GetDirectories()[0].FullName;
                imgAndCsv[1] = dir.GetFiles("*.csv")[0].FullName;

                return imgAndCsv;
            }
            catch
            {
                throw new Exception("数据包错误");
            }
        }

        private void ReNameImages(string imgPath)
        {
            if (Directory.Exists(imgPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(imgPath);
                FileInfo[] files = dirInfo.GetFiles("*.tbi");

                // When a .jpg with the target name already exists, the .tbi file is left in place
                // rather than overwriting it.
                foreach (FileInfo f in files)
                {
                    string destName = f.FullName;
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\.tbi", System.Text.RegularExpressions.RegexOptions.RightToLeft);

                    destName = r.Replace(destName, ".jpg");

                    if (!File.Exists(destName))
                    {
                        f.MoveTo(destName);
                    }
                }
            }
        }

        private List<string> GetImageList(string content, string imgPath)
        {
            //  "http://g.search3.alicdn.com/img/bao/uploaded/i4/i4/TB1fFUmHpXXXXbjapXXXXXXXXXX_!!0-item_pic.jpg_76x76:"|"http://g.search3.alicdn.com/img/bao/uploaded/i8/TB13f3EHFXXXXaMXVXXXXXXXXXX_!!0-item_pic.jpg_76x76:"
            List<string> imgList = new List<string>();
            // Entries are separated by '|' and each one is split on ASCII or full-width colons.
            // Example: "abc:1:0:" yields key abc, which becomes imgPath\abc.jpg if that file
            // exists.
            string[] str1 = content.Split('|');
            foreach (string str in str1)
            {
                string mStr = str.Trim(new char[] { '\"' });
                string[] strs = mStr.Split(new char[] {':','：' });
                string key = "";
                // An entry with no colon gives fewer than two parts and is ignored.
                if (strs.Length >= 2)
                    key = strs[0];

                if (!string.IsNullOrEmpty(key))
                {
                    if (key == "http")
                        key = key + ":" + strs[1];
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("http://.*?");
                    if (r.IsMatch(key))
                    {
                        imgList.Add(key.Trim(new char[] { ';' }));
                    }
                    else
                    {
                        if (key.Contains(";"))
                            key = key.Replace(";", "");
                        // Local names lose any ';' so that ";def" maps to def.jpg, and the name is
                        // added only if the file exists.
                        string img = Path.Combine(imgPath, key + ".jpg");
                        if (File.Exists(img))
                            imgList.Add(img);
                    }
                }
            }
            return imgList;
        }

        private object ConvertToObj<T>(object obj)
        {
            try
            {
                string str = "";
                // Null, empty or unconvertible input all give default(T): 0 for decimal, null for
                // string.
                if (obj == null) return default(T);

                str = obj.ToString();
                if (!string.IsNullOrEmpty(str))
                    return Convert.ChangeType(str, typeof(T));
                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        #endregion IPacket 成员

        #region ICloneable 成员

        /// <summary>
        /// 克隆一个新的TaobaoProductPacket
        /// </summary>
        /// <returns>新的TaobaoProductPacket</returns>
        public override object Clone()
        {
            // No state is copied, because the packet holds no instance fields.
            TaobaoProductPacket packet = new TaobaoProductPacket();

            return packet;
        }

        /// <summary>
        /// Returns the ShopType.TaoBao value when the header has all required columns, and 0 for
        /// any failure, including an unreadable file or a missing column.
        /// </summary>
        public override int GetImportShopType(string packetFile)
        {
            string csvFile = "";

            bool isDirectory = true;

            if (Path.GetExtension(packetFile) == ".csv")
            {
                csvFile = packetFile;
                isDirectory = false;
            }

            string guid = Guid.NewGuid().ToString();

            string unpackDirectory = Path.Combine(Path.GetDirectoryName(packetFile), guid);

            try
            {
                if (isDirectory)
                {
                    // Only the CSV is extracted from an archive, and it is then read as temp.csv
                    // inside the unpack folder.
                    FileUtility.UnpackSpecifiedFilesExt(packetFile, unpackDirectory, "csv");
                    csvFile = Path.Combine(unpackDirectory, "temp.csv");
                }

                List<string> cols = new List<string>();
                cols.Add("宝贝名称");
                cols.Add("宝贝类目");
                cols.Add("宝贝价格");
                cols.Add("宝贝描述");
                cols.Add("新图片");

                string[] temp = CSVHelper.GetCsvHeadFromCsv(csvFile);
                bool isTao = true;
                // Every column must appear exactly as written in the header; the first one missing
                // stops the check.
                foreach (var item in cols)
                {
                    string s = temp.FirstOrDefault(o => o == item);
                    if (s == null)
                    {
                        isTao = false;
                        break;
                    }
                }
                if (isTao)
                {
                    return (int)ShopType.TaoBao;
                }
                else
                {
                    // This exception is caught just below, so a wrong header turns into a return
                    // value of 0.
                    throw new Exception("svc格式错误");
                }
            }
            catch
            {
                return 0;
            }
            finally
            {
                // The temporary unpack folder is deleted whatever the outcome; for a bare .csv it
                // was never created, so nothing is removed.
                if (Directory.Exists(unpackDirectory))
                {
                    Directory.Delete(unpackDirectory, true);
                }
            }
        }

        #endregion
    }
}
