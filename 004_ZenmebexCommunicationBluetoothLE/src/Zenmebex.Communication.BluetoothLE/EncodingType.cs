/*
 * Names two text encodings, ASCII and Unicode, numbered from zero.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public enum EncodingType
    {
        ASCII,
        Unicode
    }
}
