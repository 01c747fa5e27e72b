/*
 * Builds barcode images using settings read once from BarcodeSetting.xml in the executable's
 * folder. The private constructor copies the first settings row into a library Barcode object:
 * size, alignment, symbology, label, rotation and colours. EnsureInstance creates that single
 * shared object on its first call. GenBarCode then encodes any text with those fixed settings, so
 * edits to the XML take effect only once a new instance is created.
 */
using System;
using System.Drawing;
using System.IO;

namespace JSON.GTA.BLL
{
    public class Barcode
    {
        /// <summary>
        /// 条码生成类
        /// </summary>
        private  Libraries.Barcode.Barcode b=new Libraries.Barcode.Barcode();

        /// <summary>
        /// 初始化条码生成类成员的值
        /// </summary>
        private Barcode()
        {
            // The settings dataset is disposed when this block ends, which is safe because every
            // value is copied into b before then.
            using (Libraries.Barcode.BarcodeXML ds = new Libraries.Barcode.BarcodeXML())
            {
                // The path is built from the executable's folder, not the working directory, so
                // the file must be deployed beside the program.
                string xmlFile = Path.Combine(AppContext.ExecPath, "BarcodeSetting.xml");
                // If the file is missing or unreadable, the exception leaves the constructor,
                // instance stays null, and the next EnsureInstance call tries again.
                ds.ReadXml(xmlFile);

                // Only the first settings row is used; any further rows in the file are ignored.
                int nwidth = Convert.ToInt32(ds.Barcode[0].ImageWidth);
                int nheight = Convert.ToInt32(ds.Barcode[0].ImageHeight);

                b.Width = nwidth;
                b.Height = nheight;
                // The stored number is cast straight to the enum without a range check, so an
                // undefined value passes through unchanged.
                b.Alignment = (JSON.Libraries.Barcode.AlignmentPositions)(ds.Barcode[0].Alignment);
                JSON.Libraries.Barcode.TYPE enType = new JSON.Libraries.Barcode.TYPE();
                // Maps the display name stored in the XML to the library's symbology enum; the
                // match is exact and case-sensitive, so "code 39" does not select CODE39.
                switch (ds.Barcode[0].Type)
                {
                    case "UPC-A":
                        enType = JSON.Libraries.Barcode.TYPE.UPCA;
                        break;
                    case "UPC-E":
                        enType = JSON.Libraries.Barcode.TYPE.UPCE;
                        break;
                    case "UPC 2 Digit Ext.":
                        enType = JSON.Libraries.Barcode.TYPE.UPC_SUPPLEMENTAL_2DIGIT;
                        break;
                    case "UPC 5 Digit Ext.":
                        enType = JSON.Libraries.Barcode.TYPE.UPC_SUPPLEMENTAL_5DIGIT;
                        break;
                    case "EAN-13":
                        enType = JSON.Libraries.Barcode.TYPE.EAN13;
                        break;
                    case "JAN-13":
                        enType = JSON.Libraries.Barcode.TYPE.JAN13;
                        break;
                    case "EAN-8":
                        enType = JSON.Libraries.Barcode.TYPE.EAN8;
                        break;
                    case "ITF-14":
                        enType = JSON.Libraries.Barcode.TYPE.ITF14;
                        break;
                    case "Codabar":
                        enType = JSON.Libraries.Barcode.TYPE.Codabar;
                        break;
                    case "PostNet":
                        enType = JSON.Libraries.Barcode.TYPE.PostNet;
                        break;
                    case "Bookland/ISBN":
                        enType = JSON.Libraries.Barcode.TYPE.BOOKLAND;
                        break;
                    case "Code 11":
                        enType = JSON.Libraries.Barcode.TYPE.CODE11;
                        break;
                    case "Code 39":
                        enType = JSON.Libraries.Barcode.TYPE.CODE39;
                        break;
                    case "Code 39 Extended":
                        enType = JSON.Libraries.Barcode.TYPE.CODE39Extended;
                        break;
                    case "Code 93":
                        enType = JSON.Libraries.Barcode.TYPE.CODE93;
                        break;
                    case "LOGMARS":
                        enType = JSON.Libraries.Barcode.TYPE.LOGMARS;
                        break;
                    case "MSI":
                        enType = JSON.Libraries.Barcode.TYPE.MSI_Mod10;
                        break;
                    case "Interleaved 2 of 5":
                        enType = JSON.Libraries.Barcode.TYPE.Interleaved2of5;
                        break;
                    case "Standard 2 of 5":
                        enType = JSON.Libraries.Barcode.TYPE.Standard2of5;
                        break;
                    case "Code 128":
                        enType = JSON.Libraries.Barcode.TYPE.CODE128;
                        break;
                    case "Code 128-A":
                        enType = JSON.Libraries.Barcode.TYPE.CODE128A;
                        break;
                    case "Code 128-B":
                        enType = JSON.Libraries.Barcode.TYPE.CODE128B;
                        break;
                    case "Code 128-C":
                        enType = JSON.Libraries.Barcode.TYPE.CODE128C;
                        break;
                    case "Telepen":
                        enType = JSON.Libraries.Barcode.TYPE.Telepen;
                        break;
                    case "FIM":
                        enType = JSON.Libraries.Barcode.TYPE.FIM;
                        break;
                    // Any name not listed, including a misspelt one, falls back to Code 128.
                    default:
                        enType = JSON.Libraries.Barcode.TYPE.CODE128;
                        break;
                }
                b.EncodedType = enType;
                b.IncludeLabel = ds.Barcode[0].IncludeLabel;
                b.RotateFlipType = ds.Barcode[0].RotateFlipType;
                b.LabelPosition = (JSON.Libraries.Barcode.LabelPositions)(ds.Barcode[0].LabelPosition);
                // Color.FromName does not throw on an unknown name; it returns a colour whose ARGB
                // channels are all zero.
                b.ForeColor = System.Drawing.Color.FromName(ds.Barcode[0].Forecolor);
                b.BackColor = System.Drawing.Color.FromName(ds.Barcode[0].Backcolor);
            }
        }

        
        private static Barcode instance;

        /// <summary>
        /// The first call reads the XML; later calls return the same object and do not reread the
        /// file.
        /// </summary>
        public static Barcode EnsureInstance()
        {
            if (instance == null)
            {
                instance = new Barcode();
            }

            return instance;
        }


        /// <summary>
        /// 生成条码
        /// </summary>
        /// <param name="code"></param>
        public Image GenBarCode(string code)
        {
            // The type, width and height set in the constructor are passed on every call, so each
            // image uses the same symbology and size.
            return b.Encode(b.EncodedType, code, b.Width, b.Height);
        }
    }
}
