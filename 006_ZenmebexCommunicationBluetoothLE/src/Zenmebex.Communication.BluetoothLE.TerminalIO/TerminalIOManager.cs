/*
 * Disconnects a tool by following two GetConnection calls down to its underlying connection and
 * awaiting DisconnectAsync there.
 */
using System;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
  /// <summary>
  /// Manager für TerminalIO Geräte
  /// </summary>
  public static class TerminalIOManager
  {
    public static async Task DisconnectDevice(ZenmebexTool device)
    {
      await device.GetConnection().GetConnection().DisconnectAsync();
    }
  }
}
