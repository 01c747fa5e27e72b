using System;

namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// product class
    ///  (ref. catalog_product_entity)
    /// </summary>
    public class MgtSimpleProduct
    {
        #region public properties

        /// <summary>
        /// database identity
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// product identification
        /// </summary>
        public Nullable<int> ProductId { get; private set; }

        /// <summary>
        /// product sku
        /// </summary>
        public string Sku { get; private set; }

        /// <summary>
        /// product name
        /// </summary>
        public string Subject { get; private set; }

        #region common properties

        /// <summary>
        /// product small image file full path
        /// </summary>
        public string Image { get; private set; }

        /// <summary>
        /// product weight
        /// </summary>
        public Nullable<double> Weight { get; private set; }

        /// <summary>
        /// product status
        /// </summary>
        public MgtProductStatus Status { get; private set; }

        /// <summary>
        /// product visibility
        /// </summary>
        public MgtProductVisibility Visibility { get; private set; }

        /// <summary>
        /// store price
        /// </summary>
        public Nullable<double> Price { get; private set; }

        /// <summary>
        /// number of stocks
        /// </summary>
        public int Quantity { get; private set; }

        /// <summary>
        /// stock state
        /// </summary>
        public MgtProductStock Stock { get; private set; }

        /// <summary>
        /// ALL Category ids
        /// </summary>
        public int[] CategoryIds { get; private set; }

        #endregion common properties

        /// <summary>
        /// local status
        /// </summary>
        public MgtProductLocalStatus LocalStatus { get; set; }

        /// <summary>
        /// error message for delete
        /// </summary>
        public string ErrorMessage { get; private set; }

        #endregion public properties

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="productId"></param>
        /// <param name="sku"></param>
        /// <param name="subject"></param>
        /// <param name="image"></param>
        /// <param name="weight"></param>
        /// <param name="status"></param>
        /// <param name="visibility"></param>
        /// <param name="price"></param>
        /// <param name="quantity"></param>
        /// <param name="stock"></param>
        /// <param name="categoryIds"></param>
        /// <param name="localStatus"></param>
        /// <param name="errorMessage"></param>
        public MgtSimpleProduct(int id, Nullable<int> productId, string sku, string subject, string image, Nullable<double> weight,
            MgtProductStatus status, MgtProductVisibility visibility, Nullable<double> price,
            int quantity, MgtProductStock stock, int[] categoryIds, MgtProductLocalStatus localStatus, string errorMessage)
        {
            // Every value is copied as given, with no checks. A null sku, subject or image stays
            // null, and categoryIds is stored as the same array reference, so later changes to the
            // caller's array show up here. The order of assignments has no effect, since each one
            // sets its own property.
            this.Id = id;
            this.ProductId = productId;
            this.Sku = sku;
            this.Subject = subject;
            this.Image = image;
            this.Weight = weight;
            this.Status = status;
            this.Visibility = visibility;
            this.Price = price;
            this.Quantity = quantity;
            this.Stock = stock;
            // CategoryIds shares the caller's array, so changes made through either reference are
            // seen by both. Copy the array first if this snapshot must stay fixed.
            this.CategoryIds = categoryIds;
            // LocalStatus is the only property with a public setter, so it is set last alongside
            // ErrorMessage. Callers can change it later to mark a local insert, update or delete
            // without rebuilding the object.
            this.ErrorMessage = errorMessage;
            this.LocalStatus = localStatus;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="product"></param>
        public MgtSimpleProduct(MgtProduct product)
            : this(product.Id, product.ProductId, product.Sku, product.Subject, product.Image, product.Weight,
                 product.Status, product.Visibility, product.Price, product.Quantity.Value, product.Stock,
                 product.CategoryIds, product.LocalStatus, product.ErrorMessage)
        { }

        #endregion constructor
    }
}
