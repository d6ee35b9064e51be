using Be.Windows.Forms;
using System;
using System.Windows.Forms;
using System.IO;

namespace Be.Windows.Forms
{
    /// <summary>
    /// Decodes Intel HEX text into a caller-supplied buffer, with offset 0 of the buffer standing
    /// for memStartaddr.
    /// </summary>
    public sealed class IntelHexFileCodec
    {
        /// <summary>
        /// Returns false after showing a message box on the first bad address or checksum. Bytes
        /// written before that point stay in the buffer.
        /// </summary>
        public bool IntelHexFileDecode(string fileAsString, ref byte[] _fileHexData, int memStartaddr, int memEndAddr)
        {
            int fileLen = fileAsString.Length;
            int Index;
            string chars;
            byte length, checksum;
            int startingAddress, currentAddress = 0, extendedLinearAddress = 0;
            byte data;
            byte passedBytes;
            int lineNumber;
            Index = 0;
            lineNumber = 0;


            while (Index < fileLen)
            {
                // Only ':' followed by record type "00" is read as data. Any other character,
                // including CR and LF, is stepped over one position at a time by the increment at
                // the loop end.
                if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '0')
                {
                    string errMsg;
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 3, 2);
                    passedBytes = System.Convert.ToByte(chars, 16);
                    checksum += passedBytes;
                    chars = fileAsString.Substring(Index + 5, 2);
                    passedBytes = System.Convert.ToByte(chars, 16);
                    checksum += passedBytes;
                    // The four address characters are taken again as one 16-bit value. Their two
                    // bytes have already been added to the checksum above.
                    chars = fileAsString.Substring(Index + 3, 4);
                    startingAddress = System.Convert.ToInt32(chars, 16);
                    // The record address is an offset from the current extended base. For example,
                    // base 0x10000 plus offset 0x0200 gives 0x10200.
                    startingAddress += extendedLinearAddress;
                    if (startingAddress < memStartaddr || startingAddress >= memEndAddr)
                    {

                        errMsg = "Address 0x" + chars + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    // Becomes the buffer index. It is also the value later stored as the file
                    // size, so it reflects the end of the last data record, not the highest
                    // address written.
                    currentAddress = startingAddress - memStartaddr;
                    for (passedBytes = 0; passedBytes <= length - 1; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 9, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                        // Both limits are checked because the buffer may be shorter than the range
                        // from memStartaddr to memEndAddr.
                        if (currentAddress + memStartaddr >= memEndAddr || currentAddress >= _fileHexData.Length)
                        {
                            errMsg = "Address 0x" + (currentAddress + memStartaddr).ToString("X") + " is out of range..";
                            MessageBox.Show(errMsg, "Error in File");
                            return false;
                        }
                        _fileHexData[currentAddress] = data;
                        currentAddress++;
                    }

                    chars = fileAsString.Substring(Index + passedBytes * 2 + 9, 2);
                    data = System.Convert.ToByte(chars, 16);
                    // Adding the checksum byte to the running byte sum must wrap to zero. For
                    // example, a sum of 0xF3 needs 0x0D.
                    if ((byte)(checksum + data) != 0)
                    {
                        errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    // This skips 11 header and checksum characters plus 2 per data byte. The
                    // shared Index += 1 then moves past one more character, so the next ':' is
                    // found by scanning forward.
                    Index = Index + length * 2 + 12;
                    lineNumber += 1;
                }
                else if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '2')
                {
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 9, 4);
                    // This record's value shifted left by 4 is added to the current base.
                    extendedLinearAddress += System.Convert.ToInt32(chars, 16) << 4;
                    // This sums length + 4 bytes starting at the length field's offset 3, so the
                    // length, address and type bytes are counted here rather than one by one.
                    for (passedBytes = 0; passedBytes <= length + 3; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                    }
                    chars = fileAsString.Substring(Index + passedBytes * 2 + 9, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((byte)(checksum + data) != 0)
                    {
                        string errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    Index = Index + length * 2 + 12;
                    lineNumber += 1;
                }
                else if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '4')
                {
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 9, 4);
                    extendedLinearAddress = System.Convert.ToInt32(chars, 16);
                    // The upper 16 bits of the base are replaced outright. For example, 0x0800
                    // becomes 0x08000000.
                    extendedLinearAddress = extendedLinearAddress << 16;
                    for (passedBytes = 0; passedBytes <= length + 3; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                    }
                    chars = fileAsString.Substring(Index + passedBytes * 2 + 9, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((byte)(checksum + data) != 0)
                    {
                        string errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    Index = Index + length * 2 + 12;
                    lineNumber += 1;
                }
                Index += 1;
            }

            clsCommon.Flash_File_Size = currentAddress;
            return (true);

        }

        public bool IntelHexFileEncode(string fileAsString, ref byte[] _fileHexData, int memStartaddr, int memEndAddr)
        {
            return (true);
        }
    }
}
