/*
 * Builds the list of short display titles for an AliOrderProduct. It checks the product's Tags
 * strings, its SendGoodsOperator and its logistics ServiceName. For each condition that holds, it
 * fetches the mark with a fixed SeqId from MarkBLL.Instance.Items and appends its ShortTitle, in
 * the order of the checks. Nothing is added unless Tags passes IsEmptyAndGreaterThanZero, and that
 * includes the operator and logistics checks. The result is a List<string> that may be empty.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class TagsConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tags = new List<string>();
            // The bound value must be an AliOrderProduct, because ot.Tags is read right after the
            // as-cast.
            var ot = value as AliOrderProduct;

            var tag = ot.Tags;
            if ((tag).IsEmptyAndGreaterThanZero())
            {
                // Each check is a substring match over all tags and adds one title at most,
                // however many tags contain the text.
                if (tag != null && tag.Contains(i => i.Contains("AE_PLUS")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 219674);
                    tags.Add(member.ShortTitle);
                }

                if (tag != null && tag.Contains(i => i.Contains("HBA_UP_EXPRESS")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 219672);
                    tags.Add(member.ShortTitle);
                }

                if (tag != null && tag.Contains(i => i.Contains("leadTimeTag#")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 219673);
                    // The edits below go to the object returned by Clone(false), not to the item
                    // fetched from MarkBLL.
                    var member2 = member.Clone(false);
                    // The lead time is the text after "leadTimeTag#" in the first tag that has it:
                    // "leadTimeTag#3" gives "3". That text goes through
                    // ContractHelper.DigitalConversion and is put before the mark's title.
                    var assembly = tag?.FirstOrDefault(o => o.Contains("leadTimeTag#"))?.Replace("leadTimeTag#", "");
                    member2.Assembly = assembly;
                    member2.ShortTitle = ContractHelper.DigitalConversion(assembly) + member2.ShortTitle;
                    tags.Add(member2.ShortTitle);
                }
                // The leadTimeType checks are independent, so an order carrying several of these
                // tags gets several titles.
                if (tag != null && tag.Contains(i => i.Contains("leadTimeType#cn_cross_b")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 229713);
                    tags.Add(member.ShortTitle);
                }
                if (tag != null && tag.Contains(i => i.Contains("leadTimeType#self_wh")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 229712);
                    tags.Add(member.ShortTitle);
                }
                if (tag != null && tag.Contains(i => i.Contains("leadTimeType#cn_id_wh")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 229711);
                    tags.Add(member.ShortTitle);
                }
                if (tag != null && tag.Contains(i => i.Contains("leadTimeType#cn_rtl_wh")))
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 229710);
                    tags.Add(member.ShortTitle);
                }

                // The operator checks only run because they sit inside the Tags test above.
                if (ot.SendGoodsOperator == SendGoodsOperator.cpfs)
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 219671);
                    tags.Add(member.ShortTitle);
                }
                if (ot.SendGoodsOperator == SendGoodsOperator.usShipping)
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 219675);
                    tags.Add(member.ShortTitle);
                }
                // This title is added for every operator except CVD and YunTu, so a cpfs or
                // usShipping order gets it as well as its own title.
                if (ot.SendGoodsOperator != SendGoodsOperator.CVD && ot.SendGoodsOperator != SendGoodsOperator.YunTu)
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 220148);
                    tags.Add(member.ShortTitle);
                }
                // When Logistics is null, the null-conditional chain gives a null int?, and null >
                // -1 is false, so no title is added.
                if (ot.Logistics?.ServiceName.IndexOf("CAINIAO_CONSOLIDATION_") >
                    -1)
                {
                    var member = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 220149);
                    tags.Add(member.ShortTitle);
                }
            }

            return tags;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
