using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
  /// <summary>
  /// Credit-based flow control. _txCredits counts the frames the peer may still send to us and is
  /// replenished by SendCredits. _rxCredits counts the frames we may still send and is replenished
  /// by OnCreditsTxNotify.
  /// </summary>
  public class TerminalIOConnection
  {
    //Variablen für Credit based Flow Control
    //Anzahl der Credits der Status-LED
    private int _txCredits = 0;
    //Anzahl der Credits von der Status-LED
    private int _rxCredits = 0;
    //Queue für zu Sendende Bytes
    private SerialTaskQueue _sendBuffer = new SerialTaskQueue();
    //Nachrichten, für die keine Credits vorhanden sind, müssen zwischengespeichert werden
    private PacketQueue _sendRequestBuffer = new PacketQueue();
    //Verbindung zur Status-LED
    private BluetoothLEConnection _connection;
    //UART-Service der Status-LED
    private IBluetoothLEService _service;
    //Rx-Characteristic
    private IBluetoothLECharacteristic _serviceTx;
    //Credit-Characteristics
    private IBluetoothLECharacteristic _creditsRx;
    private IBluetoothLECharacteristic _serviceRx;
    private IBluetoothLECharacteristic _creditsTx;
    //Event, wenn ein Frame empfangen wird
    private EventHandler<byte[]> _onDataReceived;

    public event EventHandler<byte[]> OnDataReceived
    {
      add { _onDataReceived += value; }
      remove { _onDataReceived -= value; }
    }

    public TerminalIOConnection(BluetoothLEConnection connection)
    {
      _connection = connection;
    }

    /// <summary>
    /// Verbindung beginnen, Kanäle öffnen und Credits initial senden
    /// </summary>
    /// <returns></returns>
    public async Task Init()
    {
      //Prüfen ob Service der Status-LED bekannt ist
      bool supportsTerminalIO = await SupportsTerminalIO(_connection);
      if(!supportsTerminalIO)
      {
        //Wenn nicht, Exception werfen
        throw new InvalidOperationException("Tried to activate TerminalIO for device without supported Service");
      }

      //RX Characteristics(Tool hat TX) anmelden
      _service = await _connection.GetServiceAsync(Constants.TerminalIOGattServiceUuid);
      _serviceTx = _service.GetCharacteristic(Constants.UARTDataTXCharacteristicUuid);
      _creditsRx = _service.GetCharacteristic(Constants.UARTCreditsRXCharacteristicUuid);
      _serviceRx = _service.GetCharacteristic(Constants.UARTDataRXCharacteristicUuid);
      _creditsTx = _service.GetCharacteristic(Constants.UARTCreditsTXCharacteristicUuid);

      //Benachrichtigungen für ServiceTx+ServiceRx aktivieren
      await _connection.SubscribeCharacteristicAsync(SubscriptionType.Indication, _creditsTx, OnCreditsTxNotify);
      // Both subscriptions are made before credits are granted. The peer can send data only once
      // it holds credits, so no frame arrives before the handler exists.
      await _connection.SubscribeCharacteristicAsync(SubscriptionType.Notification, _serviceTx, OnServiceTxNotify);

      //Anzahl der Credits an Tool senden
      await _connection.WriteValueAsync(_creditsRx, new byte[] { Convert.ToByte(Constants.MaxCredits) }, true);

      // Set only after the grant write has been awaited, so the count matches what the peer was
      // given.
      _txCredits = Constants.MaxCredits;
    }

    /// <summary>
    /// Credits an die Status-LED senden
    /// </summary>
    /// <param name="credits">Anzahl der Credits</param>
    private void SendCredits(int credits)
    {
      Logger.WriteToLog(String.Format("Send credits: {0}", credits), LogLevel.Debug);
      // Convert.ToByte throws OverflowException for values outside 0..255. The write is started
      // inside the serial queue but not awaited, and _txCredits changes only when that queued
      // action runs.
      byte[] payload = new byte[] { Convert.ToByte(credits) };
      _sendBuffer.Enqueue(() =>
      {
        _connection.WriteValueAsync(_creditsRx, payload, true);
        _txCredits = credits;
      });
    }

    /// <summary>
    /// Daten zum Status-LED senden
    /// </summary>
    /// <param name="data">Zu versendende Bytes</param>
    /// <param name="timeout">Timeout zum senden der Nachricht</param>
    public void QueueSendData(byte[] data, int timeout)
    {
      //Erst mal Credits an status-led senden, wenn die Status-LED keine mehr hat
      if (_txCredits == 0)
      {
        SendMaxCredits();
      }

      //Wenn keine Credits zum Senden vorhanden sind, Auftrag zwischenspeichern
      if (_rxCredits == 0)
      {
        // The packet keeps its timeout and is resent in FIFO order from EmptyBuffer once credits
        // arrive.
        Logger.WriteToLog("No Credits for sending – buffer order", LogLevel.Debug);
        _sendRequestBuffer.Enqueue(new RawPacket(data, timeout));
        return;
      }

      Logger.WriteToLog("Send data – decrement credit", LogLevel.Debug);
      _sendBuffer.Enqueue(() =>
      {
        Logger.WriteToLog(BitConverter.ToString(data), LogLevel.Debug);
        //Daten versenden
        _connection.WriteValueAsync(_serviceRx, data, false);
      });
      // The credit is consumed when the write is queued, not when it is performed.
      _rxCredits -= 1;
    }

    /// <summary>
    /// Maximale Anzahl an Credits an die Status-LED senden
    /// </summary>
    internal void SendMaxCredits()
    {
      SendCredits(Constants.MaxCredits);
    }

    /// <summary>
    /// Buffer leeren
    /// </summary>
    private void EmptyBuffer()
    {
      //Wenn noch Daten vom Buffer senden
      while (_sendRequestBuffer.HasItems() && _rxCredits > 0)
      {
        // Each resend uses one credit. The loop stops when credits reach 0 or the buffer is empty.
        // Because credits are above 0 here, QueueSendData never puts the packet back into the
        // buffer.
        RawPacket request = _sendRequestBuffer.Dequeue();
        QueueSendData(request.GetPayload(), request.GetTimeout());
      }
    }

    /// <summary>
    /// Antwort von der Status-LED, Credits für die Status-LED empfangen
    /// </summary>
    /// <param name="data"></param>
    private void OnCreditsTxNotify(byte[] data)
    {
      // Only the first byte is read as the number of added credits, and an empty array throws. A
      // total above MaxCredits is only logged and kept.
      Logger.WriteToLog("Notification Received: " + BitConverter.ToString(data), LogLevel.Debug);
      //Anzahl der gesendeten Credits auslesen
      byte creditValue = data[0];
      //Credits ergänzen
      _rxCredits += creditValue;
      if(_rxCredits > Constants.MaxCredits)
      {
        //Tool sendet mehr als geht => Dokumentation nicht eingebaltet
        Logger.WriteToLog("Tool sent too much credits", LogLevel.Information);
      }
      //Buffer ggf leeren
      EmptyBuffer();
    }

    /// <summary>
    /// Antwort von der Status-LED, Daten wurden empfangen
    /// </summary>
    /// <param name="data"></param>
    private void OnServiceTxNotify(byte[] data)
    {
      // One credit is used per received frame before subscribers see the data. At 0, a fresh grant
      // of MaxCredits is queued.
      Logger.WriteToLog("OnServiceTxNotify", LogLevel.Debug);
      //Credit für die empfangenen Daten verbrauchen
      _txCredits--;
      //Daten an Aufrufer senden
      if (_onDataReceived != null)
        _onDataReceived(this, data);
      if (_txCredits == 0)
      {
        //Wenn keine Credits mehr vorhanden sind neue an die Status-LED senden
        SendMaxCredits();
      }
    }

    /// <summary>
    /// Prüfen ob ein Device das TerminalIO-Service unterstützt
    /// </summary>
    /// <param name="connection"></param>
    /// <returns></returns>
    public static async Task<bool> SupportsTerminalIO(BluetoothLEConnection connection)
    {
      // Only the service and the two data characteristics are checked. The credit characteristics
      // are not required here.
      var service = await connection.GetServiceAsync(Constants.TerminalIOGattServiceUuid);
      if (service == null)
        return false;

      //TX Characteristic
      var txChar = service.GetCharacteristic(Constants.UARTDataTXCharacteristicUuid);
      //RX Characteristic
      var rxChar = service.GetCharacteristic(Constants.UARTDataRXCharacteristicUuid);
      if (txChar == null || rxChar == null)
        return false;

      return true;
    }

    /// <summary>
    /// Verbindung zum Gerät zurückgeben
    /// </summary>
    /// <returns></returns>
    internal BluetoothLEConnection GetConnection()
    {
      return _connection;
    }

  }
}
