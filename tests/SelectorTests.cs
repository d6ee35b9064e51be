/*
 * Exercises Selector block bookkeeping and changeInfo.ShiftPos: which starts AddSelection accepts,
 * the block numbers IsSelected reports, the static MAX_DIFF_LIMIT_NO cap, and how NextSelected and
 * PrevSelected step through blocks.
 */
using Be.Windows.Forms;
using Xunit;

namespace HexCodecs.Tests
{
    public class SelectorTests
    {
        [Fact]
        public void AddSelection_SkipsHeldStartsAndDropsPastTheCap()
        {
            Selector selector = new Selector();
            int blockNo;
            selector.AddSelection(10, 12);
            // Start 11 falls inside block 10..12, so this call adds nothing and the count stays 2.
            selector.AddSelection(11, 20);
            selector.AddSelection(2, 4);

            Assert.Equal(2, selector.Selections.Count);
            // IsSelected numbers blocks from 1 in the order they were added, and gives 0 when no
            // block holds the position.
            Assert.True(selector.IsSelected(11, out blockNo));
            Assert.Equal(1, blockNo);
            Assert.True(selector.IsSelected(3, out blockNo));
            Assert.Equal(2, blockNo);
            Assert.False(selector.IsSelected(7, out blockNo));
            Assert.Equal(0, blockNo);

            // The cap is static and shared, so it is restored in finally. With two blocks already
            // held, a third is dropped.
            int limit = Selector.MAX_DIFF_LIMIT_NO;
            Selector.MAX_DIFF_LIMIT_NO = 2;
            try
            {
                selector.AddSelection(30, 31);
            }
            finally
            {
                Selector.MAX_DIFF_LIMIT_NO = limit;
            }
            Assert.False(selector.IsSelected(30));

            selector.ClearSelections();
            Assert.False(selector.IsSelected(11));
        }

        [Fact]
        public void NextAndPrevSelected_WalkTheBlocksInListOrder()
        {
            Selector selector = new Selector();
            long length;
            selector.AddSelection(10, 12);
            selector.AddSelection(2, 4);

            Assert.Equal(10, selector.NextSelected(1, out length));
            Assert.Equal(3, length);
            // Stepping follows list order, not address: the block after 10..12 is 2..4, which lies
            // below 10, so the result is -1 with length 0.
            Assert.Equal(-1, selector.NextSelected(10, out length));
            Assert.Equal(0, length);
            Assert.Equal(2, selector.PrevSelected(13, out length));
            Assert.Equal(3, length);
            Assert.Equal(-1, selector.PrevSelected(4, out length));
            Assert.Equal(0, length);
        }

        [Fact]
        public void ShiftPos_MovesPosByTheOffset()
        {
            changeInfo change = new changeInfo(10, 3);
            // ShiftPos adds a signed offset: 10 + 5 = 15, then 15 - 7 = 8.
            change.ShiftPos(5);
            Assert.Equal(15, change.pos);
            change.ShiftPos(-7);
            Assert.Equal(8, change.pos);
        }
    }
}
