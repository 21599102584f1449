/*
 * Tests the tool protocol library over a fake Bluetooth stack. FakeAdapter hands each connection a
 * FakeGatt, which records every frame written to the data RX characteristic and answers it through
 * Answer. The answer is delivered asynchronously as notifications on the data TX characteristic,
 * optionally split into packets or with its last byte spoiled. The connection's Init gets its
 * credits through the credits characteristics. Helpers build frames from token, length, data and
 * CRC, and the answers place values at fixed offsets, so the parsed tool info, profiles and
 * history can be compared with known numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;

namespace IPress.Tests
{
    using Constants = Zenmebex.Communication.BluetoothLE.TerminalIO.Constants;

    /// <summary>
    /// The tool protocol of 006 (frames, responses, data structures) over 004's connection, against a scripted GATT.
    /// </summary>
    public class ToolProtocolTests
    {
        /// <summary>
        /// Command identifiers sent as the first 24 ASCII bytes of every frame; Answer switches on
        /// them.
        /// </summary>
        const string ReadDataToken = "jvigth0uRj8pTyfzgMsU4A==";
        const string DeviceDataToken = "5WFJQznyPZtWXYaMURTnZg==";
        const string HabemusToken = "kh0EqXAC7RgG1kCDdII+aA==";
        const string SelectToken = "H+khJeXkdpMpMC1+FnOnFQ==";
        const string RealtimeToken = "xFZ2J8OQFBFDjJE7MbteEA==";

        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);
        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
        /// <summary>
        /// Token, then a 16-bit length counting the data plus the CRC byte, then the data, then the
        /// CRC-8 of the data; e.g. "OK" gives length 3, written 03-00 by BitConverter on a
        /// little-endian machine.
        /// </summary>
        static byte[] Framed(string token, byte[] data) => Cat(Ascii(token), BitConverter.GetBytes((ushort)(data.Length + 1)), data, new[] { CRCHelper.CalculateCRC(data) });
        /// <summary>
        /// Read-data answers use another layout: token, a zero byte, the length of the payload
        /// alone, the CRC of the payload, then the payload.
        /// </summary>
        static byte[] ReadDataFrame(byte[] payload) => Cat(Ascii(ReadDataToken), new byte[] { 0 }, BitConverter.GetBytes((ushort)payload.Length), new[] { CRCHelper.CalculateCRC(payload) }, payload);
        /// <summary>
        /// Copies value into target at offset and returns target, so it can be chained inside
        /// expressions.
        /// </summary>
        static byte[] Put(byte[] target, int offset, byte[] value) { value.CopyTo(target, offset); return target; }

        [Fact]
        public void Crc8HasTheCheckValueOfPolynomial07()
        {
            // 0xF4 is the standard check value of CRC-8 with polynomial 0x07 and initial value
            // zero over "123456789".
            Assert.Equal(0xF4, CRCHelper.CalculateCRC(Ascii("123456789")));
        }

        [Theory]
        [InlineData("device", DeviceDataToken, "02-00-00-00")]
        [InlineData("history3", ReadDataToken, "04-00-04-03-00-94")]
        [InlineData("profile2", SelectToken, "02-00-02-0E")]
        [InlineData("close", "awpw5OWzSo5Latpz/AD7+w==", "02-00-01-07")]
        [InlineData("realtime", RealtimeToken, "01-00-00-00")]
        public void CommandFrameIsTokenLengthDataCrc(string name, string token, string tail)
        {
            IZenmebexToolCommand command = name switch
            {
                "device" => new ZenmebexToolCommandReadDeviceData(),
                "history3" => ZenmebexToolCommandReadData.GetHistoryDataCommand(3),
                "profile2" => new ZenmebexToolCommandSelectUserprofile(2),
                "close" => new ZenmebexToolCommandControlWord { Action = ZenmebexToolCommandControlWord.ActionType.Close },
                _ => new ZenmebexToolCommandRealtimeMode(),
            };
            var bytes = command.GetCommandBytes();
            // The first 24 bytes must be the ASCII token and the rest is compared as hex; e.g. for
            // profile 2, 02-00-02-0E is length 2, data 02 and CRC 0E.
            Assert.Equal(token, Encoding.UTF8.GetString(bytes, 0, 24));
            Assert.Equal(tail, BitConverter.ToString(bytes, 24));
        }

        [Theory]
        [InlineData("framed", true)]
        [InlineData("simple", true)]
        [InlineData("crc", false)]
        [InlineData("token", false)]
        [InlineData("length", false)]
        public void ResponseIsAcceptedOnlyWhenWhole(string kind, bool accepted)
        {
            // A valid framed OK answer; each rejected case changes one part of it.
            var ok = Framed(RealtimeToken, Ascii("OK"));
            var raw = kind switch
            {
                "simple" => Cat(Ascii(HabemusToken), BitConverter.GetBytes((ushort)3850)),
                "crc" => ok.Take(ok.Length - 1).Append((byte)(ok.Last() ^ 1)).ToArray(),
                "token" => Framed("yFZ2J8OQFBFDjJE7MbteEA==", Ascii("OK")),
                "length" => Put((byte[])ok.Clone(), 24, new byte[] { 4 }),
                _ => ok,
            };
            var realtime = new ZenmebexToolResponseRealtimeMode();
            var habemus = new ZenmebexToolResponseHabemusTest();
            IZenmebexToolResponse response = kind == "simple" ? habemus : realtime;

            if (!accepted)
            {
                // Rejection means any exception from SetResponse; its type is left open.
                Assert.ThrowsAny<Exception>(() => response.SetResponse(raw));
                return;
            }
            response.SetResponse(raw);
            Assert.True(kind == "simple" ? habemus.BatteryVoltage == 3850 : realtime.Success);
        }

        [Theory]
        [InlineData("150322", "134501", "2022-03-15 13:45:01")]
        [InlineData("311299", "235959", "1999-12-31 23:59:59")]
        [InlineData("320122", "120000", null)]
        [InlineData("\0\0\0\0\0\0", "120000", null)]
        public void ProductionAndMaintenanceDatesAreParsed(string date, string time, string expected)
        {
            // Reads six ASCII digits DDMMYY and six hhmmss; years 22 and 99 map to 2022 and 1999,
            // while day 32 or a date of zero bytes gives null.
            var result = Ascii(date).GetDateTimeFromDDMMYYhhmmss(Ascii(time));
            Assert.Equal(expected == null ? (DateTime?)null : DateTime.Parse(expected, CultureInfo.InvariantCulture), result);
        }

        [Fact]
        public async Task ToolInfoProfilesAndHistoryAreReadFromTheTool()
        {
            var (tool, gatt) = await OpenTool("OK");
            // With 100-byte packets, the 528-byte press data answer arrives in six notifications,
            // which the connection must join.
            gatt.PacketSize = 100; // the long answers come in several packets, as over a small MTU
            var changed = new TaskCompletionSource<bool>();
            tool.OnNewOperationCompleted += (s, e) => changed.TrySetResult(true);

            var info = await tool.GetToolInfoAsync();
            // Firmware bytes 2, 5, 7 become "2.5.7"; the habemus answer gives 3750 for command
            // byte 0x0C and 41 otherwise.
            Assert.Equal(("IP-ZX", "SN-4711", "2.5.7"), (info.Type, info.SerialNumber, info.FirmwareVersion));
            Assert.Equal((120, 3, 20, 980), (info.TotalOperations, info.TotalFaultyOperations, info.OperationsSinceService, info.OperationsToService));
            Assert.Equal((3750, 3500, 3300, BatteryLevel.Level40To60), (info.BatteryVoltage, info.BatteryVoltageWarn, info.BatteryVoltageEmpty, info.BatteryLevel));
            Assert.Equal((41, 85, 1.5, true, 512.5f), (info.TemperaturePcb, info.TemperaturePcbMax, info.CrimpConsumption, info.HasPressureSensor, info.LastCrimpPressure));
            // The last twelve digits placed at offset 193, "150322134501", give this service date.
            Assert.Equal(new DateTime(2022, 3, 15, 13, 45, 1), info.LastServiceDate);

            var profiles = await tool.GetUserProfilesAsync();
            // Profile(index) gives the name "P" plus the index and a minimum pressure of 400 plus
            // the index, so the current profile 2 shows 402.
            Assert.Equal(5, profiles.Profiles.Count());
            Assert.Equal(("P2", 402, true), (profiles.Current.Name, profiles.Current.MinPressure, profiles.SupportsRemoteCutter));
            var third = profiles.Profiles.Single(p => p.Id == 3);
            // After a successful select, Current must be the very object that was passed in.
            await tool.SetProfile(third);
            Assert.Same(third, profiles.Current);

            var operation = await tool.GetHistoryDataAsync(0);
            // Each value is written in this order in Answer's history case: counter 120, time
            // 1700000000, temperature 31, pressure 512.5, then past the 900 the voltage 3800,
            // current 2.25, stop 3 and info 4.
            Assert.Equal((120, 31, 512.5, 3800, 2.25, 3, 4), (operation.TotalCounter, operation.Temperature.Value, operation.Pressure.Value, operation.BatteryVoltageMain.Value, operation.CurrentConsumption.Value, operation.OperationStopId.Value, operation.OperationInfoId.Value));
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, operation.OperationDate);

            // An unsolicited tool-info-changed notification must raise OnNewOperationCompleted.
            gatt.Notify(Constants.UARTDataTXCharacteristicUuid, Ascii(CommandIdentifier.TOOL_INFO_CHANGED));
            Assert.True(await changed.Task.WaitAsync(TimeSpan.FromSeconds(2)));
        }

        [Theory]
        [InlineData("OK", true)]
        [InlineData("ERROR", false)]
        public async Task SetProfileSendsSelectUserprofileAndReadsItsAnswer(string answer, bool succeeds)
        {
            var (tool, gatt) = await OpenTool(answer);
            // Selects profile 1, built from the same bytes that Answer returns for it.
            var task = tool.SetProfile(ZenmebexToolProfile.FromData(Profile(1).ToStructure<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfile>()));

            if (succeeds)
                await task;
            else
                await Assert.ThrowsAnyAsync<Exception>(() => task);
            // Byte 26, right after the 24-byte token and the two-byte length, holds the profile
            // number in the written frame.
            Assert.Equal(1, gatt.Written.Last()[26]);
        }

        [Fact]
        public async Task ConnectingMarksTheDeviceConnectedAndEnablingBluetoothIsKept()
        {
            // No answer function, since this test only connects and checks the service.
            var adapter = new FakeAdapter(new FakeGatt(null));
            IBluetoothLEDevice connected = null;
            adapter.OnDeviceConnected += (s, e) => connected = e.Device;
            var device = new BluetoothLEDevice(adapter, Guid.NewGuid(), "ZENMEBEX 1", -50, null);

            await device.Connect();
            await adapter.RequestEnableBluetoothAsync();

            Assert.Equal(DeviceState.Connected, device.State);
            Assert.Same(device, connected);
            Assert.True(adapter.IsBluetoothEnabled);
            // The fake offers the TerminalIO service with its four characteristics, so support is
            // detected.
            Assert.True(await TerminalIOConnection.SupportsTerminalIO(device.Connection));
        }

        [Fact]
        public async Task ConnectingFailsWhenTheToolRefusesTheCreditsWrite()
        {
            // Every write throws, so the credits write during Init fails.
            var device = new BluetoothLEDevice(new FakeAdapter(new FakeGatt(null) { RefusesWrites = true }), Guid.NewGuid(), "ZENMEBEX 1", -50, null);
            await device.Connect();

            await Assert.ThrowsAsync<InvalidOperationException>(() => new TerminalIOConnection(device.Connection).Init());
        }

        [Fact]
        public async Task FramesWaitingForCreditsAreAllSentWhenTheToolGrantsThem_AndABadAnswerFailsTheCommandAtOnce()
        {
            // No credits are granted at first, and every answer gets a spoiled last byte.
            var gatt = new FakeGatt(command => Answer(command, "OK")) { CreditsGranted = 0, BadCrc = true };
            var device = new BluetoothLEDevice(new FakeAdapter(gatt), Guid.NewGuid(), "ZENMEBEX 1", -50, null);
            await device.Connect();
            var connection = new TerminalIOConnection(device.Connection);
            await connection.Init();
            var frame = ZenmebexToolCommandReadData.GetHistoryDataCommand(0).GetCommandBytes();

            // Three frames queue while no credits are available; granting 64 by notification must
            // release all three, polled for up to two seconds.
            for (int i = 0; i < 3; i++)
                connection.QueueSendData(frame, 1000);
            gatt.Notify(Constants.UARTCreditsTXCharacteristicUuid, new byte[] { 64 });
            for (var end = DateTime.UtcNow.AddSeconds(2); gatt.Written.Count < 3 && DateTime.UtcNow < end; await Task.Delay(20)) { }
            Assert.Equal(3, gatt.Written.Count);

            // With the spoiled answer, the command must fail with the library's validation
            // message.
            var failed = await Assert.ThrowsAnyAsync<Exception>(() => new ZenmebexTool(device, connection).SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 5000));
            Assert.Equal("Response validation failed.", failed.Message);
        }

        /// <summary>
        /// Connects, runs Init, which obtains the credits, and wraps the connection in a tool;
        /// select requests are answered with selectAnswer.
        /// </summary>
        static async Task<(ZenmebexTool, FakeGatt)> OpenTool(string selectAnswer)
        {
            var gatt = new FakeGatt(command => Answer(command, selectAnswer));
            var device = new BluetoothLEDevice(new FakeAdapter(gatt), Guid.NewGuid(), "ZENMEBEX 1", -50, null);
            await device.Connect();
            var connection = new TerminalIOConnection(device.Connection);
            await connection.Init();
            return (new ZenmebexTool(device, connection), gatt);
        }

        /// <summary>What a tool answers, at the offsets of protocol.md.</summary>
        static byte[] Answer(byte[] command, string selectAnswer)
        {
            // Token-identified commands are answered first; all other frames are read-data
            // requests told apart by byte 26.
            switch (Encoding.ASCII.GetString(command, 0, 24))
            {
                case DeviceDataToken:
                    return Cat(Ascii(DeviceDataToken), Put(new byte[128], 0, new byte[] { 2, 5, 7 }));
                case HabemusToken:
                    // Byte 0x0C asks for the battery voltage, answered with 3750; any other value
                    // is answered with 41.
                    return Cat(Ascii(HabemusToken), BitConverter.GetBytes((ushort)(command[26] == 0x0C ? 3750 : 41)));
                case SelectToken:
                    // Select answers have their own form: a text prefix, the echoed profile
                    // number, the answer text and a carriage return.
                    return Cat(Ascii("@R_SELE"), new[] { command[26] }, Ascii(selectAnswer), new byte[] { 0x0D });
            }
            switch (command[26])
            {
                // Press data: thresholds 3300 and 3500, four 16-bit values from 3600 to 3900 in
                // steps of 100, 1000 at 176, 85 at 181, date and time digits at 193, the serial,
                // the type and the consumption float 1.5.
                case 0:
                    var press = new byte[500];
                    press[2] = 1;
                    Put(press, 136 + 3, BitConverter.GetBytes((ushort)3300));
                    Put(press, 136 + 5, BitConverter.GetBytes((ushort)3500));
                    for (int i = 0; i < 4; i++)
                        Put(press, 136 + 15 + 2 * i, BitConverter.GetBytes((ushort)(3600 + 100 * i)));
                    Put(press, 176, BitConverter.GetBytes(1000u));
                    Put(press, 181, BitConverter.GetBytes((short)85));
                    Put(press, 193, Ascii("010120120000150322134501"));
                    Put(press, 217, Ascii("SN-4711"));
                    press[342] = 2;
                    Put(press, 344, Ascii("IP-ZX"));
                    return ReadDataFrame(Put(press, 460, BitConverter.GetBytes(1.5f)));
                case 2:
                    // Counters: 120 total operations at offset 1 and 20 since service at offset
                    // 81.
                    var counter = Put(new byte[360], 1, BitConverter.GetBytes(120));
                    Put(counter, 17, new byte[] { 2, 0, 1, 0 });
                    return ReadDataFrame(Put(counter, 81, BitConverter.GetBytes(20)));
                case 4:
                    // History record: the fields in order, padded with 13 zero bytes.
                    var history = Cat(BitConverter.GetBytes(120u), BitConverter.GetBytes(1700000000u), new byte[] { 31 }, BitConverter.GetBytes(512.5f), BitConverter.GetBytes(900u),
                        BitConverter.GetBytes((ushort)3800), BitConverter.GetBytes(2.25f), BitConverter.GetBytes((ushort)3), BitConverter.GetBytes((ushort)4), new byte[13]);
                    return ReadDataFrame(history);
                default:
                    // Profile requests use byte 0x10 plus the profile index, so 0x12 reads profile
                    // 2.
                    return ReadDataFrame(Profile(command[26] - 0x10));
            }
        }

        static byte[] Profile(int index)
        {
            // A 314-byte profile with the index at 0, the minimum pressure of 400 plus the index
            // at 52, a flag set only for profile 4, the short name at 122 and the long name at
            // 154.
            var profile = Put(new byte[314], 0, BitConverter.GetBytes((short)index));
            Put(profile, 52, BitConverter.GetBytes(400f + index));
            profile[99] = (byte)(index == 4 ? 1 : 0);
            Put(profile, 122, Ascii("P" + index));
            return Put(profile, 154, Ascii("Profile " + index));
        }

        sealed class FakeAdapter : BluetoothLEAdapterBase
        {
            readonly IGatt gatt;
            public FakeAdapter(IGatt gatt) { this.gatt = gatt; }
            protected override void StartDiscoveringInternal(IEnumerable<string> serviceUuids) { }
            protected override void StopDiscoveringInternal() { }
            /// <summary>
            /// Every connection gets the same GATT.
            /// </summary>
            protected override Task<GattConnectionResult> ConnectInternalAsync(IBluetoothLEDevice device) => Task.FromResult(new GattConnectionResult(gatt));
            protected override void DisconnectInternal(IBluetoothLEDevice device) { }
            protected override Task DisconnectInternalAsync(IBluetoothLEDevice device) => Task.CompletedTask;
            protected override Task<bool> RequestEnableBluetoothInternal() => Task.FromResult(true);
        }

        /// <summary>A GATT that acknowledges every write and subscription, grants 64 credits and answers each frame a few ms later
        /// (in packets of PacketSize bytes; with a bad CRC if BadCrc), unless it refuses writes.</summary>
        sealed class FakeGatt : IGatt
        {
            readonly Func<byte[], byte[]> answer;
            readonly IBluetoothLEService service;
            public readonly List<byte[]> Written = new List<byte[]>();
            public int PacketSize = int.MaxValue;
            public byte CreditsGranted = 64;
            public bool RefusesWrites, BadCrc;

            public FakeGatt(Func<byte[], byte[]> answer)
            {
                this.answer = answer;
                var uuids = new[] { Constants.UARTDataRXCharacteristicUuid, Constants.UARTDataTXCharacteristicUuid, Constants.UARTCreditsRXCharacteristicUuid, Constants.UARTCreditsTXCharacteristicUuid };
                // One TerminalIO service carrying the four UART characteristics the connection
                // looks for.
                service = new BluetoothLEService(Guid.Empty, Constants.TerminalIOGattServiceUuid, uuids.Select(u => (IBluetoothLECharacteristic)new BluetoothLECharacteristic(Guid.Empty, u, null, null)).ToList(), null);
            }

            public event EventHandler OnConnected { add { } remove { } }
            public event EventHandler OnDisconnected { add { } remove { } }
            public event EventHandler<ServicesDiscoveredEventArgs> OnServicesDiscovered;
            public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueUpdate;
            public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueRead { add { } remove { } }
            public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueWrite;
            public event EventHandler<DescriptorUpdatedEventArgs> OnDescriptorValueUpdate;

            public void Disconnect() { }
            /// <summary>
            /// Discovery completes synchronously with the single service.
            /// </summary>
            public void DiscoverServices() => OnServicesDiscovered?.Invoke(this, new ServicesDiscoveredEventArgs(true, GetDiscoveredServices()));
            public IEnumerable<IBluetoothLEService> GetDiscoveredServices() => new[] { service };
            public void ReadCharacteristicValue(IBluetoothLECharacteristic characteristic) { }
            /// <summary>
            /// Subscriptions and unsubscriptions report success immediately.
            /// </summary>
            public void SubscribeCharacteristic(SubscriptionType subscriptionType, IBluetoothLECharacteristic characteristic) => OnDescriptorValueUpdate?.Invoke(this, new DescriptorUpdatedEventArgs(true, null));
            public void UnsubscribeCharacteristic(IBluetoothLECharacteristic characteristic) => OnDescriptorValueUpdate?.Invoke(this, new DescriptorUpdatedEventArgs(true, null));

            public void WriteCharacteristicValue(IBluetoothLECharacteristic characteristic, byte[] value, bool withResponse)
            {
                if (RefusesWrites)
                    throw new InvalidOperationException("The device is not connected.");
                OnCharacteristicValueWrite?.Invoke(this, new CharacteristicUpdatedEventArgs(true, characteristic));
                // Writes to credits RX are answered with CreditsGranted on credits TX; writes to
                // data RX are recorded and answered.
                if (characteristic.Uuid == Constants.UARTCreditsRXCharacteristicUuid)
                    Notify(Constants.UARTCreditsTXCharacteristicUuid, new byte[] { CreditsGranted });
                else if (characteristic.Uuid == Constants.UARTDataRXCharacteristicUuid)
                {
                    // Locked because the writes and the test's reads of Written can run on
                    // different threads.
                    lock (Written)
                        Written.Add(value);
                    var frame = answer(value);
                    if (BadCrc)
                        frame[frame.Length - 1] ^= 0x5A;
                    Notify(Constants.UARTDataTXCharacteristicUuid, frame);
                }
            }

            public void Notify(string uuid, byte[] value)
            {
                // Delivery is delayed and asynchronous, so answers arrive after the write returns;
                // the value is cut into PacketSize chunks, e.g. 528 bytes at 100 give five chunks
                // of 100 and one of 28.
                Task.Delay(5).ContinueWith(_ =>
                {
                    for (int i = 0; i < value.Length; i += PacketSize)
                        OnCharacteristicValueUpdate?.Invoke(this, new CharacteristicUpdatedEventArgs(true, new BluetoothLECharacteristic(Guid.Empty, uuid, value.Skip(i).Take(PacketSize).ToArray(), null)));
                });
            }
        }
    }
}
