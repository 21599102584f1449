namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    /// <summary>
    /// CRC-8 (polynomial 0x07, initial value 0) over the data bytes of a frame.
    /// </summary>
    public static class CRCHelper
    {
        public static byte CalculateCRC(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
                }
            }
            return crc;
        }
    }
}
