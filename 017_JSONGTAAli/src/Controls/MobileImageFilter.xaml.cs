/*
 * A user control that carries integer minimum width and height settings and, through static
 * helpers, saves and loads such a pair as a two-line UTF-8 text file in the Ali platform settings
 * directory. SaveSetting writes width then height, and ReadSetting reads them back in that order,
 * falling back to 0 for any value it cannot get.
 */
namespace JSON.GTA.Ali.Controls
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MobileImageFilter.xaml 的交互逻辑
    /// </summary>
    public partial class MobileImageFilter : UserControl
    {
        public MobileImageFilter()
        {
            InitializeComponent();
        }
        #region =>设置项
        /// <summary>
        /// Registered with owner MobileImageFilter and default 0. The int member below shares its
        /// name with the inherited double MinHeight and hides it for C# callers.
        /// </summary>
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(int), typeof(MobileImageFilter), new PropertyMetadata(0));
        public int MinHeight
        {
            get { return (int)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(int), typeof(MobileImageFilter), new PropertyMetadata(0));
        public int MinWidth
        {
            get { return (int)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// 文件存储路径
        /// </summary>
        /// <returns></returns>
        private static string FilePath()
        {
            // Each call creates the settings directory if it is absent, so reads and writes find
            // the directory in place.
            string path = JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.Ali);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, "MobileImageFilter.txt");
        }
        /// <summary>
        /// 读取本地保存的设置
        /// </summary>
        /// <returns></returns>
        public static Tuple<int, int> ReadSetting()
        {
            int w = 0;
            int h = 0;
            try
            {
                if (File.Exists(FilePath()))
                {
                    var values = File.ReadAllLines(FilePath(), Encoding.UTF8);
                    // If the file has only one line, values[1] throws. The catch then keeps w as
                    // parsed and leaves h at 0, and text that doesn't parse also leaves 0.
                    int.TryParse(values[0], out w);
                    int.TryParse(values[1], out h);
                }
            }
            catch (Exception)
            {

            }
            return new Tuple<int, int>(w, h);
        }
        /// <summary>
        /// 保存本地设置
        /// </summary>
        /// <param name="minWidth"></param>
        /// <param name="minHeight"></param>
        public static void SaveSetting(int minWidth, int minHeight)
        {
            // WriteAllText replaces any earlier file. IO errors are not caught here and reach the
            // caller.
            var str = minWidth.ToString() + Environment.NewLine + minHeight.ToString();
            File.WriteAllText(FilePath(), str.ToString());
        }

        #endregion
    }
}
