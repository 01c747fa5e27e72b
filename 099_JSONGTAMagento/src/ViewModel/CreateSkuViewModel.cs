/*
 * Holds the batch SKU settings and builds each SKU from them; the constructor defaults are start 1
 * and 4 digits.
 */
using System.ComponentModel;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// 批量生成 SKU 的设置：前缀加从 Start 起的序号，序号补零到 Digits 位（如前缀 MUG、4 位：MUG0001、MUG0002……）
    /// </summary>
    public class CreateSkuViewModel : INotifyPropertyChanged
    {
        public CreateSkuViewModel()
        {
            Start = 1;
            Digits = 4;
        }

        public string Prefix { get; set; }

        public int Start { get; set; }

        public int Digits { get; set; }

        public int[] DigitsList
        {
            get { return new[] { 1, 2, 3, 4, 5, 6 }; }
        }

        /// <summary>
        /// 第 index 个（从 0 起）商品的 SKU
        /// </summary>
        public string BuildSku(int index)
        {
            // Example: Start 1, Digits 4 and index 2 give 3, padded to 0003. PadLeft never
            // truncates, so 12345 with 4 digits stays 12345.
            return Prefix + (Start + index).ToString().PadLeft(Digits, '0');
        }

        public string Error
        {
            // Only the prefix is checked, and a whitespace-only prefix counts as empty.
            get { return string.IsNullOrWhiteSpace(Prefix) ? "请输入SKU前缀。" : string.Empty; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
