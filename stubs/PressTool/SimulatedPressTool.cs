// Stand-in for the ZENMEBEX press tool (a device): a simulated handheld press tool on the simulated radio of the Android.Bluetooth stand-in.
// It advertises as "ZENMEBEX <serial>" with the Terminal I/O service, grants and spends Terminal I/O credits, and answers 006's commands
// from its own state (serial, type, firmware, dates, battery, counters, five user profiles, history newest first, realtime mode).
// Given a state file, it keeps its counters, battery, history and current profile there, so a tool started again continues where it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;

namespace PressTool
{
    /// <summary>How a simulated tool misbehaves on purpose (to try the app's error paths).</summary>
    public enum ToolFault
    {
        None,
        /// <summary>Answers with a wrong CRC byte.</summary>
        BadCrc,
        /// <summary>Answers with the frame's last bytes cut off.</summary>
        ShortFrame,
        /// <summary>Does not answer at all.</summary>
        Silent
    }

    /// <summary>The state of the tool's jaws in realtime mode (ControlWord).</summary>
    public enum JawState : byte
    {
        /// <summary>
        /// These numbers are what ControlWord carries in its first data byte; Answer takes only 0
        /// to 2 and echoes the state in the low bits of its status byte.
        /// </summary>
        Stopped = 0,
        Closing = 1,
        Opening = 2
    }

    /// <summary>
    /// A simulated peripheral whose state is shared between the host's calls (PerformOperation,
    /// Fault) and the radio's threads (the connection callbacks and the delayed answers), all under
    /// _lock. A data write is counted as in flight and answered about ResponseDelayMs later by
    /// Answer. Every frame to the app goes through Send, which spends the credits the app grants
    /// and queues frames while there are none.
    /// </summary>
    public sealed class SimulatedPressTool : ISimulatedPeripheral
    {
        const string ServiceUuid = Constants.TerminalIOGattServiceUuid;
        /// <summary>
        /// While a request waits this long, _inFlight counts it, which holds back the
        /// TOOL_INFO_CHANGED notice of PerformOperation.
        /// </summary>
        const int ResponseDelayMs = 5;
        static readonly byte[] Firmware = { 2, 4, 17 };
        static readonly DateTime ProductionDate = new DateTime(2021, 3, 15, 9, 30, 0);
        /// <summary>
        /// Every tool constructed in this process, in creation order, for Find; nothing here
        /// removes one.
        /// </summary>
        static readonly List<SimulatedPressTool> _tools = new List<SimulatedPressTool>();
        /// <summary>
        /// Times go out as whole seconds since this UTC epoch.
        /// </summary>
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Guards the counters, history, credits, link, outbox and realtime state.
        /// </summary>
        readonly object _lock = new object();
        readonly Random _random = new Random();
        /// <summary>
        /// 40-byte records laid out by Record, newest at index 0, which is also the order of the
        /// offsets that history reads use.
        /// </summary>
        readonly List<byte[]> _history = new List<byte[]>();
        /// <summary>
        /// Frames waiting for credits from the app, sent in order as credits arrive.
        /// </summary>
        readonly Queue<byte[]> _outbox = new Queue<byte[]>();
        /// <summary>
        /// Index n is user profile n (0 to 4), paired with _profileMinPressures and read as data
        /// type 0x10 + n.
        /// </summary>
        readonly string[] _profileNames = { "Standard", "Copper 16-95", "Aluminium 16-240", "Remote control", "Service" };
        readonly float[] _profileMinPressures = { 600f, 620f, 650f, 500f, 550f };
        readonly string _stateFile;
        ISimulatedLink _link;
        /// <summary>
        /// _creditsFromApp counts the frames the tool may still send, _creditsToApp the frames the
        /// app may still send as the tool reckons it, and _inFlight the requests received but not
        /// yet answered.
        /// </summary>
        int _creditsFromApp, _creditsToApp, _inFlight;
        bool _infoChanged;
        /// <summary>
        /// Time of the last request or answer; a pending TOOL_INFO_CHANGED waits until 40 ms have
        /// passed since it.
        /// </summary>
        DateTime _lastActivity;
        /// <summary>
        /// Nothing here changes the two error counters; the battery starts at 17400 mV.
        /// </summary>
        int _total, _sinceService, _errorsRunning = 2, _errorsNotRunning = 1, _batteryMillivolts = 17400;

        /// <summary>Creates a tool and switches it on: it advertises on the simulated radio and <see cref="Find"/> finds it.
        /// With a state file it continues the state saved there, if any, and saves each change to it.</summary>
        public SimulatedPressTool(string serialNumber, string materialNumber = "PT-4020", int totalOperations = 1234, string stateFile = null)
        {
            SerialNumber = serialNumber;
            MaterialNumber = materialNumber;
            // FNV-1a over the serial's UTF-16 chars, wrapping at 32 bits, so a serial always gives
            // the same address.
            uint hash = 2166136261;
            foreach (var c in serialNumber)
                hash = (hash ^ c) * 16777619;
            // The last three address bytes are hash bits 16-23, 8-15 and 0-7; the top byte is
            // dropped.
            Address = "00:1A:7D:" + string.Join(":", new[] { hash >> 16, hash >> 8, hash }.Select(b => ((byte)b).ToString("X2")));
            _total = totalOperations;
            // Seeds three records from three days ago, an hour apart: for 1234 they are ids 1232,
            // 1233 and 1234 at 660, 675 and 690 bar, and since each goes in front, 1234 ends up
            // newest at index 0.
            for (int i = 0; i < 3; i++)
                Record(totalOperations - 2 + i, 660f + 15 * i, DateTime.Now.AddDays(-3).AddHours(i));
            // Integer division: 1234 gives 308.
            _sinceService = totalOperations / 4;
            _stateFile = stateFile;
            // Load runs after the seeding, so a saved file replaces the seeded history and
            // counters. Without a file, Save writes the starting state so that the next start
            // finds it. The error counters are not saved.
            if (stateFile != null && File.Exists(stateFile))
                Load();
            else
                Save();
            // Registered last, once fully set up, so neither Find nor a scan sees a half-built
            // tool.
            lock (_tools)
                _tools.Add(this);
            BluetoothRadio.Register(this);
        }

        /// <summary>The switched-on tool with this serial number, or null.</summary>
        public static SimulatedPressTool Find(string serialNumber)
        {
            // With two tools of one serial, the first created is returned.
            lock (_tools)
                return _tools.FirstOrDefault(t => t.SerialNumber == serialNumber);
        }

        public string SerialNumber { get; }
        public string MaterialNumber { get; }
        public string Address { get; }
        public string Name => "ZENMEBEX " + SerialNumber;
        public IEnumerable<string> AdvertisedServiceUuids => new[] { ServiceUuid };
        public IDictionary<string, IDictionary<string, GattProperty>> GattTable => new Dictionary<string, IDictionary<string, GattProperty>>
        {
            [ServiceUuid] = new Dictionary<string, GattProperty>
            {
                [Constants.UARTDataRXCharacteristicUuid] = GattProperty.WriteNoResponse,
                [Constants.UARTDataTXCharacteristicUuid] = GattProperty.Notify,
                [Constants.UARTCreditsRXCharacteristicUuid] = GattProperty.Write,
                [Constants.UARTCreditsTXCharacteristicUuid] = GattProperty.Indicate
            }
        };

        public DateTime MaintenanceDate { get; } = new DateTime(2023, 2, 1, 10, 0, 0);
        public int CrimpsMax { get; } = 10000;
        public int PcbTemperature { get; } = 31;
        /// <summary>
        /// Locked because PerformOperation and the radio threads change these values.
        /// </summary>
        public int TotalOperations { get { lock (_lock) return _total; } }
        public int OperationsSinceService { get { lock (_lock) return _sinceService; } }
        /// <summary>
        /// Read without the lock; both counters keep their initial values, so this is 3.
        /// </summary>
        public int FaultyOperations => _errorsRunning + _errorsNotRunning;
        public int BatteryMillivolts { get { lock (_lock) return _batteryMillivolts; } }
        public IReadOnlyList<string> ProfileNames => _profileNames;
        public int CurrentProfile { get; private set; }
        public bool IsInRealtimeMode { get; private set; }
        public JawState Jaws { get; private set; }
        public bool IsConnected => _link != null;
        /// <summary>Misbehaviour on purpose; None by default.</summary>
        public ToolFault Fault { get; set; }

        /// <summary>Pressure (bar) of the newest operation in the history.</summary>
        public float LastPressure { get { lock (_lock) return BitConverter.ToSingle(_history[0], 9); } }

        /// <summary>The user presses a crimp: a history record is added and counted, and the app is told (TOOL_INFO_CHANGED) as soon as no command is in flight.</summary>
        public void PerformOperation(float? pressureBar = null)
        {
            // The battery drops 3 mV per crimp (17400 gives 17397); without a given pressure, the
            // pressure is 640 to 699 bar.
            lock (_lock)
            {
                _total++;
                _sinceService++;
                _batteryMillivolts -= 3;
                Record(_total, pressureBar ?? 640f + _random.Next(60), DateTime.Now);
                _infoChanged = true;
                Save();
            }
            // Each call starts its own poller running every 10 ms. The first poller to send clears
            // _infoChanged, and the others then return; any poller also returns when no link is
            // up.
            Task.Run(async () =>
            {
                while (true)
                {
                    lock (_lock)
                    {
                        if (!_infoChanged || _link == null)
                            return;
                        // Waiting until no answer is pending and 40 ms have been quiet keeps the
                        // notice out of the middle of a command exchange.
                        if (_inFlight == 0 && (DateTime.Now - _lastActivity).TotalMilliseconds > 40)
                        {
                            _infoChanged = false;
                            // The notice is the bare ASCII token, with no length or CRC; like any
                            // frame, it waits in _outbox when there are no credits.
                            Send(Encoding.ASCII.GetBytes(CommandIdentifier.TOOL_INFO_CHANGED));
                            return;
                        }
                    }
                    await Task.Delay(10);
                }
            });
        }

        /// <summary>
        /// Layout: id (UInt32) at 0, UTC seconds since Epoch at 4, a byte of 24 to 29 at 8,
        /// pressure (Single) at 9, a UInt32 of 1800 to 2199 at 13, battery mV (UInt16) at 17, a
        /// Single of 11.5 to 14.4 at 19, and zeros from 23; BitConverter writes in host byte order.
        /// </summary>
        void Record(int id, float pressure, DateTime date)
        {
            var r = new byte[40];
            Put(r, 0, BitConverter.GetBytes((uint)id));
            Put(r, 4, BitConverter.GetBytes((uint)(date.ToUniversalTime() - Epoch).TotalSeconds));
            r[8] = (byte)(24 + _random.Next(6));
            Put(r, 9, BitConverter.GetBytes(pressure));
            Put(r, 13, BitConverter.GetBytes((uint)(1800 + _random.Next(400))));
            Put(r, 17, BitConverter.GetBytes((ushort)_batteryMillivolts));
            Put(r, 19, BitConverter.GetBytes(11.5f + _random.Next(30) / 10f));
            _history.Insert(0, r);
        }

        /// <summary>Writes the counters, battery, current profile (first line) and the history records (a line each) to the state file, if any.</summary>
        void Save()
        {
            // The first line holds total, since-service, battery and profile, e.g. "1234 308 17400
            // 0", followed by one Base64 line per record, newest first; the whole file is
            // rewritten each time.
            if (_stateFile != null)
                File.WriteAllLines(_stateFile, new[] { string.Join(" ", _total, _sinceService, _batteryMillivolts, CurrentProfile) }.Concat(_history.Select(Convert.ToBase64String)));
        }

        void Load()
        {
            var lines = File.ReadAllLines(_stateFile);
            // Expects the four integers as Save writes them; int.Parse throws on anything else,
            // and the values are taken as they are.
            var numbers = lines[0].Split(' ').Select(int.Parse).ToArray();
            _total = numbers[0];
            _sinceService = numbers[1];
            _batteryMillivolts = numbers[2];
            CurrentProfile = numbers[3];
            _history.Clear();
            _history.AddRange(lines.Skip(1).Select(Convert.FromBase64String));
        }

        #region radio
        public void OnConnected(ISimulatedLink link)
        {
            lock (_lock)
            {
                // A new link replaces any earlier one. Both credit counts start at zero, so
                // nothing flows until the app writes credits, which also brings the tool's first
                // grant.
                _link = link;
                _creditsFromApp = _creditsToApp = _inFlight = 0;
                // A pending TOOL_INFO_CHANGED and frames queued on an earlier connection are
                // dropped, and realtime mode ends.
                _infoChanged = false;
                _outbox.Clear();
                IsInRealtimeMode = false;
                Jaws = JawState.Stopped;
            }
        }

        public void OnDisconnected(ISimulatedLink link)
        {
            lock (_lock)
            {
                // A late disconnect of a link that a newer one has already replaced is ignored,
                // keeping the new connection.
                if (_link != link)
                    return;
                _link = null;
                IsInRealtimeMode = false;
                Jaws = JawState.Stopped;
            }
        }

        public void OnCharacteristicWritten(ISimulatedLink link, string characteristicUuid, byte[] value)
        {
            lock (_lock)
            {
                // Writes from any link but the current one are dropped, as are empty writes.
                if (link != _link || value.Length == 0)
                    return;
                if (string.Equals(characteristicUuid, Constants.UARTCreditsRXCharacteristicUuid, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first byte counts, as the number of credits granted.
                    _creditsFromApp += value[0];
                    while (_creditsFromApp > 0 && _outbox.Count > 0)
                        Send(_outbox.Dequeue());
                    GrantCredits();
                    return;
                }
                if (!string.Equals(characteristicUuid, Constants.UARTDataRXCharacteristicUuid, StringComparison.OrdinalIgnoreCase))
                    return;
                // Each data write spends one of the app's credits, and its answer is counted in
                // flight before the delayed task runs.
                _creditsToApp--;
                GrantCredits();
                _inFlight++;
                _lastActivity = DateTime.Now;
            }
            Task.Run(async () =>
            {
                await Task.Delay(ResponseDelayMs);
                lock (_lock)
                {
                    // Decremented before the link check, so a dropped answer still leaves the
                    // count right.
                    _inFlight--;
                    _lastActivity = DateTime.Now;
                    if (link != _link)
                        return;
                    var answer = Answer(value);
                    // Unknown or malformed requests get no answer, and under Silent no request
                    // does.
                    if (answer == null || Fault == ToolFault.Silent)
                        return;
                    if (Fault == ToolFault.BadCrc)
                        answer[answer.Length - 1] ^= 0x5A;
                    Send(Fault == ToolFault.ShortFrame ? answer.Take(answer.Length - 3).ToArray() : answer);
                }
            });
        }

        /// <summary>Keeps the app's credits (frames it may send) topped up to MaxCredits.</summary>
        void GrantCredits()
        {
            // Tops up only when the app has at most half of MaxCredits left, granting back up to
            // MaxCredits in one byte; right after connecting, with zero left, the whole of
            // MaxCredits is granted.
            if (_creditsToApp > Constants.MaxCredits / 2)
                return;
            var grant = Constants.MaxCredits - _creditsToApp;
            // If the indication is not delivered (the link is down or the app has not enabled it),
            // the count stays as it was and the grant is tried again on the next write.
            if (_link.Notify(Constants.UARTCreditsTXCharacteristicUuid, new[] { (byte)grant }))
                _creditsToApp += grant;
        }

        /// <summary>One frame to the app on UARTDataTX; it costs one of the credits the app granted, or waits for credits.</summary>
        void Send(byte[] frame)
        {
            // A credit is spent only when Notify succeeds; when Notify returns false, the frame is
            // neither sent nor queued.
            if (_creditsFromApp == 0)
                _outbox.Enqueue(frame);
            else if (_link.Notify(Constants.UARTDataTXCharacteristicUuid, frame))
                _creditsFromApp--;
        }
        #endregion

        #region protocol
        /// <summary>The answer to one request frame (token, Int16 length, data, CRC of the data; one write each), or null for none.
        /// The length field is not relied on: RealtimeMode and ServiceMode send 1 for their one data byte.</summary>
        byte[] Answer(byte[] frame)
        {
            // Request layout: a 24-byte ASCII token at 0, the length at 24-25, data from 26, and
            // the CRC of the data in the last byte; 28 bytes is the shortest, with one data byte
            // at 26 and the CRC at 27.
            if (frame.Length < 28)
                return null;
            var token = Encoding.ASCII.GetString(frame, 0, 24);
            var data = frame.Skip(26).Take(frame.Length - 27).ToArray();
            if (CRCHelper.CalculateCRC(data) != frame[frame.Length - 1])
                return null;
            if (token == new ZenmebexToolCommandReadDeviceData().Command)
            {
                // 128 bytes: firmware 2, 4, 17 at 0 to 2, then fixed bytes at 3, 0x0A and 0x76;
                // sent raw after the token, with no length or CRC.
                var device = new byte[128];
                Put(device, 0, Firmware);
                device[3] = 3;
                device[0x0A] = 1;
                device[0x76] = 1;
                return Cat(Ascii(token), device);
            }
            if (token == ZenmebexToolCommandReadData.GetHistoryDataCommand(0).Command && data.Length == 3)
            {
                // The data is a type byte, then an Int16 offset. The answer is the token, status 0
                // (or 1 when there is no such data), the UInt16 payload length, the payload's CRC,
                // then the payload.
                var payload = ReadData(data[0], BitConverter.ToInt16(data, 1));
                var status = (byte)(payload == null ? 1 : 0);
                payload = payload ?? new byte[0];
                return Cat(Ascii(token), new[] { status }, BitConverter.GetBytes((ushort)payload.Length), new[] { CRCHelper.CalculateCRC(payload) }, payload);
            }
            // data[0] picks battery voltage in mV or PCB temperature (31); any other test gives 0,
            // sent as a UInt16 after the token with no CRC.
            if (token == ZenmebexToolCommandHabemusTest.GetBatteryVoltageCommand().Command)
                return Cat(Ascii(token), BitConverter.GetBytes((ushort)(data[0] == (byte)ZenmebexToolCommandHabemusTestType.BatteryVoltage ? _batteryMillivolts
                    : data[0] == (byte)ZenmebexToolCommandHabemusTestType.PcbTemperature ? PcbTemperature : 0)));
            if (token == new ZenmebexToolCommandSelectUserprofile(0).Command)
            {
                // Indexes 0 to 4 are taken and saved; 7, for example, gives "ERROR" and leaves the
                // profile as it was. The reply is the index byte, OK or ERROR, and the CRC of
                // both, under the response token.
                var ok = data[0] < _profileNames.Length;
                if (ok)
                {
                    CurrentProfile = data[0];
                    Save();
                }
                var reply = Cat(new[] { data[0] }, Ascii(ok ? "OK" : "ERROR"));
                return Cat(Ascii(new ZenmebexToolResponseSelectUserprofile().Command), reply, new[] { CRCHelper.CalculateCRC(reply) });
            }
            if (token == new ZenmebexToolCommandRealtimeMode().Command)
            {
                IsInRealtimeMode = true;
                Jaws = JawState.Stopped;
                return Framed(token, Ascii("OK"));
            }
            if (token == new ZenmebexToolCommandControlWord().Command)
            {
                // Outside realtime mode, or for values above 2, the jaws keep their state, which
                // is Stopped whenever realtime mode is off.
                if (IsInRealtimeMode && data[0] <= (byte)JawState.Opening)
                    Jaws = (JawState)data[0];
                var pressure = (short)(Jaws == JawState.Closing ? 300 + _random.Next(200) : 0);
                // The status byte is 0x80 when not in realtime mode, OR the jaw state; closing in
                // realtime mode, for example, gives 0x01 and a pressure of 300 to 499, and
                // otherwise the pressure is 0.
                return Framed(token, Cat(new[] { (byte)((IsInRealtimeMode ? 0 : 0x80) | (byte)Jaws) }, BitConverter.GetBytes(pressure)));
            }
            if (token == new ZenmebexToolCommandServiceMode().Command)
            {
                IsInRealtimeMode = false;
                Jaws = JawState.Stopped;
                return Framed(new ZenmebexToolResponseServiceMode().Command, Ascii("OK"));
            }
            // Nothing is stored; the OK goes out without length or CRC.
            if (token == new ZenmebexToolCommandSaveData().Command)
                return Cat(Ascii(token), Ascii("OK"));
            if (token == new ZenmebexToolCommandUnlock().Command)
                return Cat(Ascii(new ZenmebexToolResponseUnlock().Command), Ascii("OK"));
            return null;
        }

        /// <summary>The payload of ReadData(type, offset) laid out as the tool's data structures, or null when the tool has no such data.</summary>
        byte[] ReadData(byte type, int offset)
        {
            switch (type)
            {
                case (byte)ZenmebexToolResponseReadDataType.IPressData:
                    // IPressData, 500 bytes: the current profile's minimum pressure at 66, ten
                    // UInt16 battery values at 139 to 157, CrimpsMax at 176, the maintenance date
                    // as seconds at 189, the dates as ddMMyyHHmmss text at 193 and 205, the serial
                    // at 217, the profile index at 342 and the material number at 344.
                    var d = new byte[500];
                    d[0] = 1;
                    d[2] = 1;
                    Put(d, 16 + 50, BitConverter.GetBytes(_profileMinPressures[CurrentProfile]));
                    ushort[] battery = { 15000, 15500, 0, 0, 0, 0, 16000, 16600, 17200, 17800 };
                    for (int i = 0; i < battery.Length; i++)
                        Put(d, 136 + 3 + 2 * i, BitConverter.GetBytes(battery[i]));
                    Put(d, 176, BitConverter.GetBytes((uint)CrimpsMax));
                    Put(d, 181, BitConverter.GetBytes((short)85));
                    Put(d, 185, BitConverter.GetBytes((ushort)365));
                    // MaintenanceDate has no kind, so ToUniversalTime takes it as local time, and
                    // the seconds depend on the host's time zone.
                    Put(d, 189, BitConverter.GetBytes((uint)(MaintenanceDate.ToUniversalTime() - Epoch).TotalSeconds));
                    // ProductionDate gives "150321093000".
                    Put(d, 193, Ascii(ProductionDate.ToString("ddMMyyHHmmss")));
                    Put(d, 205, Ascii(MaintenanceDate.ToString("ddMMyyHHmmss")));
                    Put(d, 217, Ascii(SerialNumber));
                    d[342] = (byte)CurrentProfile;
                    Put(d, 344, Ascii(MaterialNumber));
                    Put(d, 460, BitConverter.GetBytes(0.8f));
                    return d;
                case (byte)ZenmebexToolResponseReadDataType.CounterData:
                    // CounterData: the total at 1, the two error counters at 17 and 19, and
                    // operations since service at 81 and 161.
                    var c = new byte[360];
                    c[0] = 1;
                    Put(c, 1, BitConverter.GetBytes(_total));
                    Put(c, 17, BitConverter.GetBytes((ushort)_errorsRunning));
                    Put(c, 19, BitConverter.GetBytes((ushort)_errorsNotRunning));
                    Put(c, 81, BitConverter.GetBytes(_sinceService));
                    Put(c, 161, BitConverter.GetBytes(_sinceService));
                    return c;
                case (byte)ZenmebexToolResponseReadDataType.HistoryData:
                    // Offset 0 is the newest record; an offset outside the history gives 40 bytes
                    // of 0xFF, which still counts as found (status 0).
                    return offset >= 0 && offset < _history.Count ? (byte[])_history[offset].Clone() : Enumerable.Repeat((byte)0xFF, 40).ToArray();
                default:
                    // Types 0x10 to 0x14 are the five user profiles; any other type gives null,
                    // which is answered with status 1.
                    if (type < 0x10 || type > 0x14)
                        return null;
                    var p = new byte[314];
                    // For example, 0x13 gives index 3, "Remote control", the only profile with the
                    // byte at 99 set.
                    var index = type - 0x10;
                    Put(p, 0, BitConverter.GetBytes((short)index));
                    Put(p, 2 + 50, BitConverter.GetBytes(_profileMinPressures[index]));
                    p[2 + 97] = (byte)(index == 3 ? 1 : 0);
                    Put(p, 122, Ascii(_profileNames[index]));
                    Put(p, 154, Ascii(_profileNames[index] + " crimping profile"));
                    return p;
            }
        }

        static byte[] Framed(string token, byte[] data)
        {
            // The length counts the data plus the CRC: for "OK" it is 3, so on a little-endian
            // host the answer is the token, 03 00, 'O', 'K', then the CRC.
            return Cat(Ascii(token), BitConverter.GetBytes((ushort)(data.Length + 1)), data, new[] { CRCHelper.CalculateCRC(data) });
        }

        static byte[] Ascii(string text)
        {
            // Characters outside ASCII become '?'.
            return Encoding.ASCII.GetBytes(text);
        }

        static byte[] Cat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        static void Put(byte[] target, int offset, byte[] value)
        {
            // Throws when value runs past the end of target.
            value.CopyTo(target, offset);
        }
        #endregion
    }
}
