namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
  /// <summary>
  /// Underlying type is byte, so every value must stay within 0–255. The numbers have gaps (5,
  /// 7–15, 21–31 and 34–111 are unused), so members keep explicit values; do not rely on ordering
  /// or treat the enum as a contiguous range.
  /// </summary>
  public enum ZenmebexToolResponseReadDataType : byte
  {
    /// <summary>
    /// Gemessene Werte der letzten Drückvorgänge
    /// </summary>
    IPressData = 0,
    /// <summary>
    /// Aktueller Programmstand
    /// </summary>
    ProjectData = 1,
    /// <summary>
    /// Zähler-Daten
    /// </summary>
    CounterData = 2,
    /// <summary>
    /// Statustabelle
    /// </summary>
    StateTable = 3,
    /// <summary>
    /// Nur Tool habemus 2
    /// </summary>
    HistoryData = 4,
    /// <summary>
    /// Nur Tool habemus 2
    /// </summary>
    RTC = 6,
    /// <summary>
    /// Nutzerprofil 0
    /// </summary>
    UserProfile0 = 16,
    /// <summary>
    /// Nutzerprofil 1
    /// </summary>
    UserProfile1 = 17,
    /// <summary>
    /// Nutzerprofil 2
    /// </summary>
    UserProfile2 = 18,
    /// <summary>
    /// Nutzerprofil 3
    /// </summary>
    UserProfile3 = 19,
    /// <summary>
    /// Nutzerprofil 4
    /// </summary>
    UserProfile4 = 20,
    /// <summary>
    /// Min-Sollwerte einzeln des Programmes nur bei Tool habemus2
    /// </summary>
    MinValues = 32,
    /// <summary>
    /// Max-Sollwerte einzeln des Programmes nur bei Tool habemus2
    /// </summary>
    MaxValues = 33,
    /// <summary>
    /// Channel-ID
    /// </summary>
    MobileId = 112,
  }
}
