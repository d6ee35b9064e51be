/*
 * Stores inclusive byte ranges and answers whether a position falls inside one, or which range
 * starts after or ends before an offset. Every lookup scans the list in the order the ranges were
 * added, not in order of position.
 */
using System.Collections.Generic;

namespace Be.Windows.Forms
{
    public class Selector
    {
        /// <summary>
        /// Caps the number of stored ranges; once the list is full, AddSelection drops new ranges
        /// without notice.
        /// </summary>
        public static int MAX_DIFF_LIMIT_NO = 1000;

        public class Selection
        {
            public long StartPos { get; private set; }

            public long EndPos { get; private set; }
            public Selection(long startPos, long endPos)
            {
                this.StartPos = startPos;
                this.EndPos = endPos;
            }
        }

        public void AddSelection(long startPos, long endPos)
        {
            if (Selections.Count >= Selector.MAX_DIFF_LIMIT_NO)
                return;

            Selection selection = new Selection(startPos, endPos);

            // Only the start is tested, so a range that begins inside an existing one is dropped,
            // while one that only ends inside it is kept.
            if (!IsIncluded(selection))
                Selections.Add(selection);
        }

        public void ClearSelections()
        {
            Selections.Clear();
        }


        bool IsIncluded(Selection selection)
        {
            return IsSelected(selection.StartPos);
        }

        /// <summary>
        /// Both ends are inclusive, so the range 10..14 contains 10 and 14.
        /// </summary>
        public bool IsSelected(long bytePos)
        {
            for (int i = 0; i < Selections.Count; i++)
                if (bytePos >= Selections[i].StartPos && bytePos <= Selections[i].EndPos)
                    return true;

            return false;
        }

        public bool IsSelected(long bytePos, out int selBlockNo)
        {
            for (int i = 0; i < Selections.Count; i++)
            {
                if (bytePos >= Selections[i].StartPos && bytePos <= Selections[i].EndPos)
                {
                    // The number is one-based so that 0 can mean no match; the first range in the
                    // list is block 1.
                    selBlockNo = i + 1;
                    return true;
                }
            }

            selBlockNo = 0;
            return false;
        }

        public List<Selection> Selections = new List<Selection>();

        /// <summary>
        /// Returns start pos of the next selected block.
        /// </summary>
        public long NextSelected(long offset, out long length)
        {
            for (int i = 0; i < Selections.Count; i++)
            {
                // Both tests reduce to StartPos > offset, so a range starting exactly at offset is
                // skipped, and the first such range in the list wins.
                if (offset <= Selections[i].StartPos && Selections[i].StartPos > offset)
                {
                    // The length is inclusive, so 10..14 gives 5.
                    length = Selections[i].EndPos - Selections[i].StartPos + 1;
                    return Selections[i].StartPos;
                }
            }

            length = 0;
            return -1;
        }

        /// <summary>
        /// Returns start pos of the prev selected block.
        /// </summary>
        public long PrevSelected(long offset, out long length)
        {
            for (int i = Selections.Count - 1; i >= 0; i--)
            {
                // The scan runs from the end of the list and returns the last-added range whose
                // end lies strictly before offset.
                if (Selections[i].EndPos <= offset && Selections[i].EndPos < offset)
                {
                    length = Selections[i].EndPos - Selections[i].StartPos + 1;
                    return Selections[i].StartPos;
                }
            }

            length = 0;
            return -1;
        }
    }
}
