/*
 * Imports Taobao product exports, either a bare .csv or an archive holding a CSV and an image
 * folder, as draft products of the current shop. CanImprot extracts only CSV files into a
 * GUID-named folder next to the packet, checks the header for five required columns and deletes
 * that folder again. Import first queues itself as a GTATask. On the run with a task it locates
 * the CSV and image folder, renames .tbi images to .jpg, and turns each data row into an
 * AliProduct saved as a draft, with its image upload handed to ThreadProxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Data;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali
{
    class TaobaoProductDataPacket : ProductDataPacket
    {
        protected override bool CanImprot(string packetFile)
        {
            string csvPath = "";

            // Anything whose extension is not exactly ".csv" is treated as an archive.
            bool zipFile = true;

            if (Path.GetExtension(packetFile) == ".csv")
            {
                csvPath = packetFile;
                zipFile = false;
            }

            string fileGuid = Guid.NewGuid().ToString();

            string directory = Path.Combine(Path.GetDirectoryName(packetFile), fileGuid);

            try
            {
                if (zipFile)
                {
                    // Only CSV entries are extracted; the header is then read from temp.csv inside
                    // that folder.
                    FileUtility.UnpackSpecifiedFilesExt(packetFile, directory, "csv");
                    csvPath =  Path.Combine(directory, "temp.csv");
                }

                List<string> taobaoCsvColumnNames = new List<string>();
                taobaoCsvColumnNames.Add("宝贝名称");
                taobaoCsvColumnNames.Add("宝贝类目");
                taobaoCsvColumnNames.Add("宝贝价格");
                taobaoCsvColumnNames.Add("宝贝描述");
                taobaoCsvColumnNames.Add("新图片");

                var csvHeader= CSVHelper.GetCsvHeadFromCsv(csvPath);

                bool isContainColumnNames = true;

                // All five headers must be present; one missing column rejects the file.
                foreach (var item in taobaoCsvColumnNames)
                {
                    if (csvHeader.FirstOrDefault(s => s == item) == null)
                    {
                        isContainColumnNames = false;
                        break;
                    }
                }

                if (isContainColumnNames)
                {
                    return true;
                }

                return false;
            }

            catch
            {
                // Any failure, such as an archive that cannot be unpacked or a missing temp.csv,
                // means the file is not accepted as a Taobao packet.
                return false; ;
            }

            finally
            {
                // Runs after either return and after the catch, so the temporary folder is removed
                // whatever the outcome.
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        protected override void Import(string packetFile, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            // For a path that does not exist nothing happens: no task is queued and no message is
            // set.
            if (File.Exists(packetFile))
            {
                if (task == null)
                {
                    task = new JSON.GTA.Tasks.GTATask(string.Format("{0} - 导入产品", currentShop), new Action<string, JSON.GTA.Entity.OnlineShop, JSON.GTA.Tasks.GTATask>(this.Import), true, true);
                    task.AddMethodParas(packetFile);
                    task.AddMethodParas(currentShop);
                    JSON.GTA.Tasks.TaskEngine.AddTask(task);
                    return;
                }

                // pathString[0] is the image folder and pathString[1] the CSV path.
                string[] pathString = new string[2];

                bool unzip = true;

                if (Path.GetExtension(packetFile) == ".csv")
                {
                    string fileName = Path.GetFileNameWithoutExtension(packetFile);
                    string fileAllName = Path.GetFileName(packetFile);
                    string dirPath = Path.GetDirectoryName(packetFile);
                    // For a bare CSV the images are looked for in a folder beside it named like
                    // the file without its extension, e.g. C:\x\items.csv uses C:\x\items.
                    pathString[0] = Path.Combine(dirPath, fileName);
                    pathString[1] = Path.Combine(dirPath, fileAllName);
                    unzip = false;

                }

                string fileGuid = Guid.NewGuid().ToString();

                string directory = Path.Combine(Path.GetDirectoryName(packetFile), fileGuid);

                try
                {
                    List<AliProduct> importProducts = new List<AliProduct>();

                    if (unzip)
                    {
                        FileUtility.UnpackFiles(packetFile, directory);
                        // For an archive, everything is unpacked into a GUID-named folder and
                        // GetDirectoryNames picks the image folder and CSV from it.
                        pathString = GetDirectoryNames(directory);
                    }

                    // Runs before rows are read, because GetImageList only finds local images by
                    // their .jpg names.
                    ReNameImages(pathString[0]);

                    DataTable dt = JSON.GTA.Utilities.CSVHelper.ToDataTable2(pathString[1]);

                    int i = 0;

                    int ImportProductCount = 0;

                    foreach (DataRow dr in dt.Rows)
                    {
                        i++;
                        task.Message = string.Format("正在导入第{0}/{1}个产品…", i, dt.Rows.Count);

                        try
                        {
                            // Skips a row that repeats the header names.
                            if (dr["宝贝名称"].ToString() == "宝贝名称" && dr["宝贝价格"].ToString() == "宝贝价格")
                            {
                                continue;
                            }

                            AliProduct product = new AliProduct();

                            product.Subject = dr["宝贝名称"].ToString().Trim('"');

                            // Rows with a blank name are skipped and not counted.
                            if(product.Subject.Trim() == "")
                            {
                                continue;
                            }

                            // A missing or unparsable price becomes 0 through ConvertToObj.
                            product.ProductPrice = (double)ConvertToObj<double>(dr["宝贝价格"]);

                            if (!string.IsNullOrWhiteSpace((string)ConvertToObj<string>(dr["宝贝描述"])))
                            {
                                // CSV quoting is undone: outer quotes are trimmed and doubled
                                // quotes collapsed, e.g. "a ""b""" becomes a "b.
                                product.Detail = ((string)ConvertToObj<string>(dr["宝贝描述"])).Trim('"');

                                if (!string.IsNullOrWhiteSpace(product.Detail))
                                {
                                    product.Detail = product.Detail.Replace("\"\"", "\"");
                                }
                            }
                            else
                            {
                                product.Detail = string.Empty;
                            }

                            product.Images = GetImageList(dr["新图片"].ToString(), pathString[0]).ToArray();
                            // Fields not read from the CSV get fixed values.
                            product.PackageHeight = 1;
                            product.PackageLength = 1;
                            product.PackageWidth = 1;
                            product.GrossWeight = 1;
                            product.DeliveryTime = 7;
                            product.UnitID = 100000015;

                            // Saved as a draft before the image upload, which is passed
                            // product.ID.
                            JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop).SaveDraft(product);
                            ThreadProxy.Execute(JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop).UploadProductImgByOss
                                           , new List<int>() { product.ID });
                            importProducts.Add(product);
                            // Counted only after the save and upload hand-off; a
                            // SaveProductImagesErrorException skips the row, and other exceptions
                            // leave through the outer catch, which rethrows them.
                            ImportProductCount++;
                        }
                        catch (JSON.GTA.Exceptions.SaveProductImagesErrorException)
                        {
                        }
                    }

                    task.Message = string.Format("成功导入{0}个产品", ImportProductCount);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes the extracted folder: its first subdirectory becomes the image folder and its
        /// first .csv file the data file. If either is missing, the failure is replaced by a plain
        /// Exception with a packet-error message.
        /// </summary>
        private string[] GetDirectoryNames(string packetFile)
        {
            try
            {
                string[] path = new string[2];

                DirectoryInfo directory = new DirectoryInfo(packetFile);
                path[0] = directory.GetDirectories()[0].FullName;
                path[1] = directory.GetFiles("*.csv")[0].FullName;
                return path;
            }
            catch
            {
                throw new Exception("数据包错误");
            }
        }

        /// <summary>
        /// Renames each .tbi file in the folder to .jpg; a file keeps its .tbi name when the .jpg
        /// name already exists. A missing folder is ignored.
        /// </summary>
        private void ReNameImages(string imgPath)
        {
            if (Directory.Exists(imgPath))
            {
                DirectoryInfo d = new DirectoryInfo(imgPath);

                foreach (var f in d.GetFiles("*.tbi"))
                {
                    var path = f.FullName;
                    Regex r = new Regex(@"\.tbi", RegexOptions.RightToLeft);
                    path = r.Replace(path, ".jpg");

                    if (!File.Exists(path))
                    {
                        f.MoveTo(path);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the image cell: entries are separated by '|', and each is split on an ASCII or
        /// full-width colon; an entry with fewer than two parts is ignored.
        /// </summary>
        private List<AliProductImage> GetImageList(string content, string imgPath)
        {
            List<AliProductImage> imglist = new List<AliProductImage>();

            if (!string.IsNullOrWhiteSpace(content))
            {
                string[] c0 = content.Split('|');
                foreach (var c1 in c0)
                {
                    string[] c2 = c1.Trim('"').Split(':', '：');
                    string newPath = "";

                    if (c2.Length >= 2)
                    {
                        newPath = c2[0];
                    }

                    if (!string.IsNullOrEmpty(newPath))
                    {
                        if (newPath == "http")
                        {
                            newPath = newPath + ":" + c2[1];
                        }

                        Regex regex = new Regex(@"http://.*?");

                        if (regex.IsMatch(newPath))
                        {
                            imglist.Add(AliProductImage.Create(newPath.Trim(';')));
                            continue;
                        }

                        else
                        {
                            // Otherwise the first part is a local image name: ';' is stripped,
                            // .jpg appended, and the image kept only if that file exists, e.g.
                            // "abc;:1:0" looks for abc.jpg in imgPath.
                            if (newPath.Contains(";"))
                            {
                                newPath = newPath.Replace(";", "");
                            }

                            string path = Path.Combine(imgPath, newPath + ".jpg");

                            if (File.Exists(path))
                            {
                                imglist.Add(AliProductImage.Create(path));
                            }
                        }
                    }
                }
            }

            return imglist;
        }

        /// <summary>
        /// Converts a cell to T and returns default(T) for null, empty text or text that does not
        /// convert: "12.5" as double gives 12.5, "abc" gives 0, and an empty cell read as string
        /// gives null.
        /// </summary>
        private object ConvertToObj<T>(object obj)
        {
            try
            {
                string newObj = "";

                if (obj == null)
                {
                    return default(T);
                }

                newObj = obj.ToString();

                if (!string.IsNullOrEmpty(newObj))
                {
                    return Convert.ChangeType(newObj, typeof(T));
                }

                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        protected override void Export(string savePath, JSON.GTA.Ali.Entity.AliProductItem[] productList, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            throw new NotSupportedException();
        }
    }
}
