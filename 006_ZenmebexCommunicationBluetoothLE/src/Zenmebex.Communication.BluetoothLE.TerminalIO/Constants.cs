/*
 * Shared values for a Bluetooth LE terminal link: GATT service and characteristic UUIDs, a command
 * timeout and two size limits.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
  public static class Constants
  {
    /// <summary>
    /// Built on the Bluetooth base UUID, so its 16-bit short form is 0xFEFB.
    /// </summary>
    public const string TerminalIOGattServiceUuid = "0000FEFB-0000-1000-8000-00805F9B34FB";
    public const string UARTDataRXCharacteristicUuid = "00000001-0000-1000-8000-008025000000";
    public const string UARTDataTXCharacteristicUuid = "00000002-0000-1000-8000-008025000000";
    public const string UARTCreditsRXCharacteristicUuid = "00000003-0000-1000-8000-008025000000";
    public const string UARTCreditsTXCharacteristicUuid = "00000004-0000-1000-8000-008025000000";

    public const int DefaultZenmebexCommandTimeout = 2000;

    public const int MaxCredits = 64;
    public const int MaxMessageLength = 20;
  }
}
