/*
 * Records one image address found in detail content, with how often it repeats and the positions
 * where it appears, plus fields for a watermarked address, a merged-image list and an MD5 string.
 * Compare decides whether another address refers to this image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit
{
    public class DetailImageInfo
    {
        /// <summary>
        /// 原图url
        /// </summary>
        public string Src { get; set; }
        /// <summary>
        /// 添加水印图url
        /// </summary>
        public string AlableSrc { get; set; }
        /// <summary>
        /// 详情中重复个数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 详情中重复的序号
        /// </summary>
        public List<int> Indexs { get; set; }

        /// <summary>
        /// 详情图片处理对应的 合并图集合 
        /// </summary>
        public List<string> ImageMergeList { get; set; }

        /// <summary>
        /// 详情图片处理 对应图片的MD5码
        /// </summary>
        public string ImageMd5String { get; set; }

        /// <summary>
        /// Rejects a null src. The address is stored trimmed, and Indexs starts with the single
        /// given position; later positions must be added to Indexs by the caller.
        /// </summary>
        public DetailImageInfo(string src, int count, int index)
        {
            if (src != null)
            {
                Indexs = new List<int>();
                this.Indexs.Add(index);
                this.Src = src.Trim();
                this.Count = count;
            }
            else
            {
                throw new ArgumentNullException("src");
            }
        }

        /// <summary>
        /// Parses value with Uri. For a loopback host it requires the trimmed text to equal Src
        /// exactly. Otherwise it only checks that Src contains the path, so scheme, host and query
        /// are ignored: a value whose path is /img/1.jpg matches any Src containing "/img/1.jpg". A
        /// null value, or any exception thrown while parsing or checking, gives false.
        /// </summary>
        public bool Compare(string value)
        {
            if (value != null)
            {
                try
                {
                    var uri = new Uri(value);
                    if (uri.IsLoopback)
                    {
                        return value.Trim() == this.Src;
                    }
                    else
                    {
                        return this.Src.Contains(uri.AbsolutePath);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;

        }

        /// <summary>
        /// Returns the trimmed source address, so the object displays as its Src text.
        /// </summary>
        public override string ToString()
        {
            return this.Src;
        }
    }
}
