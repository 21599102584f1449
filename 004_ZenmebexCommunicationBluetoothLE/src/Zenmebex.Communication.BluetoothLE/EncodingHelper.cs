using System;
using System.Linq;
using System.Text;

namespace Zenmebex.Communication.BluetoothLE
{
    public static class EncodingHelper
    {
        public static byte[] AsciiToUnicode(byte[] asciiBytes)
        {
            if (asciiBytes.Contains((byte)0))
            {
                // Fix ANSI characters -> Throw away every thing after the first zero byte
                asciiBytes = asciiBytes.TakeWhile(b => b != 0).ToArray();
            }

            // Fix Unicode characters -> Unicode encoding requires 2 bytes per character, so double the output array size and add a zero byte for every above zero byte
            byte[] decodedBytes = new byte[asciiBytes.Length * 2];

            for (int index = 0; index < asciiBytes.Length; index++)
            {
                decodedBytes[index * 2] = asciiBytes[index];
            }

            return decodedBytes;
        }

        public static byte[] UnicodeToAscii(byte[] unicodeBytes)
        {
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
            byte[] utf8Bytes;
            switch (encoding)
            {
                case EncodingType.ASCII:
                    utf8Bytes = EncodingHelper.AsciiToUnicode(bytes);
                    break;
                case EncodingType.Unicode:
                    utf8Bytes = bytes;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("encoding");
            }

            return Encoding.Unicode.GetString(utf8Bytes, 0, utf8Bytes.Length);
        }

        public static bool TryGetString(byte[] bytes, EncodingType encoding,out string result)
        {
            result = null;
            try
            {
                string data = GetString(bytes, encoding);
                result = data;
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
