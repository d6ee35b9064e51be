/*
 * Decodes Motorola S-record text into a flat byte buffer whose offset 0 stands for memStartaddr.
 * It scans for S1, S2 and S3 records, which carry 16-, 24- and 32-bit addresses, checks each
 * checksum, and writes data bytes at their offsets. Other S-record types are stepped over one
 * character at a time. On success it stores in clsCommon.Flash_File_Size the offset past the last
 * data record, the length the Intel HEX encoder writes. The first error shows a message box and
 * returns false.
 */
using Be.Windows.Forms;
using System;
using System.Windows.Forms;
using System.IO;

namespace Be.Windows.Forms
{
    public sealed class MotorolaFileCodec
    {
        /// <summary>
        /// Bytes no record covers keep the buffer's prior contents, and a later record for an
        /// address overwrites an earlier one. lineNumber counts only S1, S2 and S3 records and is
        /// shown without adding one, so the first record reports 0.
        /// </summary>
        public bool MotorolaFileDecode(string fileAsString, ref byte[] _fileHexData, int memStartaddr, int memEndAddr)
        {
            int fileLen = fileAsString.Length;
            int Index;
            string chars;
            byte length, checksum;
            int startingAddress, currentAddress = 0;
            byte data;
            byte passedBytes;
            int lineNumber;
            Index = 0;
            lineNumber = 0;

            while (Index < fileLen)
            {
                if ((fileAsString[Index] == 'S') && (fileAsString[Index + 1] == '1'))
                {
                    string errMsg;
                    // The count byte covers address, data and checksum bytes; the checksum sums
                    // count and address bytes but not the type characters.
                    chars = fileAsString.Substring(Index + 2, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 4, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 6, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    // S1 addresses are 16-bit with no base added; chars keeps the four digits for
                    // the error text.
                    chars = fileAsString.Substring(Index + 4, 4);
                    startingAddress = System.Convert.ToInt32(chars, 16);
                    if (startingAddress < memStartaddr || startingAddress >= memEndAddr)
                    {
                        errMsg = "Address 0x" + chars + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    currentAddress = startingAddress - memStartaddr;

                    // An S1 record holds length - 3 data bytes, since the two address bytes and
                    // the checksum are counted too, so the inclusive bound is length - 4. Example:
                    // count 0x13 gives 16 data bytes; count 3 gives -1 and no data.
                    for (passedBytes = 0; passedBytes <= (length - 4); passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 8, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                        // Checked per byte because a record starting in range may run past
                        // memEndAddr or the buffer end.
                        if (currentAddress + memStartaddr >= memEndAddr || currentAddress >= _fileHexData.Length)
                        {
                            errMsg = "Address 0x" + (currentAddress + memStartaddr).ToString("X") + " is out of range..";
                            MessageBox.Show(errMsg, "Error in File");
                            return false;
                        }
                        _fileHexData[currentAddress] = data;
                        currentAddress = currentAddress + 1;
                    }

                    // passedBytes is now length - 3, so this reads offset 8 + 2 * (length - 3) = 2
                    // + 2 * length, the checksum byte.
                    chars = fileAsString.Substring(Index + passedBytes * 2 + 8, 2);
                    data = System.Convert.ToByte(chars, 16);
                    // The checksum byte is the ones' complement of the wrapped sum, so the two add
                    // to exactly 0xFF in int arithmetic. Example: count 03 and address 00 00 sum
                    // to 03, needing checksum FC.
                    if ((checksum + data) != 0xff)
                    {
                        errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    // This skips 4 header characters plus 2 per counted byte, onto the line end.
                    // The shared Index += 1 steps past it.
                    Index = Index + length * 2 + 4;
                    lineNumber = lineNumber + 1;
                }
                else if ((fileAsString[Index] == 'S') && (fileAsString[Index + 1] == '2'))
                {
                    chars = fileAsString.Substring(Index + 2, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 4, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 6, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    // The third address byte moves data two characters later, leaving length - 4
                    // data bytes per record.
                    chars = fileAsString.Substring(Index + 8, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 4, 6);
                    startingAddress = System.Convert.ToInt32(chars, 16);
                    if (startingAddress < memStartaddr || startingAddress >= memEndAddr)
                    {
                        var errMsg = "Address 0x" + chars + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    currentAddress = startingAddress - memStartaddr;

                    for (passedBytes = 0; passedBytes <= (length - 5); passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 10, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                        if (currentAddress + memStartaddr >= memEndAddr || currentAddress >= _fileHexData.Length)
                        {
                            var errMsg = "Address 0x" + (currentAddress + memStartaddr).ToString("X") + " is out of range..";
                            MessageBox.Show(errMsg, "Error in File");
                            return false;
                        }
                        _fileHexData[currentAddress] = data;
                        currentAddress = currentAddress + 1;
                    }

                    chars = fileAsString.Substring(Index + passedBytes * 2 + 10, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((checksum + data) != 0xff)
                    {
                        var errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    // The same advance suits all three types because the count already includes
                    // the address bytes.
                    Index = Index + length * 2 + 4;
                    lineNumber = lineNumber + 1;
                }
                else if ((fileAsString[Index] == 'S') && (fileAsString[Index + 1] == '3'))
                {
                    chars = fileAsString.Substring(Index + 2, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 4, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 6, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 8, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 10, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    // Convert.ToInt32 parses eight digits at or above 80000000 as negative, so
                    // they fail the lower bound whenever memStartaddr is not negative.
                    chars = fileAsString.Substring(Index + 4, 8);
                    startingAddress = System.Convert.ToInt32(chars, 16);
                    if (startingAddress < memStartaddr || startingAddress >= memEndAddr)
                    {
                        var errMsg = "Address 0x" + chars + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    currentAddress = startingAddress - memStartaddr;

                    // S3 holds length - 5 data bytes, starting at offset 12 after four address
                    // bytes.
                    for (passedBytes = 0; passedBytes <= (length - 6); passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 12, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                        if (currentAddress + memStartaddr >= memEndAddr || currentAddress >= _fileHexData.Length)
                        {
                            var errMsg = "Address 0x" + (currentAddress + memStartaddr).ToString("X") + " is out of range..";
                            MessageBox.Show(errMsg, "Error in File");
                            return false;
                        }
                        _fileHexData[currentAddress] = data;
                        currentAddress = currentAddress + 1;
                    }

                    chars = fileAsString.Substring(Index + passedBytes * 2 + 12, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((checksum + data) != 0xff)
                    {
                        var errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    Index = Index + length * 2 + 4;
                    lineNumber = lineNumber + 1;
                }
                // Steps past a processed record's line end, or one character through anything that
                // is not an S1, S2 or S3 start.
                Index += 1;
            }

            // Stays 0 when no data record was found; otherwise it is the offset after the last
            // record in file order, not the highest offset written.
            clsCommon.Flash_File_Size = currentAddress;
            return (true);
        }
    }
}
