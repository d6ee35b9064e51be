/*
 * Holds one static int, the used buffer length that the decoders set and the Intel encoder reads.
 */
using Be.Windows.Forms;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
    public class clsCommon
    {
        private static int _Flash_File_Size;

        public static int Flash_File_Size
        {
            get { return _Flash_File_Size; }
            set { _Flash_File_Size = value; }
        }
    }
}
