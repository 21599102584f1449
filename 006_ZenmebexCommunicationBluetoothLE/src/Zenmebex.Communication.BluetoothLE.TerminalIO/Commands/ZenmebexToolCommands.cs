/*
 * Builds outgoing request frames and parses and checks the matching reply frames for a set of tool
 * commands. Each command class supplies its command text and payload, and the base class assembles
 * command bytes, a two-byte length, the payload and a one-byte CRC. Each response class holds the
 * same command text as its request, so the command prefix of a reply can be matched. A caller
 * passes the received bytes once to SetResponse, which validates them and then calls the
 * subclass's DeserializeResponse to fill its properties. Two response bases exist: one for framed
 * replies with a length field and CRC, and one for fixed-size replies with neither.
 */
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Shared frame builder: subclasses supply Command and may override the payload and length
    /// field, while GetCommandBytes fixes the order in which the parts are written.
    /// </summary>
    public abstract class ZenmebexToolCommandBase : IZenmebexToolCommand
    {
        protected ZenmebexToolCommandBase()
        {
        }

        /// <summary>
        /// The UTF-8 bytes of this text open every request frame; the paired response class must
        /// return the same text or MatchesCommand rejects the reply.
        /// </summary>
        public abstract string Command { get; }

        /// <summary>
        /// Frame layout is command bytes, two length bytes, payload, then one CRC byte; with a
        /// 24-character command and the default one-byte payload the result is 24 + 2 + 1 + 1 = 28
        /// bytes.
        /// </summary>
        public byte[] GetCommandBytes()
        {
            byte[] commandBytes = System.Text.Encoding.UTF8.GetBytes(Command);
            byte[] dataBytes = GetCommandDataBytes();
            // The length field is derived from the payload, so the payload must be built first.
            byte[] lengthBytes = GetLengthBytes(dataBytes);
            // The CRC covers only the payload bytes, not the command text or the length field.
            byte crc = CRCHelper.CalculateCRC(dataBytes);
            System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
            // The append order here is the wire order and must match what the device parses.
            result.AddRange(commandBytes);
            result.AddRange(lengthBytes);
            result.AddRange(dataBytes);
            result.Add(crc);
            return result.ToArray();
        }

        /// <summary>
        /// Counts the payload plus the trailing CRC byte, so a one-byte payload gives 2;
        /// BitConverter writes the short in the platform's byte order.
        /// </summary>
        protected virtual byte[] GetLengthBytes(byte[] dataBytes)
        {
            // The cast to short keeps only the low 16 bits of the sum.
            return System.BitConverter.GetBytes((short)(dataBytes.Length + 1));
        }

        /// <summary>
        /// Commands without their own payload send a single zero byte, so their length field is 2.
        /// </summary>
        protected virtual byte[] GetCommandDataBytes()
        {
            return new byte[1];
        }
    }

    /// <summary>
    /// Ties a command to its response type T through IZenmebexToolCommand&lt;T&gt;; it adds no
    /// framing behavior of its own.
    /// </summary>
    public abstract class ZenmebexToolCommandBase<T> : ZenmebexToolCommandBase, IZenmebexToolCommand<T>
        where T : IZenmebexToolResponse
    {
        protected ZenmebexToolCommandBase()
        {
        }
    }

    /// <summary>
    /// Sends one action byte; its reply is parsed by ZenmebexToolResponseControlWord.
    /// </summary>
    public class ZenmebexToolCommandControlWord : ZenmebexToolCommandBase<ZenmebexToolResponseControlWord>
    {
        public ZenmebexToolCommandControlWord()
        {
        }

        public override string Command
        {
            get { return (@"awpw5OWzSo5Latpz/AD7+w=="); }
        }

        /// <summary>
        /// Defaults to Stop (0) when not set, because the enum's zero value is Stop.
        /// </summary>
        public ActionType Action { get; set; }

        protected override byte[] GetCommandDataBytes()
        {
            return new byte[]
            {
                (byte)Action,
            };
        }

        /// <summary>
        /// Fixed at 2, which equals the base rule for this one-byte payload (1 data byte + 1 CRC
        /// byte).
        /// </summary>
        protected override byte[] GetLengthBytes(byte[] dataBytes)
        {
            return System.BitConverter.GetBytes((short)2);
        }

        /// <summary>
        /// Values count up from Stop: Close is 1 and Open is 2, the same numbers the reply's
        /// DeviceState uses for Closing and Opening.
        /// </summary>
        public enum ActionType : byte
        {
            Stop = 0x00,

            Close,

            Open,
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// One command class serves several tests; the test type byte is the whole payload, so the base
    /// length rule gives 2.
    /// </summary>
    public class ZenmebexToolCommandHabemusTest : ZenmebexToolCommandBase<ZenmebexToolResponseHabemusTest>
    {
        /// <summary>
        /// Written once in the constructor and sent as the single payload byte.
        /// </summary>
        readonly ZenmebexToolCommandHabemusTestType _type;
        public ZenmebexToolCommandHabemusTest(ZenmebexToolCommandHabemusTestType type)
        {
            _type = type;
        }
        public override string Command
        {
            get { return (@"kh0EqXAC7RgG1kCDdII+aA=="); }
        }
        protected override byte[] GetCommandDataBytes()
        {
            System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

            result.Add((byte)_type);

            return result.ToArray();
        }

        /// <summary>
        /// The factory methods only differ in the test type they pass to the constructor.
        /// </summary>
        public static ZenmebexToolCommandHabemusTest GetBatteryVoltageCommand()
        {
            return new ZenmebexToolCommandHabemusTest(ZenmebexToolCommandHabemusTestType.BatteryVoltage);
        }

        public static ZenmebexToolCommandHabemusTest GetBeeperOnCommand()
        {
            return new ZenmebexToolCommandHabemusTest(ZenmebexToolCommandHabemusTestType.BeeperOn);
        }

        public static ZenmebexToolCommandHabemusTest GetPcbTemperatureCommand()
        {
            return new ZenmebexToolCommandHabemusTest(ZenmebexToolCommandHabemusTestType.PcbTemperature);
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Factory methods pairing each read type with the data structure its reply is decoded into;
    /// all but history data use offset 0.
    /// </summary>
    public static class ZenmebexToolCommandReadData
    {
        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.IPressDataPhysical> GetIPressDataCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.IPressDataPhysical>(ZenmebexToolResponseReadDataType.IPressData, 0);
        }

        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.ProjectData> GetProjectDataCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.ProjectData>(ZenmebexToolResponseReadDataType.ProjectData, 0);
        }

        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.CounterData> GetCounterDataCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.CounterData>(ZenmebexToolResponseReadDataType.CounterData, 0);
        }

        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.StateTable> GetStateTabelCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.StateTable>(ZenmebexToolResponseReadDataType.StateTable, 0);
        }

        /// <summary>
        /// The offset is sent as a 16-bit value, so only its low 16 bits reach the device.
        /// </summary>
        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.HistoryData> GetHistoryDataCommand(int offset)
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.HistoryData>(ZenmebexToolResponseReadDataType.HistoryData, offset);
        }

        /// <summary>
        /// Five profiles are addressable, index 0 to 4 inclusive; for example index 2 selects
        /// UserProfile0 + 2.
        /// </summary>
        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfile> GetUserProfileCommand(int profileIndex)
        {
            // Rejects out-of-range indexes before the enum arithmetic, which would otherwise
            // select a different read type.
            if (profileIndex < 0 || profileIndex > 4)
            {
                throw new System.ArgumentOutOfRangeException(@"profileIndex");
            }

            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfile>(ZenmebexToolResponseReadDataType.UserProfile0 + (byte)profileIndex, 0);
        }

        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfileParameter> GetMinValuesCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfileParameter>(ZenmebexToolResponseReadDataType.MinValues, 0);
        }

        public static ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfileParameter> GetMaxValuesCommand()
        {
            return new ZenmebexToolCommandReadData<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfileParameter>(ZenmebexToolResponseReadDataType.MaxValues, 0);
        }
    }

    /// <summary>
    /// The payload is the read type byte followed by a two-byte offset, so the length field becomes
    /// 3 + 1 = 4.
    /// </summary>
    public class ZenmebexToolCommandReadData<TDataStructure> : ZenmebexToolCommandBase<ZenmebexToolResponseReadData<TDataStructure>>
        where TDataStructure : struct
    {
        /// <summary>
        /// Both fields are fixed at construction; the command object carries one read request.
        /// </summary>
        readonly ZenmebexToolResponseReadDataType responseType;
        readonly int offset;

        public ZenmebexToolCommandReadData(ZenmebexToolResponseReadDataType type, int offset)
        {
            responseType = type;
            this.offset = offset;
        }

        public override string Command
        {
            get { return (@"jvigth0uRj8pTyfzgMsU4A=="); }
        }

        /// <summary>
        /// Same result as the base rule: payload length plus one CRC byte.
        /// </summary>
        protected override byte[] GetLengthBytes(byte[] dataBytes)
        {
            return System.BitConverter.GetBytes((short)(dataBytes.Length + 1));
        }

        protected override byte[] GetCommandDataBytes()
        {
            System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

            result.Add((byte)responseType);
            // BitConverter writes the offset in the platform's byte order; for example offset 5 on
            // a little-endian platform gives 0x05 0x00.
            result.AddRange(System.BitConverter.GetBytes((short)offset));

            return result.ToArray();
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Carries no payload of its own, so it sends the base default of one zero byte with length 2.
    /// </summary>
    public class ZenmebexToolCommandReadDeviceData : ZenmebexToolCommandBase<ZenmebexToolResponseReadDeviceData>
    {
        public ZenmebexToolCommandReadDeviceData()
        {
        }

        public override string Command
        {
            get { return (@"5WFJQznyPZtWXYaMURTnZg=="); }
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Sends one zero payload byte but overrides the length field to a fixed 1.
    /// </summary>
    public class ZenmebexToolCommandRealtimeMode : ZenmebexToolCommandBase<ZenmebexToolResponseRealtimeMode>
    {
        public ZenmebexToolCommandRealtimeMode()
        {
        }
        public override string Command
        {
            get { return (@"xFZ2J8OQFBFDjJE7MbteEA=="); }
        }
        protected override byte[] GetCommandDataBytes()
        {
            System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

            result.Add(0);

            return result.ToArray();
        }
        /// <summary>
        /// Returns 1 regardless of dataBytes, whereas the base rule would give 2 for this one-byte
        /// payload.
        /// </summary>
        protected override byte[] GetLengthBytes(byte[] dataBytes)
        {
            return System.BitConverter.GetBytes((short)1);
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Uses the base default payload of one zero byte and length field 2.
    /// </summary>
    public class ZenmebexToolCommandSaveData : ZenmebexToolCommandBase<ZenmebexToolResponseSaveData>
    {
        public ZenmebexToolCommandSaveData()
        {
        }
        public override string Command
        {
            get { return (@"qDGiJP8H0/+qckYxdgW+rg=="); }
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Sends the profile index as its only payload byte; unlike GetUserProfileCommand, no range
    /// check is done here.
    /// </summary>
    public class ZenmebexToolCommandSelectUserprofile
        : ZenmebexToolCommandBase<ZenmebexToolResponseSelectUserprofile>
    {
        /// <summary>
        /// Set once in the constructor and exposed unchanged through UserProfileIndex.
        /// </summary>
        readonly byte _userProfileIndex;
        public ZenmebexToolCommandSelectUserprofile(
            byte userProfileIndex
            )
        {
            _userProfileIndex = userProfileIndex;
        }
        public override string Command
        {
            get { return (@"H+khJeXkdpMpMC1+FnOnFQ=="); }
        }
        public byte UserProfileIndex { get { return _userProfileIndex; } }
        protected override byte[] GetCommandDataBytes()
        {
            return new byte[] { UserProfileIndex };
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Same framing as the realtime mode command: one zero payload byte with a fixed length field
    /// of 1.
    /// </summary>
    public class ZenmebexToolCommandServiceMode : ZenmebexToolCommandBase<ZenmebexToolResponseServiceMode>
    {
        public ZenmebexToolCommandServiceMode()
        {
        }
        public override string Command
        {
            get { return (@"fMfcbp8WsLGPS4frPADXXA=="); }
        }
        protected override byte[] GetCommandDataBytes()
        {
            System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

            result.Add(0);

            return result.ToArray();
        }
        protected override byte[] GetLengthBytes(byte[] dataBytes)
        {
            return System.BitConverter.GetBytes((short)1);
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Uses the base default payload and length; only the command text differs from other
    /// payload-free commands.
    /// </summary>
    public class ZenmebexToolCommandUnlock : ZenmebexToolCommandBase<ZenmebexToolResponseUnlock>
    {
        public ZenmebexToolCommandUnlock()
        {
        }
        public override string Command
        {
            get { return (@"ELfO0ZmKVhKJtQ2hzwbzOQ=="); }
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Base for replies framed as command bytes, two length bytes, data, and a last CRC byte;
    /// subclasses override the offset helpers when their layout differs.
    /// </summary>
    public abstract class ZenmebexToolResponseBase : IZenmebexToolResponse
    {
        /// <summary>
        /// Null until Validate runs once, then holds the cached result.
        /// </summary>
        bool? isValid;
        /// <summary>
        /// Set only after validation and deserialization both succeed, which makes SetResponse
        /// single-use on success.
        /// </summary>
        bool isSet;
        byte[] raw;

        public abstract string Command { get; }

        protected abstract void DeserializeResponse();

        protected ZenmebexToolResponseBase()
        {
        }

        /// <summary>
        /// Gets the raw bytes.
        /// </summary>
        public byte[] Raw { get { return raw; } }

        void SetRaw(byte[] value)
        {
            raw = value;
        }

        /// <summary>
        /// The order matters: Raw must be stored before validation reads it, and
        /// DeserializeResponse runs only on validated bytes.
        /// </summary>
        public void SetResponse(byte[] rawData)
        {
            // A second successful call is refused so the parsed properties cannot be overwritten.
            if (isSet)
            {
                throw new System.InvalidOperationException(@"You tried to set the response to an already set response.");
            }
            SetRaw(rawData);
            // Throws a plain Exception on any mismatch, leaving isSet false.
            EnsureValid();

            DeserializeResponse();
            isSet = true;
        }

        /// <summary>
        /// Reads the two bytes after the command as an unsigned 16-bit value and subtracts the CRC
        /// byte; for example 0x03 0x00 on a little-endian platform gives 3 - 1 = 2.
        /// </summary>
        public virtual int GetReportedDataLength(byte[] data)
        {
            return System.BitConverter.ToUInt16(GetLengthBytes(data), 0) - 1;
        }

        /// <summary>
        /// Command text plus two length bytes, the data and one CRC byte; with a 24-character
        /// command and 2 data bytes that is 29.
        /// </summary>
        public virtual int GetReportedFullLength(byte[] data)
        {
            int dataLength = GetReportedDataLength(data);
            // Uses the character count of Command as its byte count, which holds only while the
            // command text is single-byte in UTF-8.
            return Command.Length + 2 + dataLength + 1;
        }

        protected bool MatchesCommand(byte[] commandBytes)
        {
            return ByteComparer.Compare(commandBytes, System.Text.Encoding.UTF8.GetBytes(Command));
        }
        /// <summary>
        /// Validate computes its result once and caches it in isValid, so later calls return the
        /// first answer even if Raw changes.
        /// </summary>
        public virtual bool Validate()
        {
            if (!isValid.HasValue)
            {
                int length = Raw.Length;
                int fullLength = GetReportedFullLength(Raw);
                // The && chain checks the total length first, so GetDataBytes, which throws when
                // lengths disagree, only runs once the length matches; the CRC is compared against
                // the last byte.
                isValid = (length == fullLength && CRCHelper.CalculateCRC(GetDataBytes()) == GetCRCByte() && MatchesCommand(GetCommandBytes()));
            }
            return isValid.Value;
        }

        /// <summary>
        /// Takes as many leading bytes as Command has characters, to compare against the expected
        /// command text.
        /// </summary>
        protected byte[] GetCommandBytes()
        {
            return Raw.Take(Command.Length).ToArray();
        }

        protected byte[] GetLengthBytes()
        {
            return GetLengthBytes(Raw);
        }

        /// <summary>
        /// The length field sits directly after the command bytes; a buffer shorter than that
        /// yields fewer than two bytes and BitConverter then throws.
        /// </summary>
        protected virtual byte[] GetLengthBytes(byte[] data)
        {
            var commandLength = Command.Length;
            var dataLengthLength = 2;
            return data.Skip(commandLength).Take(dataLengthLength).ToArray();
        }

        /// <summary>
        /// Strips the command, the length field and the trailing CRC and returns what is left.
        /// </summary>
        protected virtual byte[] GetDataBytes()
        {
            var commandLength = Command.Length;
            var dataLengthLength = 2;
            // Derives the data size from the buffer length; for a 29-byte reply with a
            // 24-character command that is 29 - 27 = 2.
            var dataLength = Raw.Length - (commandLength + dataLengthLength + 1);

            // The size taken from the buffer must equal the size from the length field.
            if (dataLength != GetReportedDataLength(Raw))
            {
                throw new System.Exception(@"Length should not deviate.");
            }
            return Raw.Skip(commandLength).Skip(dataLengthLength).Take(dataLength).ToArray();
        }

        /// <summary>
        /// In this layout the CRC is the final byte of the reply.
        /// </summary>
        protected virtual byte GetCRCByte()
        {
            return Raw.Last();
        }

        void EnsureValid()
        {
            if (!Validate())
            {
                throw new System.Exception(@"Response validation failed.");
            }
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Base for fixed-size replies that carry only command bytes and data, with no length field and
    /// no CRC; subclasses report the data size.
    /// </summary>
    public abstract class ZenmebexToolResponseBaseSimple : IZenmebexToolResponse
    {
        bool? isValid;
        bool isSet;
        byte[] raw;

        public abstract string Command { get; }

        /// <summary>
        /// Subclasses return the expected number of data bytes; the full reply length is checked
        /// against this.
        /// </summary>
        public abstract int GetReportedDataLength(byte[] data);

        protected abstract void DeserializeResponse();

        protected ZenmebexToolResponseBaseSimple()
        {
        }

        /// <summary>
        /// Gets the raw bytes.
        /// </summary>
        public byte[] Raw { get { return raw; } }

        void SetRaw(byte[] value)
        {
            raw = value;
        }
        public void SetResponse(byte[] rawData)
        {
            if (isSet)
            {
                throw new System.InvalidOperationException(@"You tried to set the response to an already set response.");
            }
            SetRaw(rawData);
            EnsureValid();

            DeserializeResponse();
            isSet = true;
        }
        /// <summary>
        /// Command length plus the reported data size; for example a 24-character command with 2
        /// data bytes gives 26.
        /// </summary>
        public int GetReportedFullLength(byte[] data)
        {
            int dataLength = GetReportedDataLength(data);
            return Command.Length + dataLength;
        }
        /// <summary>
        /// Cached like the framed base: only the total length and the command prefix are checked,
        /// as there is no CRC.
        /// </summary>
        public bool Validate()
        {
            if (!isValid.HasValue)
            {
                int length = Raw.Length;
                int fullLength = GetReportedFullLength(Raw);
                // Short-circuiting means the command prefix is compared only when the total length
                // already matches.
                isValid = (length == fullLength && MatchesCommand(GetCommandBytes()));
            }
            return isValid.Value;
        }
        protected byte[] GetCommandBytes()
        {
            return Raw.Take(Command.Length).ToArray();
        }

        /// <summary>
        /// Returns every byte after the command, after confirming the count matches the reported
        /// data size.
        /// </summary>
        protected byte[] GetDataBytes()
        {
            var commandLength = Command.Length;
            var dataLength = Raw.Length - (commandLength);

            if (dataLength != GetReportedDataLength(Raw))
            {
                throw new System.Exception(@"Length should not deviate.");
            }
            return Raw.Skip(commandLength).ToArray();
        }
        bool MatchesCommand(byte[] commandBytes)
        {
            return ByteComparer.Compare(commandBytes, System.Text.Encoding.UTF8.GetBytes(Command));
        }

        void EnsureValid()
        {
            if (!Validate())
            {
                throw new System.Exception(@"Response validation failed.");
            }
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Decodes a status byte that carries both a realtime flag and the current motion state.
    /// </summary>
    public class ZenmebexToolResponseControlWord : ZenmebexToolResponseBase
    {
        bool _isInRealTimeMode;
        DeviceState _controlWordAction;
        public ZenmebexToolResponseControlWord()
        {
        }
        public override string Command
        {
            get { return (@"awpw5OWzSo5Latpz/AD7+w=="); }
        }
        public bool IsInRealtimeMode
        {
            get { return _isInRealTimeMode; }
            private set { _isInRealTimeMode = value; }
        }
        public DeviceState ControlWordAction
        {
            get { return _controlWordAction; }
            private set { _controlWordAction = value; }
        }
        /// <summary>
        /// Requires at least three data bytes, because a 16-bit value is read starting at index 1.
        /// </summary>
        protected override void DeserializeResponse()
        {
            var data = GetDataBytes();

            var state = data[0];

            // Reads bytes 1 and 2 as a signed 16-bit value in the platform's byte order.
            var response = System.BitConverter.ToInt16(data, 1);

            // Realtime mode is reported when bit 7 is clear; for example 0x02 gives true and 0x81
            // gives false.
            IsInRealtimeMode = ((state & 0x80) != 0x80);

            // Only the low two bits are kept, so every status byte maps onto one of the four
            // DeviceState values; 0x81 gives Closing.
            ControlWordAction = (DeviceState)(state & 0x03);
        }

        /// <summary>
        /// Covers all four values two bits can hold, with 3 as Invalid.
        /// </summary>
        public enum DeviceState : byte
        {
            Stopped = 0x00,

            Closing = 0x01,

            Opening = 0x02,

            Invalid = 0x03,
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Fixed-size reply of command bytes followed by two data bytes.
    /// </summary>
    public class ZenmebexToolResponseHabemusTest : ZenmebexToolResponseBaseSimple
    {
        int _batteryVoltage;
        public ZenmebexToolResponseHabemusTest()
        {
        }
        public override string Command
        {
            get { return (@"kh0EqXAC7RgG1kCDdII+aA=="); }
        }
        public int BatteryVoltage
        {
            get { return _batteryVoltage; }
            private set { _batteryVoltage = value; }
        }
        /// <summary>
        /// Any buffer whose length differs from the command length reports 2 data bytes, so a valid
        /// reply is exactly command length + 2.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            if (data.Length != Command.Length)
            {
                return 0x002;
            }
            // A buffer holding only the command bytes, with no data, makes this throw instead of
            // reporting a length.
            throw new System.InvalidOperationException();
        }
        protected override void DeserializeResponse()
        {
            var data = GetDataBytes();
            // The two data bytes are parsed the same way whichever test type was requested, as an
            // unsigned 16-bit value in platform byte order.
            this.BatteryVoltage = System.BitConverter.ToUInt16(data, 0x000);
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Reply to a read request whose data is decoded into TDataStructure; it overrides the base
    /// offsets because a status byte follows the command.
    /// </summary>
    public class ZenmebexToolResponseReadData<TDataStructure> : ZenmebexToolResponseBase
        where TDataStructure : struct
    {
        TDataStructure _data;

        public ZenmebexToolResponseReadData()
        {
        }

        public override string Command
        {
            get { return (@"jvigth0uRj8pTyfzgMsU4A=="); }
        }

        public TDataStructure Data
        {
            get { return _data; }
            private set { _data = value; }
        }

        /// <summary>
        /// Checks the CRC again before decoding; a mismatch throws instead of leaving Data at its
        /// default.
        /// </summary>
        protected override void DeserializeResponse()
        {
            byte[] data = GetDataBytes();

            byte reportedCRC = GetCRCByte();

            if (CRCHelper.CalculateCRC(data) != reportedCRC)
            {
                throw new System.Exception("CRC is wrong");
            }

            TDataStructure response;

            // IPressDataPhysical is decoded with the ToStructure flag set to false, every other
            // structure with true.
            if (typeof(TDataStructure) == typeof(Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.IPressDataPhysical))
            {
                response = data.ToStructure<TDataStructure>(false);
            }
            else
            {
                response = data.ToStructure<TDataStructure>(true);
            }
            Data = response;
        }
        /// <summary>
        /// Unlike the base rule, the length field here counts data bytes only, so nothing is
        /// subtracted.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            return System.BitConverter.ToUInt16(GetLengthBytes(data), 0);
        }

        /// <summary>
        /// Command, one status byte, two length bytes, one CRC byte, then the data; a 24-character
        /// command with 16 data bytes gives 44.
        /// </summary>
        public override int GetReportedFullLength(byte[] data)
        {
            int dataLength = GetReportedDataLength(data);
            return Command.Length + 1 + 2 + 1 + dataLength;
        }

        /// <summary>
        /// The length field begins one byte later than in the base layout, after the status byte.
        /// </summary>
        protected override byte[] GetLengthBytes(byte[] data)
        {
            var commandLength = Command.Length;
            var statusLength = 1;
            var dataLengthLength = 2;
            return data.Skip(commandLength).Skip(statusLength).Take(dataLengthLength).ToArray();
        }

        /// <summary>
        /// The CRC is the first byte after the length field here, not the last byte of the reply.
        /// </summary>
        protected override byte GetCRCByte()
        {
            var commandLength = Command.Length;
            var statusLength = 1;
            var dataLengthLength = 2;
            return Raw.Skip(commandLength).Skip(statusLength).Skip(dataLengthLength).First();
        }

        /// <summary>
        /// Skips the command, status, length and CRC bytes and then takes the reported number of
        /// data bytes.
        /// </summary>
        protected override byte[] GetDataBytes()
        {
            var commandLength = Command.Length;
            var statusLength = 1;
            var dataLengthLength = 2;
            var crcLengthLength = 1;
            var dataLength = Raw.Length - (commandLength + statusLength + dataLengthLength + crcLengthLength);

            if (dataLength != GetReportedDataLength(Raw))
            {
                throw new System.Exception(@"Length should not deviate.");
            }
            // Take is given the checked length, so the data runs to the end of the buffer.
            return Raw.Skip(commandLength).Skip(statusLength).Skip(dataLengthLength).Skip(crcLengthLength).Take(dataLength).ToArray();
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Fixed-size reply of the command followed by 128 data bytes, from which only a few
    /// single-byte fields are read.
    /// </summary>
    public class ZenmebexToolResponseReadDeviceData : ZenmebexToolResponseBaseSimple
    {
        byte deviceNumber;
        byte hardwareRevision;
        byte firmwareBuild;
        byte majorDataStructureVersion;
        byte majorFirmwareVersion;
        byte minorDataStructureVersion;
        byte minorFirmwareVersion;
        public ZenmebexToolResponseReadDeviceData()
        {
        }
        public override string Command
        {
            get { return (@"5WFJQznyPZtWXYaMURTnZg=="); }
        }

        public byte MajorFirmwareVersion { get { return majorFirmwareVersion; }  private set { majorFirmwareVersion = value; } }
        public byte MinorFirmwareVersion { get { return minorFirmwareVersion; } private set { minorFirmwareVersion = value; } }
        public byte FirmwareBuild { get { return firmwareBuild; } private set { firmwareBuild = value; } }
        public byte HardwareRevision { get { return hardwareRevision; } private set { hardwareRevision = value; } }

        public byte MajorDataStructureVersion { get { return majorDataStructureVersion; } private set { majorDataStructureVersion = value; } }
        public byte MinorDataStructureVersion { get { return minorDataStructureVersion; } private set { minorDataStructureVersion = value; } }
        public byte DeviceNumber { get { return deviceNumber; } private set { deviceNumber = value; } }

        /// <summary>
        /// 0x80 is 128 bytes, so a valid reply is exactly command length + 128.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            return 0x80;
        }
        protected override void DeserializeResponse()
        {
            var data = GetDataBytes();

            this.MajorFirmwareVersion = data[0x0000];
            this.MinorFirmwareVersion = data[0x0001];
            this.FirmwareBuild = data[0x0002];
            this.HardwareRevision = data[0x0003];

            // The data-structure version fields sit at offsets 10 and 11; bytes 4 to 9 are not
            // read.
            this.MajorDataStructureVersion = data[0x000A];
            this.MinorDataStructureVersion = data[0x000B];
            // Offset 0x76 is 118, inside the 128-byte block checked by the length rule.
            this.DeviceNumber = data[0x0076];
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Framed reply whose data is text; Success reflects whether that text is OK.
    /// </summary>
    public class ZenmebexToolResponseRealtimeMode : ZenmebexToolResponseBase
    {
        bool _success;
        public ZenmebexToolResponseRealtimeMode()
        {
        }
        public override string Command
        {
            get { return (@"xFZ2J8OQFBFDjJE7MbteEA=="); }
        }
        public bool Success
        {
            get { return _success; }
            private set { _success = value; }
        }
        protected override void DeserializeResponse()
        {
            // The data bytes pass through EncodingHelper.AsciiToUnicode and are then decoded with
            // Encoding.Unicode, which reads UTF-16 little-endian.
            var data = EncodingHelper.AsciiToUnicode(GetDataBytes());

            string result = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);

            // Compared case-insensitively, so ok also succeeds; any other text, including OK with
            // extra characters, leaves Success false.
            Success = (result.Equals(@"OK", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Fixed-size reply with two data bytes and no CRC, parsed as text like the realtime mode
    /// reply.
    /// </summary>
    public class ZenmebexToolResponseSaveData : ZenmebexToolResponseBaseSimple
    {
        bool _success;
        public ZenmebexToolResponseSaveData()
        {
        }
        public override string Command
        {
            get { return (@"qDGiJP8H0/+qckYxdgW+rg=="); }
        }
        public bool Success
        {
            get { return _success; }
            private set { _success = value; }
        }
        /// <summary>
        /// Same rule as the test reply: two data bytes, and a buffer of only the command bytes
        /// throws.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            if (data.Length != Command.Length)
            {
                return 0x002;
            }
            throw new System.InvalidOperationException();
        }
        protected override void DeserializeResponse()
        {
            // Both data bytes must form the text OK, ignoring case, for Success to be true.
            var data = EncodingHelper.AsciiToUnicode(GetDataBytes());

            string result = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);

            Success = (result.Equals(@"OK", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
