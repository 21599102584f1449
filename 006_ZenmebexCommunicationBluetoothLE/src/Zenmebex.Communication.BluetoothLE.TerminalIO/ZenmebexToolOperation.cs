/*
 * Converts one history record into an operation entry, decoding each byte-array field with
 * BitConverter and the date from a Unix timestamp. FromData sets every nullable property, so none
 * of them is null on its result.
 */
using System;
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class ZenmebexToolOperation
    {
        public int TotalCounter { get; set; }

        public DateTime? OperationDate { get; set; }

        public int? Temperature { get; set; }

        public double? Pressure { get; set; }

        public uint? Samples { get; set; }

        public int? BatteryVoltageMain { get; set; }

        public double? CurrentConsumption { get; set; }

        public int? OperationStopId { get; set; }
        public int? OperationInfoId { get; set; }

        public static ZenmebexToolOperation FromData(HistoryData historyData)
        {
            // The counter is read as unsigned, and any value above int.MaxValue throws a plain
            // Exception. Without this check, the unchecked cast would wrap it, turning 0x80000000
            // into int.MinValue.
            var durchlaufNrTyp = BitConverter.ToUInt32(historyData.ToolOperationID, 0);
            if (durchlaufNrTyp > int.MaxValue)
            {
                throw new Exception("Die Durchlaufnummer des Werkzeugs überschreitet den Wertebereich für Ganzzahlen");
            }

            var info = new ZenmebexToolOperation
            {
                TotalCounter = (int)durchlaufNrTyp,
                OperationDate = DateTimeHelpers.GetDateFromUnixTimeStamp(historyData.OperationDate),
                Temperature = historyData.Temperature,
                Pressure = BitConverter.ToSingle(historyData.Pressure, 0),
                Samples = BitConverter.ToUInt32(historyData.OperatingTime, 0),
                BatteryVoltageMain = BitConverter.ToUInt16(historyData.BatteryVoltageMain, 0),
                CurrentConsumption = BitConverter.ToSingle(historyData.CurrentConsumption, 0),
                OperationStopId = BitConverter.ToUInt16(historyData.OperationStop, 0),
                OperationInfoId = BitConverter.ToUInt16(historyData.OperationInfo, 0)
            };

            return info;
        }
    }
}
