namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
  /// <summary>
  /// Batteriestand
  /// </summary>
  public enum BatteryLevel
  {
    /// <summary>
    /// Nicht bekannt
    /// </summary>
    Unknown,
    /// <summary>
    /// Level zwischen 0-19.99
    /// </summary>
    Level0To20,
    /// <summary>
    /// Level zwischen 20-39.99
    /// </summary>
    Level20To40,
    /// <summary>
    /// Level zwischen 40-59.99
    /// </summary>
    Level40To60,
    /// <summary>
    /// Level zwischen 60-79.99
    /// </summary>
    Level60To80,
    /// <summary>
    /// Level zwischen 80-100
    /// </summary>
    Level80To100,
  }
}
