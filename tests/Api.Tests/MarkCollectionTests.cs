/*
 * Drives MarkCollection.TrySetMark with two shared static marks of different types. TrySetMark
 * takes the collection by ref and returns true only when it changes something. Adding a mark
 * already present and cancelling one that is absent both return false. A cancel-all item removes
 * only the marks of the type passed in.
 */
using System.Linq;
using JSON.GTA.API.Contract;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// The order-marking rules the BLLs run through MarkCollection (DHGate SetMarks, Ali warning mark).
    /// </summary>
    public class MarkCollectionTests
    {
        /// <summary>
        /// Urgent has SeqId 1 and type Normal, and Late has SeqId 2 and type Exception. The
        /// cancel-all test relies on the two types differing.
        /// </summary>
        private static readonly MemberMark Urgent = new MemberMark { SeqId = 1, ShortTitle = "急", MType = MarkType.Normal };
        private static readonly MemberMark Late = new MemberMark { SeqId = 2, ShortTitle = "迟", MType = MarkType.Exception };

        [Fact]
        public void A_mark_menu_item_adds_once_and_cancels_only_what_is_there()
        {
            var item = new MarkItem(Urgent);
            var add = item.Items.Single(i => i.Type == MarkItemType.Mark);
            var cancel = item.Items.Single(i => i.Type == MarkItemType.Cancel);
            // The collection starts as null. The first successful add must therefore create it
            // through the ref parameter, since the next asserts call marks.Single().
            MarkCollection marks = null;

            Assert.True(MarkCollection.TrySetMark(ref marks, add, MarkType.Normal));
            Assert.False(MarkCollection.TrySetMark(ref marks, add, MarkType.Normal));
            // The stored entry carries a mark time while the static Urgent keeps a null one, so
            // the collection does not hold the Urgent object itself.
            Assert.NotNull(marks.Single().MarkDateTime);
            Assert.Null(Urgent.MarkDateTime);
            Assert.True(MarkCollection.TrySetMark(ref marks, cancel, MarkType.Normal));
            Assert.Empty(marks);
            // Cancelling from the now-empty collection changes nothing and returns false.
            Assert.False(MarkCollection.TrySetMark(ref marks, cancel, MarkType.Normal));
        }

        [Fact]
        public void Cancel_all_removes_only_the_marks_of_its_type()
        {
            // Only Late has type Exception, so cancelling all Exception marks leaves SeqId 1.
            var marks = new MarkCollection(Urgent, Late);

            Assert.True(MarkCollection.TrySetMark(ref marks, MarkItem.CancelAllItem, MarkType.Exception));

            Assert.Equal(new[] { 1 }, marks.Select(m => m.SeqId).ToArray());
            Assert.False(MarkCollection.TrySetMark(ref marks, MarkItem.CancelAllItem, MarkType.Exception));
        }
    }
}
