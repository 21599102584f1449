using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
  /// <summary>
  /// Interface für die Antwort von TerminalIO Geräten
  /// </summary>
  public interface IZenmebexToolResponse
  {
    /// <summary>
    /// Die Rohdaten der Antwort vom Gerät
    /// </summary>
    byte[] Raw { get; }

    /// <summary>
    /// Daten zur Antwort zuordnen
    /// </summary>
    /// <param name="rawData"></param>
    void SetResponse(byte[] rawData);

    /// <summary>
    /// Prüfung der Werte, es können verschiedene Exceptions je nach Typ geworfen werden.
    /// </summary>
    /// <returns></returns>
    bool Validate();

    /// <summary>
    /// Erwartete Datenlänge laden
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    int GetReportedDataLength(byte[] data);

    /// <summary>
    /// Länge inkl. Closing Magic Byte laden
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    int GetReportedFullLength(byte[] data);
  }
}
