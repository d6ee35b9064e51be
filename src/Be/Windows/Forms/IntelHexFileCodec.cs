/*
 * Converts between Intel HEX text and a flat byte buffer whose offset 0 stands for memStartaddr,
 * with clsCommon.Flash_File_Size carrying the used length between the two directions. Decoding
 * scans for ':' records of types 00, 02 and 04, checks each checksum, and writes data bytes at
 * their offsets. It then stores the offset past the last data record in Flash_File_Size. Encoding
 * reads that size back, so it covers the intended bytes only after a decode or another setter has
 * run. Both methods stop at the first error, show a message box and return false.
 */
using Be.Windows.Forms;
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Be.Windows.Forms
{
    public sealed class IntelHexFileCodec
    {
        /// <summary>
        /// Records are found by scanning for ':' rather than by splitting lines. Other record
        /// types, such as end-of-file 01, are stepped over one character at a time. Bytes no record
        /// covers keep the buffer's prior contents, and a later record for an address overwrites an
        /// earlier one.
        /// </summary>
        public bool IntelHexFileDecode(string fileAsString, ref byte[] _fileHexData, int memStartaddr, int memEndAddr)
        {
            int fileLen = fileAsString.Length;
            int Index;
            string chars;
            byte length, checksum;
            // extendedLinearAddress is the base added to each data record's 16-bit address; types
            // 02 and 04 both overwrite it, so whichever came last applies. currentAddress is a
            // buffer offset, not a device address.
            int startingAddress, currentAddress = 0, extendedLinearAddress = 0;
            byte data;
            byte passedBytes;
            // lineNumber counts only records of types 00, 02 and 04, so a checksum error shows
            // that count plus one.
            int lineNumber;
            Index = 0;
            lineNumber = 0;


            while (Index < fileLen)
            {
                if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '0')
                {
                    string errMsg;
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    // The running checksum is a byte, so every addition wraps mod 256; the type
                    // byte 00 adds nothing and is not read.
                    checksum = length;
                    chars = fileAsString.Substring(Index + 3, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 5, 2);
                    checksum += System.Convert.ToByte(chars, 16);
                    chars = fileAsString.Substring(Index + 3, 4);
                    startingAddress = System.Convert.ToInt32(chars, 16);
                    startingAddress += extendedLinearAddress;
                    // Example: with base 0x10000 and address field 0x0200, startingAddress is
                    // 0x10200, which goes to offset 0x200 when memStartaddr is 0x10000. The error
                    // text shows only the four address digits, not the sum.
                    if (startingAddress < memStartaddr || startingAddress >= memEndAddr)
                    {

                        errMsg = "Address 0x" + chars + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    currentAddress = startingAddress - memStartaddr;
                    // A byte count of zero makes length - 1 equal -1 in int arithmetic, so the
                    // loop runs no times and only the checksum is read.
                    for (passedBytes = 0; passedBytes <= length - 1; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 9, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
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
                    // All bytes including the checksum must sum to 0 mod 256; the cast drops the
                    // carry. Example: 02 00 00 04 08 00 sum to 0x0E, and checksum 0xF2 brings this
                    // to 0x100, which casts to 0.
                    if ((byte)(checksum + data) != 0)
                    {
                        errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    // This skips 11 header and checksum characters plus 2 per data byte, onto the
                    // line end. The shared Index += 1 steps past it, so the next ':' is found by
                    // scanning forward whether lines end in LF or CRLF.
                    Index = Index + length * 2 + 11;
                    lineNumber += 1;
                }
                else if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '2')
                {
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 9, 4);
                    // This record's value shifted left by 4 replaces the current base.
                    extendedLinearAddress = System.Convert.ToInt32(chars, 16) << 4;
                    // This sums length + 3 bytes starting at offset 3, so the address, type and
                    // data bytes are counted here rather than one by one.
                    for (passedBytes = 0; passedBytes <= length + 2; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                    }
                    // passedBytes is length + 3 here, so this reads offset 3 + 2 * (length + 3) =
                    // 9 + 2 * length, the checksum byte.
                    chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((byte)(checksum + data) != 0)
                    {
                        string errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    Index = Index + length * 2 + 11;
                    lineNumber += 1;
                }
                else if (fileAsString[Index] == ':' && fileAsString[Index + 7] == '0' && fileAsString[Index + 8] == '4')
                {
                    chars = fileAsString.Substring(Index + 1, 2);
                    length = System.Convert.ToByte(chars, 16);
                    checksum = length;
                    chars = fileAsString.Substring(Index + 9, 4);
                    // Type 04 sets the upper 16 bits: value 0x0800 gives a base of 0x08000000.
                    extendedLinearAddress = System.Convert.ToInt32(chars, 16);
                    extendedLinearAddress = extendedLinearAddress << 16;
                    for (passedBytes = 0; passedBytes <= length + 2; passedBytes++)
                    {
                        chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                        data = System.Convert.ToByte(chars, 16);
                        checksum += data;
                    }
                    chars = fileAsString.Substring(Index + passedBytes * 2 + 3, 2);
                    data = System.Convert.ToByte(chars, 16);
                    if ((byte)(checksum + data) != 0)
                    {
                        string errMsg = "CheckSum Error in Line No." + System.Convert.ToString(lineNumber + 1);
                        MessageBox.Show(errMsg);
                        return false;
                    }
                    Index = Index + length * 2 + 11;
                    lineNumber += 1;
                }
                Index += 1;
            }

            // This is the offset after the last data record in file order, not the highest offset
            // written, and stays 0 if no data record was seen.
            clsCommon.Flash_File_Size = currentAddress;
            return (true);

        }

        /// <summary>
        /// Writes the first clsCommon.Flash_File_Size bytes of the buffer into fileAsString as
        /// Intel HEX, with offset 0 standing for memStartaddr. Returns false after showing a
        /// message box on the first address out of range.
        /// </summary>
        public bool IntelHexFileEncode(ref string fileAsString, ref byte[] _fileHexData, int memStartaddr, int memEndAddr)
        {
            StringBuilder text = new StringBuilder();
            // upperAddress starts at -1, which no non-negative address shifted right by 16 can
            // equal, so the first pass emits a type 04 record.
            int Index = 0, currentAddress, upperAddress = -1, length;
            byte checksum;

            while (Index < clsCommon.Flash_File_Size)
            {
                currentAddress = memStartaddr + Index;
                // A type 04 record sets the upper 16 bits before the first data record and
                // wherever they change.
                if ((currentAddress >> 16) != upperAddress)
                {
                    upperAddress = currentAddress >> 16;
                    // Count 02 plus type 04 gives 6, plus both bytes of upperAddress, kept mod 256
                    // by the cast. For 0x0800 that is 0x0E, giving the line :020000040800F2.
                    checksum = (byte)(6 + (upperAddress >> 8) + upperAddress);
                    text.Append(":02000004" + upperAddress.ToString("X4") + ((byte)(0x100 - checksum)).ToString("X2") + "\r\n");
                }
                // A data record holds at most 16 bytes and does not cross a 64 KiB boundary.
                length = Math.Min(16, Math.Min(clsCommon.Flash_File_Size - Index, 0x10000 - (currentAddress & 0xFFFF)));
                text.Append(":" + length.ToString("X2") + (currentAddress & 0xFFFF).ToString("X4") + "00");
                // Bits above 15 of currentAddress land in the shifted term only as multiples of
                // 256, so the byte cast drops them.
                checksum = (byte)(length + (currentAddress >> 8) + currentAddress);
                for (; length > 0; length--, Index++)
                {
                    // On failure fileAsString keeps its passed-in value, since it is assigned only
                    // after every record has been built.
                    if (memStartaddr + Index >= memEndAddr || Index >= _fileHexData.Length)
                    {
                        string errMsg = "Address 0x" + (memStartaddr + Index).ToString("X") + " is out of range..";
                        MessageBox.Show(errMsg, "Error in File");
                        return false;
                    }
                    checksum += _fileHexData[Index];
                    text.Append(_fileHexData[Index].ToString("X2"));
                }
                // 0x100 - checksum is the two's complement; when checksum is 0 the result 0x100
                // casts back to 00.
                text.Append(((byte)(0x100 - checksum)).ToString("X2") + "\r\n");
            }

            // With Flash_File_Size 0 the output is this end-of-file line alone.
            text.Append(":00000001FF\r\n");
            fileAsString = text.ToString();
            return (true);
        }
    }
}
