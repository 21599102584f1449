namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
  /// <summary>
  /// Ein Command wird an Gerät gesendet
  /// </summary>
  public interface IZenmebexToolCommand
  {
    /// <summary>
    /// Command für das Gerät
    /// </summary>
    string Command { get; }

    /// <summary>
    /// Rohdaten des Befehls laden
    /// </summary>
    /// <returns></returns>
    byte[] GetCommandBytes();
  }

  /// <summary>
  /// Ein Command, dessen Antwort vom Typ T ist
  /// </summary>
  public interface IZenmebexToolCommand<T> : IZenmebexToolCommand where T : IZenmebexToolResponse
  {
  }
}
