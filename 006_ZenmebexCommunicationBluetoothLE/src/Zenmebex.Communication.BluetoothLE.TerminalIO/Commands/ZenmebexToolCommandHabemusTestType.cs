namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
  /// <summary>
  /// Habemus Test Commands
  /// </summary>
  public enum ZenmebexToolCommandHabemusTestType : byte
  {
    /// <summary>
    /// Spannung der Batterie
    /// </summary>
    BatteryVoltage = 12,
    /// <summary>
    /// Temperatur der Hauptplatine
    /// </summary>
    PcbTemperature = 7,
    /// <summary>
    /// Summer aktivieren
    /// </summary>
    BeeperOn = 13
  }
}
