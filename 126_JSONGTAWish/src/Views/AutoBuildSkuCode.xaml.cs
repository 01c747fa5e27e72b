/*
 * Dialog that builds SKUs for a WishProduct's variants from a pattern typed into the sku text box.
 * The pattern may contain the tokens [产品主SKU], [颜色], [尺码] and a counter such as [1,4]. The last
 * pattern is read from and written to test.ini in the startup folder through Operlni. The
 * constructor turns the 颜色 and 尺码 values from CommonMethods.GetSelectedAttrValue into SKUItemAttr
 * lists, giving duplicate values distinct SKU names, and binds them as the DataContext. On
 * confirm, each variant without a VariantsID gets the pattern with its tokens replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// AutoBuildSkuCode.xaml 的交互逻辑
    /// </summary>
    public partial class AutoBuildSkuCode : BaseWindow
    {
        /// <summary>
        /// 最近输入的自动生成SKU规则保存文件路径（1.0.3.20191127）
        /// </summary>
        public string FileName = System.Windows.Forms.Application.StartupPath + "\\" + "test.ini";

        private WishProduct Product;

        private List<SKUItemAttr> lsSKUItemAttr;
        public AutoBuildSkuCode(WishProduct product)
        {
            InitializeComponent();
            this.Product = product;
            // The saved pattern is used only when the file exists and the stored value is not
            // blank; otherwise the pattern falls back to [产品主SKU]_.
            if (File.Exists(FileName))//最近输入的自动生成SKU规则（1.0.3.20191127）
            {
                sku.Text = BuildFormat = Operlni.ReadIni("section", "Key", "", FileName);
                if (string.IsNullOrWhiteSpace(BuildFormat))//如果获取不到默认是产品主SKU
                {
                    sku.Text = BuildFormat = "[产品主SKU]_";
                }
            }
            else
            {
                sku.Text = BuildFormat = "[产品主SKU]_";
            }
            lsSKUItemAttr = new List<SKUItemAttr>();


            // An attribute gets an entry only when it has at least one value, so lsSKUItemAttr
            // holds zero, one or two items, with 颜色 before 尺码.
            string[] Colorval = Entity.CommonMethods.GetSelectedAttrValue(product, "颜色");
            if (Colorval != null && Colorval.Length > 0)
            {
                lsSKUItemAttr.Add(new SKUItemAttr("颜色", Colorval));
            }
            string[] Sizeval = Entity.CommonMethods.GetSelectedAttrValue(product, "尺码");
            if (Sizeval != null && Sizeval.Length > 0)
            {
                lsSKUItemAttr.Add(new SKUItemAttr("尺码", Sizeval));
            }

            this.DataContext = lsSKUItemAttr;
        }

        public string BuildFormat { get; set; }

        /// <summary>
        /// Reads the first [start,length] token: start becomes the counter's first number and
        /// length the number of zero digits in the format, so [1,4] gives start 1 and format 0000.
        /// Without such a token the match fails and its text is empty, so start stays 0 and format
        /// is a single 0.
        /// </summary>
        private void GrowId(string sku, out int start, out string format)
        {
            start = 0;
            int length = 0;

            Match m = Regex.Match(sku, @"\[\d+,\d+\]");
            if (m != null)
            {
                MatchCollection mc = Regex.Matches(m.ToString(), @"\d+");
                if (mc != null && mc.Count == 2)
                {
                    int.TryParse(mc[0].ToString(), out start);
                    int.TryParse(mc[1].ToString(), out length);
                }
            }
            format = "0";
            for (int i = 1; i < length; i++)
            {
                format = string.Format(format + "{0}", "0");
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.PerformTheOperation))
            {
                BuildFormat = sku.Text;
                Operlni.WriteIni("section", "Key", BuildFormat, FileName);//最近输入的自动生成SKU规则保存文本文件（1.0.3.20191127）
                // With no variants nothing is rebuilt, but the pattern is still saved and the
                // dialog still closes with true.
                if (this.Product.Variants != null && lsSKUItemAttr != null)
                {
                    int num; string format;
                    // num starts at the token's start value and advances once for each variant
                    // that receives a new SKU, so variants that keep their SKU do not use up
                    // numbers.
                    GrowId(BuildFormat, out num, out format);

                    foreach (WishProductVariants variation in this.Product.Variants)
                    {
                        //判断是不是已经有VID存在
                        //重建的时候不改变已经存在的VID的SKU
                        //如果没有SKU存在，则按照我们的规则来
                        if (string.IsNullOrWhiteSpace(variation.VariantsID))
                        {
                            string tempSKU = BuildFormat;

                            // A matching 颜色 value puts its SKUName in place of the token. A
                            // variant colour with no matching value, or no 颜色 attribute at all,
                            // removes the [颜色] token instead; the 尺码 block below works the same
                            // way.
                            if (tempSKU.Contains("颜色"))
                            {
                                SKUItemAttr sia = lsSKUItemAttr.FirstOrDefault(v => v.Name == "颜色");
                                if (sia != null)
                                {
                                    AttrValue av = sia.Values.FirstOrDefault(v => v.ValueName == variation.Color);
                                    if (av != null)
                                    {
                                        if (tempSKU.Contains("[颜色]"))
                                        {
                                            tempSKU = tempSKU.Replace("[颜色]", av.SKUName);
                                        }
                                    }
                                    else
                                    {
                                        tempSKU = tempSKU.Replace("[颜色]", "");
                                    }
                                }
                                else
                                {
                                    tempSKU = tempSKU.Replace("[颜色]", "");
                                }
                            }
                            if (tempSKU.Contains("尺码"))
                            {
                                SKUItemAttr sia = lsSKUItemAttr.FirstOrDefault(v => v.Name == "尺码");
                                if (sia != null)
                                {
                                    AttrValue av = sia.Values.FirstOrDefault(v => v.ValueName == variation.Size);
                                    if (av != null)
                                    {
                                        if (tempSKU.Contains("[尺码]"))
                                        {
                                            tempSKU = tempSKU.Replace("[尺码]", av.SKUName);
                                        }
                                    }
                                    else
                                    {
                                        tempSKU = tempSKU.Replace("[尺码]", "");
                                    }
                                }
                                else
                                {
                                    tempSKU = tempSKU.Replace("[尺码]", "");
                                }
                            }
                            if (tempSKU.Contains("产品主SKU"))
                            {
                                tempSKU = tempSKU.Replace("[产品主SKU]", this.Product.ParentSku);
                            }
                            // num is increased before formatting and num - 1 is printed, so the
                            // first generated SKU uses start itself. Example: the pattern
                            // [产品主SKU]_[颜色]_[1,4] with ParentSku ABC and a colour value Red gives
                            // ABC_Red_0001, and the next new variant gets 0002. Every [d,d] token
                            // in the pattern receives the same number.
                            num++;
                            tempSKU = Regex.Replace(tempSKU, @"\[\d+,\d+\]", string.Format("{0:" + format + "}", num - 1));

                            variation.SKU = tempSKU;
                        }
                    }
                }
                this.DialogResult = true;
            }
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Tag values 1 to 4 insert a token at the caret, replacing any selected text; other values
        /// do nothing.
        /// </summary>
        private void setValue(string val)
        {
            switch (val)
            {
                case "1":
                    sku.SelectedText = "[颜色]";

                    break;
                case "2":
                    sku.SelectedText = "[尺码]";
                    break;
                case "3":
                    sku.SelectedText = "[1,4]";
                    break;
                case "4":
                    sku.SelectedText = "[产品主SKU]";
                    break;
                default:
                    break;
            }
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string val = ((Label)sender).Tag.ToString();
            setValue(val);
            // Keeps BuildFormat in step with the text box, although OK_Click reads the box again
            // before building.
            BuildFormat = sku.Text;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // DialogResult has no value when the window closes through Canecl_Click or the window
            // frame, so only then the user is asked, and declining cancels the close. OK_Click
            // sets DialogResult, so that path closes without the question.
            if (!this.DialogResult.HasValue)
            {
                //确认是否放弃
                if (!MessageBoxHelper.Confirm(Confirms.GiveUpTheOperation))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the default pattern from the attributes found in the constructor; with both
        /// present it yields [产品主SKU]_[颜色]_[尺码]_.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            sku.Text = "[产品主SKU]_";
            foreach (var p in lsSKUItemAttr)
            {
                switch (p.Name)
                {
                    case "颜色":
                        sku.Text += "[颜色]_";
                        break;
                    case "尺码":
                        sku.Text += "[尺码]_";
                        break;
                }
            }
            BuildFormat = sku.Text;
        }

        /// <summary>
        /// Holds one attribute's name and its values, each paired with the SKU name that replaces
        /// its token.
        /// </summary>
        private class SKUItemAttr
        {
            public SKUItemAttr(string attrName, string[] attrValues)
            {
                this.Name = attrName;
                Values = new List<AttrValue>();

                List<string> repeat = new List<string>();
                // Null values are dropped. A repeated value gets the first free suffix -1, -2 and
                // so on, checked against the names already taken, so Red, Red, Red become Red,
                // Red-1, Red-2.
                foreach (var attrValue in attrValues)
                {
                    AttrValue av = new AttrValue() { ValueName = attrValue };

                    if (attrValue != null)
                    {
                        var att = attrValue;
                        if (repeat.Contains(att))
                        {
                            int val = 1;
                            while (av.SKUName == null)
                            {
                                string TempName = att + "-" + val.ToString();
                                if (!repeat.Contains(TempName))
                                {
                                    av.SKUName = TempName;
                                    att = TempName;
                                }
                                val++;
                            }

                        }
                        else
                        {
                            av.SKUName = att;
                        }
                        repeat.Add(att);
                        this.Values.Add(av);
                    }
                }
            }
            public string Name { get; set; }

            public List<AttrValue> Values { get; set; }

            public WishProduct Product { get; set; }

        }

        /// <summary>
        /// One attribute value. ValueName is matched against a variant's colour or size, and
        /// SKUName is the text written into the SKU; SKUName raises a change notification whenever
        /// it changes.
        /// </summary>
        private class AttrValue
        {
            private string _skuName; public string SKUName { get { return this._skuName; } set { if (this._skuName != value) { this._skuName = value; this.OnPropertyChanged("SKUName"); } } }
            public string ValueName { get; set; }


            /// <summary>
            /// 属性propertychanged事件
            /// </summary>
            [System.NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 属性propertychanged事件
            /// </summary>
            /// <remarks>对象属性发送改变的时候触发</remarks>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }
            /// <summary>
            /// 属性发送改变
            /// </summary>
            /// <param name="propertyName">属性名称</param>
            protected void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
