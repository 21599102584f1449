/*
 * Converts between one-byte-per-character text and two-byte little-endian UTF-16 byte arrays, and
 * decodes either form into a string. GetString widens ASCII input before decoding, and
 * TryGetString turns any exception into a false result with a null string.
 */
using System;
using System.Linq;
using System.Text;

namespace Zenmebex.Communication.BluetoothLE
{
    public static class EncodingHelper
    {
        public static byte[] AsciiToUnicode(byte[] asciiBytes)
        {
            // Input is cut at the first zero byte, so {0x41, 0x00, 0x42} yields only "A".
            if (asciiBytes.Contains((byte)0))
            {
                // Fix ANSI characters -> Throw away every thing after the first zero byte
                asciiBytes = asciiBytes.TakeWhile(b => b != 0).ToArray();
            }

            // Fix Unicode characters -> Unicode encoding requires 2 bytes per character, so double the output array size and add a zero byte for every above zero byte
            byte[] decodedBytes = new byte[asciiBytes.Length * 2];

            for (int index = 0; index < asciiBytes.Length; index++)
            {
                // Each byte goes to the even, low-order slot, and the odd slot keeps the zero it
                // was created with, so 0x41 becomes 0x41, 0x00, the UTF-16LE form of 'A'.
                decodedBytes[index * 2] = asciiBytes[index];
            }

            return decodedBytes;
        }

        public static byte[] UnicodeToAscii(byte[] unicodeBytes)
        {
            // The output holds one byte per pair. A pair whose high byte is nonzero leaves a zero
            // in its slot, but the index still advances so later characters keep their positions.
            // A trailing odd byte is dropped.
            byte[] ansiBytes = new byte[unicodeBytes.Length / 2];

            int ansiByteIndex = 0;

            for (int i = 0; i + 1 < unicodeBytes.Length; i += 2)
            {
                if (unicodeBytes[i + 1] == 0)
                {
                    ansiBytes[ansiByteIndex] = unicodeBytes[i];
                }
                ansiByteIndex++;
            }

            return ansiBytes;
        }

        public static string GetString(byte[] bytes, EncodingType encoding)
        {
            byte[] unicodeBytes;
            switch (encoding)
            {
                case EncodingType.ASCII:
                    unicodeBytes = EncodingHelper.AsciiToUnicode(bytes);
                    break;
                case EncodingType.Unicode:
                    unicodeBytes = bytes;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("encoding");
            }

            return Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length);
        }

        public static bool TryGetString(byte[] bytes, EncodingType encoding,out string result)
        {
            result = null;
            try
            {
                result = GetString(bytes, encoding);
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
