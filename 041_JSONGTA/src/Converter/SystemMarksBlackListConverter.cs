/*
 * Adds a fixed system mark to a buyer's marks when the buyer's LoginId appears in the bound
 * blacklist. Values are read by position: index 0 holds the existing MarkCollection, index 1 the
 * BuyerPersonInfo and index 2 the List<MyBlackList>. On a match, a new MarkCollection is built
 * from the existing marks plus the MarkBLL item with SeqId 315502; otherwise values[0] is returned
 * as is.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using System.Collections.Concurrent;
using JSON.GTA.BLL;
using JSON.GTA.Ali.Entity;
using System.Linq;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 系统标记转换器
    /// </summary>
    public class SystemMarksBlackListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            //若对应的黑名单中存在,则添加系统标记

            var myBlackLists = values[2] as List<MyBlackList>;
            var BuyerPersonInfo = values[1] as BuyerPersonInfo;
            if (myBlackLists != null && BuyerPersonInfo != null &&
                myBlackLists.FirstOrDefault(i => i.BuyerLoginId == BuyerPersonInfo.LoginId) != null)
            {
                var realMark = values[0] as MarkCollection;
                List<MemberMark> newMarks = new List<MemberMark>();
                if (realMark != null)
                {
                    // Copying into a new list leaves the bound collection untouched and hands the
                    // binding a new object.
                    newMarks.AddRange(realMark);
                }
                // Skipping when the mark is already present keeps it from appearing twice.
                if (newMarks.FirstOrDefault(s => s.SeqId == 315502) == null)
                {
                    var temp = MarkBLL.Instance.Items.FirstOrDefaultForThread(s => s.SeqId == 315502);
                    newMarks.Add(temp);
                }
                return new MarkCollection(newMarks);
            }
            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
