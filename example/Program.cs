/*
 * Decodes FILE, and optionally CHANGED_FILE, into the static buffers Degiskenlerr.sabit_deger and
 * Degiskenlerr.degisen_deger over addresses 0 to 65536. Text starting with ':' is read as Intel
 * HEX and anything else as Motorola. With one file the buffer is encoded back to Intel HEX and
 * printed. With two, each run of differing bytes becomes a Selector block, and NextSelected walks
 * the blocks to print a hex offset and length for each.
 */
using Be.Windows.Forms;
using System;
using System.IO;
using Zed_FULL_Calisma2;

namespace HexExample
{
    /// <summary>
    /// Prints FILE as Intel HEX, or lists the blocks of bytes in which CHANGED_FILE differs from FILE.
    /// </summary>
    static class Program
    {
        static bool Decode(string path, ref byte[] buffer)
        {
            string text = File.ReadAllText(path);
            if (text.StartsWith(":"))
                return new IntelHexFileCodec().IntelHexFileDecode(text, ref buffer, 0, 65536);
            return new MotorolaFileCodec().MotorolaFileDecode(text, ref buffer, 0, 65536);
        }

        static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: HexExample.exe FILE [CHANGED_FILE]");
                return 1;
            }
            if (!Decode(args[0], ref Degiskenlerr.sabit_deger))
                return 1;
            if (args.Length == 1)
            {
                string hexText = null;
                if (!new IntelHexFileCodec().IntelHexFileEncode(ref hexText, ref Degiskenlerr.sabit_deger, 0, 65536))
                    return 1;
                Console.Write(hexText);
                return 0;
            }

            // Read before the second Decode, because that call overwrites Flash_File_Size; the
            // larger of the two sizes bounds the comparison.
            int size = clsCommon.Flash_File_Size;
            if (!Decode(args[1], ref Degiskenlerr.degisen_deger))
                return 1;
            size = Math.Max(size, clsCommon.Flash_File_Size);
            Selector selector = new Selector();
            // Each differing run becomes one block: if bytes 5, 6 and 7 differ and byte 8 matches,
            // end stops at 7 and AddSelection(5, 7) is called. Setting start to 7 and then the
            // loop's ++ resumes the scan at 8.
            for (int start = 0; start < size; start++)
            {
                if (Degiskenlerr.sabit_deger[start] == Degiskenlerr.degisen_deger[start])
                    continue;
                int end = start;
                while (end + 1 < size && Degiskenlerr.sabit_deger[end + 1] != Degiskenlerr.degisen_deger[end + 1])
                    end++;
                selector.AddSelection(start, end);
                start = end;
            }

            int count = 0;
            long length;
            // NextSelected(-1) yields the first block, and -1 ends the walk; blocks were added in
            // ascending order here.
            for (long offset = selector.NextSelected(-1, out length); offset != -1; offset = selector.NextSelected(offset, out length))
            {
                Console.WriteLine("0x" + offset.ToString("X4") + " " + length);
                count++;
            }
            Console.WriteLine(count + " differences");
            return 0;
        }
    }
}
