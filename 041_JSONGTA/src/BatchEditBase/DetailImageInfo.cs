/*
 * Holds an image URL found in a product detail, with how often it occurs and at which positions.
 * The static Images method folds each found URL into a list, so that URLs Compare treats as the
 * same image increase one entry's Count instead of adding a new one. FilterImage fills
 * ImageMergeList and ImageMd5String.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 商品详情里的图片
    /// </summary>
    public class DetailImageInfo
    {
        /// <summary>
        /// 图片地址
        /// </summary>
        public string Src { get; set; }
        /// <summary>
        /// 翻译后的图片地址
        /// </summary>
        public String AlableSrc { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public List<int> Indexs { get; set; }

        public DetailImageInfo(string src, int count, int index)
        {
            if (src == null) { throw new ArgumentNullException("src"); }
            Indexs = new List<int>();
            Indexs.Add(index);
            // Src is stored trimmed, so Compare can match a trimmed value exactly.
            Src = src.Trim();
            Count = count;
        }

        /// <summary>
        /// An image found in a description whose positions are not counted.
        /// </summary>
        public DetailImageInfo(string src, int count)
        {
            if (src == null) { throw new ArgumentNullException("src"); }
            Indexs = new List<int>();
            Src = src.Trim();
            Count = count;
        }

        public bool Compare(string value)
        {
            if (value == null) { return false; }

            // The Uri constructor throws for relative or malformed strings, so values passed in
            // must be absolute URLs.
            var index = new Uri(value);
            if (index.IsLoopback)
            {
                // A loopback URL must match Src exactly once trimmed.
                return (value.Trim() == Src);
            }
            else
            {
                return Src.Contains(index.AbsolutePath);
            }
        }

        public override string ToString()
        {
            return Src;
        }

        public List<string> ImageMergeList { get; set; }

        public string ImageMd5String { get; set; }

        public static void Images(List<DetailImageInfo> images, string url, int number,int index)
        {
            // SingleOrDefault throws if more than one entry matches the URL.
            var image = images.SingleOrDefault(img => img.Compare(url));
            if (image != null)
            {
                // Each call adds number to Count, but a position is recorded only once. Two calls
                // with number 1 at index 3 give Count 2 and Indexs [3].
                image.Count += number;
                if (!image.Indexs.Contains(index))
                {
                    image.Indexs.Add(index);
                }
            }
            else
            {

                images.Add(new DetailImageInfo(url, number, index));
            }
        }
    }
}
