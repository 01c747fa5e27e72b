/*
 * Batch-edit step that rebuilds a product's image list from 1-based positions in its current list,
 * which both reorders and filters the images. Process reads the image URIs, picks them in the
 * order given by Info.Indexs, and replaces product.Images with the result. Info stores the
 * positions and saves them as a JSON string.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class SettingPositionImagesProcessor : ProcessorBase<AliProduct, SettingPositionImagesProcessor.Info>
    {
        private readonly Func<string> _selectOnlineImage;
        public SettingPositionImagesProcessor(JSON.GTA.Entity.OnlineShop currentShop,Func<string> selectOnlineImage)
        {
            if (selectOnlineImage == null)
            {
                throw new ArgumentNullException("selectOnlineImage");
            }
            _selectOnlineImage = selectOnlineImage;
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 调整图片位置
        /// </summary>
        public override string Title
        {
            get { return "调整图片位置"; }
        }
        public override string DataTemplateKey
        {
            get { return "SettingPositionImagesProcessor"; }
        }

        /// <summary>
        /// 当前的商铺信息
        /// </summary>
        public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 修改值
        /// </summary>
        /// <param name="product"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected override AliProduct Process(AliProduct product, Info argument)
        {
            List<string> imageList = new List<string>();
            // Snapshot of the current URIs, taken before Images is replaced.
            string[] imagesList = product.Images != null ? (from i in product.Images select i.ImageUri).ToArray() : null;
            // Positions are 1-based and taken in order. For images a, b, c and Indexs 3, 1, 5 the
            // result is c, a; Indexs 1, 1 gives a, a.
            foreach (var item in argument.Indexs)
            {
                // Any failure here is swallowed and that position skipped: a position of zero, one
                // past the end, or a product without images. A product with no images therefore
                // ends up with an empty list.
                try
                {
                    imageList.Add(imagesList[item - 1]);
                }
                catch
                {

                }
            }
            // The product is changed in place, and its images always become the newly built list,
            // even when it is empty.
            product.Images = AliProductImage.Create(imageList);
            return product;
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }
        public class Info : ProcessorConvert
        {
            /// <summary>
            /// The default keeps the first six images in their current order.
            /// </summary>
            private int[] _indexs = new int[] {1,2,3,4,5,6 };
            
             /// <summary>
             /// 创建参数
             /// </summary>
            public Info()
            {
                
            }

            /// <summary>
            /// 图片位置
            /// </summary>
            public int[] Indexs
            {
                get
                {
                    return _indexs;
                }
                set
                {
                    if (_indexs!=value)
                    {
                        _indexs = value;
                        this.OnPropertyChanged("Indexs");
                    }
                }
            }

            public override string ToString()
            {
                // The summary is the same fixed title whatever positions are chosen.
                return string.Format("调整图片位置");
            }

            #region Seria Object

            public override string SerializeObject()
            {
                // The array is stored as a JSON string inside the outer object, for example
                // "[1,2,3]", and is parsed back from that string.
                return base.SerializeObject(new
                {                    
                    Indexs = Newtonsoft.Json.JsonConvert.SerializeObject(Indexs)
                });
            }

            #endregion

            #region Deserialize Object

            public override void DeserializeObject(string Data)
            {
                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(Data);
                string IndexsData = jo.Value<string>("Indexs");
                Indexs = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(IndexsData); ;
            }
            #endregion

        }
    }
}
