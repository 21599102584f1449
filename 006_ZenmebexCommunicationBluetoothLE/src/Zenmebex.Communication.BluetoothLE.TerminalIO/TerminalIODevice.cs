using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;
using Zenmebex.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
  /// <summary>
  /// Allows only one outstanding command. Responses are matched only by arriving while that command
  /// waits.
  /// </summary>
  public class TerminalIODevice
  {
    protected TerminalIOConnection _connection;
    private EventHandler _onConnected;
    private EventHandler _onDisconnected;
    private bool _busy = false;

    public event EventHandler OnConnected
    {
      add { _onConnected += value; }
      remove { _onConnected -= value; }
    }

    public event EventHandler OnDisconnected
    {
      add { _onDisconnected += value; }
      remove { _onDisconnected -= value; }
    }

    public bool Busy { get { return _busy; } }

    public TerminalIODevice(IBluetoothLEDevice device, TerminalIOConnection connection)
    {
      _connection = connection;
      SetBusy(false);
      _connection.GetConnection().OnConnected += OnDeviceConnected;
      _connection.GetConnection().OnDisconnected += OnDeviceDisconnected;
    }

    private void SetBusy(bool busy)
    {
      _busy = busy;
    }

    /// <summary>
    /// Command an das Tool senden und auf die Antwort warten
    /// </summary>
    /// <typeparam name="T">Typ der Antwort</typeparam>
    /// <param name="command">Befehl</param>
    /// <returns></returns>
    public async Task<T> SendCommandAsync<T>(IZenmebexToolCommand<T> command, int sendTimeout = Constants.DefaultZenmebexCommandTimeout) where T : IZenmebexToolResponse
    {
      // A second call while waiting throws instead of queueing. Busy is cleared in the finally
      // below.
      if (Busy)
      {
        throw new InvalidOperationException("Tried to send another command while already waiting for response");
      }

      SetBusy(true);

      //Objekt für die Antwort erzeugen
      var completionSource = new TaskCompletionSource<T>();
      CancellationTokenSource cancellation = null;
      // T needs a public parameterless constructor. A new instance parses each call's response.
      var responseObject = Activator.CreateInstance<T>();

      //Daten des Befehls speichern
      var dataBuffer = new List<byte>();
      var dataBufferLength = 0;

      EventHandler<byte[]> dataReceivedHandler = (sender, data) =>
      {
        //Feuert wenn die Status-LED Daten ran schaufelt
        //Wenn Daten vorher verworfen wurden
        if (dataBuffer.Capacity == 0)
        {
          // Capacity is 0 both for a fresh buffer and after a discard, so this also runs on the
          // first chunk of every response. If the chunk is longer than one reported frame, the
          // leading frame's bytes are dropped. For a reported length of 11 in a 14-byte chunk, the
          // loop runs 11 times.
          if (responseObject.GetReportedFullLength(data) < data.Length)
          {
            //Bytes des aktuellen Frames entfernen
            int bytesToDrop = responseObject.GetReportedFullLength(data);
            //Daten des Frames entfernen
            for (int i = 0; i < bytesToDrop; i++)
            {
              data = data.TakeAt(0);
            }
          }
        }
        //Buffer füllen
        dataBuffer.AddRange(data);
        // The length is recomputed from the whole buffer after each chunk.
        int reportedFullLength = responseObject.GetReportedFullLength(dataBuffer.ToArray());
        //Wenn Antwort fehlerhaft Ende
        if (dataBuffer.Count > reportedFullLength)
        {
          Logger.WriteToLog(String.Format("Response Invalid (has error response?) Expected length: {0}, Actual length: {1}, Raw Response: {2}", reportedFullLength, dataBuffer.Count, BitConverter.ToString(data)), LogLevel.Debug);
          // The task is not completed here, so the call ends by timeout unless later data
          // completes it. Capacity 0 marks the discard for the next chunk.
          dataBuffer.Clear();
          dataBuffer.Capacity = 0;
          return;
        }

        //Wenn Datensatz verspätet empfangen wird, ignorieren
        if (cancellation != null && cancellation.IsCancellationRequested)
        {
          Logger.WriteToLog("Response Timeout", LogLevel.Warning);
          completionSource.TrySetCanceled();
          return;
        }
        
        //Antwort vollständig?
        if (dataBufferLength == 0)
        {
          //Anwort parsen
          dataBufferLength = reportedFullLength;
        }
        // dataBufferLength is fixed by the first chunk that passes the checks above.
        if (dataBuffer.Count >= dataBufferLength)
        {
          // Exceptions from parsing or Validate fault the task. If the task already has a result,
          // SetResult throws and TrySetException does nothing.
          try
          {
            //Erst mal Daten in Response Objekt parsen
            responseObject.SetResponse(dataBuffer.ToArray());

            //dann wird auf Ok Vergleich eine eventuelle Exception geworfen
            //Das muss hier passieren, da in den Exception das gesamte Datenobjekt empfangen werden muss, es aber erst verworfen wird, wenn es gültig ist.
            responseObject.Validate();
            //Task in jedem Fall beenden
            completionSource.SetResult(responseObject);
          }
          catch (Exception e)
          {
            completionSource.TrySetException(e);
          }
        }
      };

      try
      {
        // The handler is attached before sending so that a fast reply is not lost.
        _connection.OnDataReceived += dataReceivedHandler;
        var dataBytes = command.GetCommandBytes();
        Logger.WriteToLog(String.Format("Command length {0}", dataBytes.Length, BitConverter.ToString(dataBytes)), LogLevel.Debug);
        _connection.QueueSendData(dataBytes, sendTimeout);

        //Wenn keine Antwort gilt der Befehl als nicht verarbeitet
        cancellation = completionSource.AddTimeout(sendTimeout);
        return await completionSource.Task;
      }
      finally
      {
        // Runs on result, exception or cancellation, so the handler never stays attached and Busy
        // is always reset.
        _connection.OnDataReceived -= dataReceivedHandler;
        SetBusy(false);
      }
    }

    /// <summary>
    /// Versuche Command an das Tool zu senden
    /// mit Wiederholungen
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="command"></param>
    /// <param name="retryCount"></param>
    /// <returns></returns>
    public async Task<T> SendCommandAsync<T>(IZenmebexToolCommand<T> command, int retryCount, int sendTimeout, int retryDelay) where T : IZenmebexToolResponse
    {
      //maximale Anzahl an Versuchen
      for (int retry = 0; retry < retryCount; retry++)
      {
        // Every exception, including timeouts and the Busy check, is logged and retried. A
        // retryCount of 0 or less throws at once without sending.
        try
        {
          //Nachricht senden und auf Reponse warten, Rückgabewert der Funktion
          var response = (await SendCommandAsync(command, sendTimeout));
          Logger.WriteToLog("Communication OK", LogLevel.Debug);
          return response;
        }
        catch (Exception e)
        {
          Logger.WriteToLog(e, LogLevel.Warning);
          // Inside the loop this is always true, so the delay also follows the last failed attempt
          // before the final exception.
          if (retry < retryCount)
          {
            //Delay für aktuellen -- veränderbar
            await Task.Delay(retryDelay);
          }
        }
      }
      //Attemps failed => Exception werfen
      throw new CommunicationException("All send attempts failed");
    }

    /// <summary>
    /// Verbindung zum Gerät trennen
    /// </summary>
    /// <returns></returns>
    public async Task DisconnectAsync()
    {
      await _connection.GetConnection().DisconnectAsync();
    }

    internal TerminalIOConnection GetConnection()
    {
      return _connection;
    }

    private void OnDeviceConnected(object sender, EventArgs e)
    {
      // Events of the underlying connection are re-raised with this device as the sender.
      if (_onConnected != null)
        _onConnected(this, new EventArgs());
    }

    private void OnDeviceDisconnected(object sender, EventArgs e)
    {
      if (_onDisconnected != null)
        _onDisconnected(this, new EventArgs());
    }
  }
}
