/*
 * Declares the product rows of the "Product" table. Each row is tied to its package by the
 * PackageAndProduct relation, which matches the product's PackageCode to the PackageCode of a
 * Package row. ProductItemWithImage adds the product picture bytes and a flag recording whether
 * that picture has been downloaded.
 */
namespace JSON.GTA.Ali.Print.Models
{
    using JSON.DataTableConverter;

    /// <summary>
    /// 待清关专用实体
    /// </summary>
    [DataTable("Product")]
    [DataRelation("PackageAndProduct", "Package", "PackageCode", "PackageCode")]
    internal class ProductItem
    {
        /// <summary>
        /// Must hold the same code as the owning package's PackageCode; PackageID alone does not
        /// link the two.
        /// </summary>
        [DataColumn("PackageCode", false)]
        public string PackageCode { get; set; }

        [DataColumn("PackageID", false)]
        public long PackageID { get; set; }

        [DataColumn("OrderID", false)]
        public long OrderID { get; set; }


        #region 产品
        [DataColumn("ProductID", false)]
        public long ProductID { get; set; }

        [DataColumn("Name", false)]
        public string Name { get; set; }

        /// <summary>
        /// Unit price as a double, kept apart from Quantity; any line total is left to the
        /// consumer.
        /// </summary>
        [DataColumn("Price", false)]
        public double Price { get; set; }

        [DataColumn("Quantity", false)]
        public int Quantity { get; set; }

        [DataColumn("Unit", false)]
        public string Unit { get; set; }


        [DataColumn("StoreCode", false)]
        public string StoreCode { get; set; }

        [DataColumn("Properties", false)]
        public string Properties { get; set; }
        #endregion

        //后面的合并需要使用到的字段，为了加1效率。


        /// <summary>
        /// 自动分配的物流方式，得到形如： "发货-地面物流方式1"。
        /// </summary>
        [DataColumn("Logistics", false)]
        public string Logistics { get; set; }

        [DataColumn("Remark", false)]
        public string Remark { get; set; }

        /// <summary>
        /// 产品唯一编号
        /// </summary>
        [DataColumn("Identity", false)]
        public int Identity { get; set; }
    } 

    internal class ProductItemWithImage : ProductItem, IImageItem
    {
        /// <summary>
        /// Each new row starts out marked as not yet downloaded.
        /// </summary>
        public ProductItemWithImage()
        {
            IsDownloaded = false;
        }
        #region 产品
        /// <summary>
        /// 如果内容为空,至少必须是new byte[0]
        /// </summary>
        [DataColumn("Picture", false)]
        public byte[] Picture { get; set; }
        #endregion
        /// <summary>
        /// 为了清关面单的打印，采用输出图像信息为黑白等功能，决定产品下载进去产品图片后，必须保存到图片文件中，然后
        /// </summary>
        public bool IsDownloaded { get; set; }
    }
}
