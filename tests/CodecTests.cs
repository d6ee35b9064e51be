/*
 * Checks the Intel HEX and Motorola S-record codecs on small hand-written files: where data lands,
 * how extended address records set the base, that LF and CRLF read alike, and that encoded text
 * decodes back to the same bytes. Decoding writes each record at its address minus the start
 * argument and sets the shared clsCommon.Flash_File_Size. On failure a codec returns false after a
 * message box, and MessageBoxCloser captures the box's caption.
 */
using Be.Windows.Forms;
using System.Linq;
using Xunit;

namespace HexCodecs.Tests
{
    public class CodecTests
    {
        readonly IntelHexFileCodec intel = new IntelHexFileCodec();
        readonly MotorolaFileCodec motorola = new MotorolaFileCodec();

        [Fact]
        public void IntelDecode_PutsDataAtAddressLessStartAndSizePastLastRecord()
        {
            byte[] buffer = new byte[0x100];
            string text = ":04011000AABBCCDDDD\r\n:020100001122CA\r\n:00000001FF\r\n";

            Assert.True(intel.IntelHexFileDecode(text, ref buffer, 0x100, 0x200));

            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD }, buffer.Skip(0x10).Take(4));
            Assert.Equal(new byte[] { 0x11, 0x22 }, buffer.Take(2));
            // The size ends after the last record read, not the highest one: 0x100 + 2 - 0x100 =
            // 2, although the first record reaches 0x114.
            Assert.Equal(2, clsCommon.Flash_File_Size);
        }

        [Fact]
        public void IntelDecode_BadChecksumOrAddressReturnsFalseWithMessage()
        {
            byte[] buffer = new byte[0x100];
            clsCommon.Flash_File_Size = 7;
            string badChecksum = ":020100001122CA\r\n:04011000AABBCCDD00\r\n";

            // The second record's checksum is wrong, which gives an empty caption and leaves
            // Flash_File_Size at 7. The first record's bytes stay written.
            Assert.Equal("", MessageBoxCloser.CaptionOfFailure(() => intel.IntelHexFileDecode(badChecksum, ref buffer, 0x100, 0x200)));
            Assert.Equal(7, clsCommon.Flash_File_Size);
            Assert.Equal(new byte[] { 0x11, 0x22 }, buffer.Take(2));
            // Address 0x0300 lies past the 0x200 end of the range, which gives the "Error in File"
            // caption.
            Assert.Equal("Error in File", MessageBoxCloser.CaptionOfFailure(() => intel.IntelHexFileDecode(":0103000011EB\r\n", ref buffer, 0x100, 0x200)));
        }

        [Fact]
        public void IntelDecode_ExtendedRecordsCheckTheirOwnChecksumAndSetTheBase()
        {
            byte[] buffer = new byte[0x200];

            // A type 04 record with upper word 0000 sets base 0, so address 0x0110 lands at buffer
            // offset 0x110.
            Assert.True(intel.IntelHexFileDecode(":020000040000FA\n:02011000AABB88\n:00000001FF\n", ref buffer, 0, 0x200));
            Assert.Equal(new byte[] { 0xAA, 0xBB }, buffer.Skip(0x110).Take(2));

            // A second 02 record replaces the base 0x100 with 0x200.
            buffer = new byte[0x200];
            // Type 02 records give the base as segment times 16. With start 0x200, address 0x0010
            // lands at 0x200 + 0x10 - 0x200 = 0x10.
            Assert.True(intel.IntelHexFileDecode(":020000020010EC\r\n:020000020020DC\r\n:02001000AABB89\r\n", ref buffer, 0x200, 0x400));
            Assert.Equal(new byte[] { 0xAA, 0xBB }, buffer.Skip(0x10).Take(2));
        }

        [Fact]
        public void Decoders_ReadEveryRecordWithLfAsWithCrLf()
        {
            string intelText = ":0400000001020304F2\n:0400040005060708DE\n:04000800090A0B0CCA\n:00000001FF\n";
            string motorolaText = "S107000001020304EE\nS107000405060708DA\nS1070008090A0B0CC6\nS9030000FC\n";
            byte[] expected = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

            foreach (string lineEnd in new[] { "\n", "\r\n" })
            {
                byte[] buffer = new byte[12];
                Assert.True(intel.IntelHexFileDecode(intelText.Replace("\n", lineEnd), ref buffer, 0, 12));
                Assert.Equal(expected, buffer);
                buffer = new byte[12];
                Assert.True(motorola.MotorolaFileDecode(motorolaText.Replace("\n", lineEnd), ref buffer, 0, 12));
                Assert.Equal(expected, buffer);
            }
        }

        [Fact]
        public void MotorolaDecode_ReadsS1S2S3AndStepsOverS0S9()
        {
            byte[] buffer = new byte[0x100];
            // The S0 header and the S9 end record carry no data. S1, S2 and S3 give 16-, 24- and
            // 32-bit addresses 0x10, 0x20 and 0x30.
            string text = "S00600004844521B\r\nS1050010AABB85\r\nS206000020CCDD30\r\nS30700000030EEFFDB\r\nS9030000FC\r\n";

            Assert.True(motorola.MotorolaFileDecode(text, ref buffer, 0, 0x100));

            Assert.Equal(new byte[] { 0xAA, 0xBB }, buffer.Skip(0x10).Take(2));
            Assert.Equal(new byte[] { 0xCC, 0xDD }, buffer.Skip(0x20).Take(2));
            Assert.Equal(new byte[] { 0xEE, 0xFF }, buffer.Skip(0x30).Take(2));
            // 0x32 is the end of the last data record: address 0x30 plus its 2 bytes.
            Assert.Equal(0x32, clsCommon.Flash_File_Size);
        }

        [Fact]
        public void MotorolaDecode_BadChecksumOrAddressReturnsFalseWithMessage()
        {
            byte[] buffer = new byte[0x100];
            clsCommon.Flash_File_Size = 7;

            // A wrong checksum gives an empty caption. Address 0x0300, past the 0x100 end, gives
            // "Error in File".
            Assert.Equal("", MessageBoxCloser.CaptionOfFailure(() => motorola.MotorolaFileDecode("S1050010AABB00\r\n", ref buffer, 0, 0x100)));
            Assert.Equal(7, clsCommon.Flash_File_Size);
            Assert.Equal("Error in File", MessageBoxCloser.CaptionOfFailure(() => motorola.MotorolaFileDecode("S104030011E7\r\n", ref buffer, 0, 0x100)));
        }

        [Fact]
        public void IntelEncode_GivesTextThatDecodesToTheSameBytes()
        {
            byte[] buffer = new byte[0x20000];
            // Type 04 records set bases 0x10000 and 0x20000. The 16-byte record therefore ends at
            // 0x1FFFF, and the next record begins at 0x20000, which is buffer offset 0x10000.
            string text = ":020000040001F9\r\n:10FFF0000102030405060708090A0B0C0D0E0F1079\r\n:020000040002F8\r\n:040000002122232472\r\n:00000001FF\r\n";
            Assert.True(intel.IntelHexFileDecode(text, ref buffer, 0x10000, 0x30000));
            int size = clsCommon.Flash_File_Size;
            string encoded = null;

            Assert.True(intel.IntelHexFileEncode(ref encoded, ref buffer, 0x10000, 0x30000));

            byte[] decoded = new byte[0x20000];
            // Cleared so that the last assertion shows the second decode sets the size itself.
            clsCommon.Flash_File_Size = 0;
            Assert.True(intel.IntelHexFileDecode(encoded, ref decoded, 0x10000, 0x30000));
            Assert.Equal(buffer, decoded);
            Assert.Equal(size, clsCommon.Flash_File_Size);
        }

        [Fact]
        public void IntelEncode_AddressOutOfRangeReturnsFalseWithMessage()
        {
            byte[] buffer = new byte[0x10];
            string encoded = null;
            // The size reaches past the 0x8 end passed to the encoder, which must then fail with
            // "Error in File".
            clsCommon.Flash_File_Size = 0x10;

            Assert.Equal("Error in File", MessageBoxCloser.CaptionOfFailure(() => intel.IntelHexFileEncode(ref encoded, ref buffer, 0, 0x8)));
        }
    }
}
