/*
 * Pairs a long position with an int length; the position can be shifted by an offset.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
	public struct changeInfo{
		public long pos;
		public int length;

		public changeInfo (long pos,int len){
			this.pos = pos;
			length = len;
		}
		/// <summary>
		/// Because this is a struct, calling this on a copy leaves the original's pos unchanged.
		/// </summary>
		public void ShiftPos (int offset){
			this.pos += offset;
		}
	}
}
