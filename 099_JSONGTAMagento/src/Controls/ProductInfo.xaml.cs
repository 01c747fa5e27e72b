/*
 * Edits one Magento product held as the DataContext. Setting Id above zero loads the full product
 * through MgtProductBll; any other value starts a blank MgtProduct. The business object is created
 * for AppContext.CurrentShop at construction, so that shop must be set before the control is
 * built. Both buttons run the same validate-then-save step. Publish goes on to publish only when
 * saving succeeded, and either button then closes the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Controls
{
    /// <summary>
    /// 商品的编辑（新增时 Id 为 0）：保存到本地商品库，或保存后发布到店铺
    /// </summary>
    public partial class ProductInfo : UserControl
    {
        private readonly MgtProductBll _bll;
        private int _id;

        public ProductInfo()
        {
            InitializeComponent();
            _bll = MgtProductBll.CreateInstance(AppContext.CurrentShop);
            DataContext = new MgtProduct();
        }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                DataContext = value > 0 ? _bll.GetFullInfo(value) : new MgtProduct();
            }
        }

        private MgtProduct Product
        {
            // The cast holds because the constructor and the Id setter only ever assign an
            // MgtProduct.
            get { return (MgtProduct)DataContext; }
        }

        private bool Save()
        {
            if (!string.IsNullOrEmpty(Product.Error))
            {
                MessageBoxHelper.ShowMessage(Product.Error);
                return false;
            }
            _bll.Save(Product);
            return true;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (Save())
                Window.GetWindow(this).Close();
        }

        private void Publish_Click(object sender, RoutedEventArgs e)
        {
            if (Save())
            {
                _bll.Publish(Product);
                Window.GetWindow(this).Close();
            }
        }
    }
}
