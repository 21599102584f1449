/*
 * Builds a tool status summary from raw device records. Counters, limits, battery values and
 * temperatures are decoded from byte arrays with BitConverter, which reads in the platform's byte
 * order. FromData derives the service state from the counters and stored dates. It uses
 * getLatestDateTime to pick the last service date and getBatteryLevel to map the measured voltage
 * onto the record's thresholds.
 */
using System;
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class ZenmebexToolInfo
    {
        public string Type { get; set; }
        public string SerialNumber { get; set; }

        public int TotalOperations { get; set; }
        public int TotalFaultyOperations { get; set; }

        public DateTime LastServiceDate { get; set; }
        public DateTime NextServiceDate { get; set; }

        public int OperationsToService { get; set; }
        public int OperationsSinceService { get; set; }

        public float LastCrimpPressure { get; set; }

        public int BatteryVoltage { get; set; }
        public int BatteryVoltageWarn { get; set; }
        public int BatteryVoltageEmpty { get; set; }
        public BatteryLevel BatteryLevel { get; set; }

        public string FirmwareVersion { get; set; }

        public int TemperaturePcb { get; set; }
        public int TemperaturePcbMax { get; set; }

        public double CrimpConsumption { get; set; }

        public bool HasPressureSensor { get; set; }

        public static ZenmebexToolInfo FromData(IPressDataPhysical ipressData, CounterData counterData, Version firmwareVersion, HistoryData latestOperationData, int batteryVoltage, int pcbTemperature)
        {
            var totalCount = BitConverter.ToInt32(counterData.Total.Crimpcount, 0);
            var deltaCount = BitConverter.ToInt32(counterData.Delta.Crimpcount, 0);
            // Subtracting an int from a uint is done in long arithmetic, so a delta above the
            // maximum gives a negative count instead of wrapping. For example, a maximum of 10000
            // with a delta of 2500 gives 7500, and a delta of 10005 gives -5.
            var crimpsToService = Convert.ToInt32(BitConverter.ToUInt32(ipressData.CrimpsMax, 0) - deltaCount);

            // When a date conversion returns null, the Unix epoch is used instead, so two absent
            // dates compare as equal in getLatestDateTime.
            var lastMaintenanceDateFromOpData = ipressData.DateProduction.GetDateTimeFromDDMMYYhhmmss(ipressData.TimeProduction) ?? DateTimeHelpers.UnixTimestampEpoch;
            var lastMaintenanceDateFromMaintenanceData = ipressData.DateMaintenance.GetDateTimeFromDDMMYYhhmmss(ipressData.TimeMaintenance) ?? DateTimeHelpers.UnixTimestampEpoch;
            var lastMaintenanceDate = DateTimeHelpers.GetDateFromUnixTimeStamp(ipressData.DaysStarted);
            var lastServiceDate = getLatestDateTime(lastMaintenanceDateFromOpData, lastMaintenanceDateFromMaintenanceData, lastMaintenanceDate, totalCount, deltaCount);

            var daysToService = BitConverter.ToUInt16(ipressData.DaysMax, 0);

            // TimeSpan.Days counts whole days and drops the remainder. With DaysMax 365 and a last
            // service 100.8 days ago, daysRemaining is 265 and the next service date is 265 days
            // from now. A negative daysRemaining puts the date in the past.
            var daysPassed = (DateTime.Now - lastServiceDate).Days;

            var daysRemaining = daysToService - daysPassed;

            var nextServiceDate = DateTime.Now.AddDays(daysRemaining);

            var batteryLevel = getBatteryLevel(batteryVoltage, ipressData.Battery);

            var info = new ZenmebexToolInfo
            {
                Type = EncodingHelper.GetString(ipressData.MaterialNumber, EncodingType.ASCII),
                SerialNumber = EncodingHelper.GetString(ipressData.IdString, EncodingType.ASCII),
                TotalOperations = totalCount,
                TotalFaultyOperations = BitConverter.ToUInt16(counterData.Total.ErrorRunningMotorCount, 0) + BitConverter.ToUInt16(counterData.Total.ErrorNotRunningMotorCount, 0),
                LastServiceDate = lastServiceDate,
                OperationsSinceService = deltaCount,
                NextServiceDate = nextServiceDate,
                OperationsToService = crimpsToService,
                LastCrimpPressure = BitConverter.ToSingle(latestOperationData.Pressure, 0),
                BatteryVoltage = batteryVoltage,
                BatteryVoltageWarn = BitConverter.ToUInt16(ipressData.Battery.BatteryLevelWarn, 0),
                BatteryVoltageEmpty = BitConverter.ToUInt16(ipressData.Battery.BatteryLevelEmpty, 0),
                BatteryLevel = batteryLevel,
                FirmwareVersion = firmwareVersion.ToString(),
                TemperaturePcb = pcbTemperature,
                TemperaturePcbMax = BitConverter.ToInt16(ipressData.PcbTemperatureMax, 0),
                CrimpConsumption = BitConverter.ToSingle(ipressData.CrimpConsumption, 0),
                HasPressureSensor = ipressData.DeviceConfiguration.PressureSensor != 0
            };

            return info;
        }

        /// <summary>
        /// If the production and maintenance timestamps differ, the maintenance timestamp wins. If
        /// they match and the delta counter differs from the total counter, the date from
        /// DaysStarted is returned. Otherwise the production timestamp is returned.
        /// </summary>
        private static DateTime getLatestDateTime(DateTime lastMaintenanceDateFromOpData, DateTime lastMaintenanceDateFromMaintenanceData, DateTime lastMaintenanceDate, int totalCount, int deltaCount)
        {
            if (lastMaintenanceDateFromOpData != lastMaintenanceDateFromMaintenanceData)
            {
                return lastMaintenanceDateFromMaintenanceData;
            }
            else if (deltaCount != totalCount)
            {
                return lastMaintenanceDate;
            }

            return lastMaintenanceDateFromOpData;
        }

        /// <summary>
        /// Checks the four thresholds in order and returns the band of the first one the voltage is
        /// below, so the thresholds must ascend. With thresholds 3000, 3300, 3600 and 3900, a
        /// voltage of 3500 gives Level40To60, and 3900 or more gives Level80To100.
        /// </summary>
        private static BatteryLevel getBatteryLevel(int batteryVoltage, BatteryData batteryData)
        {
            if (batteryVoltage < BitConverter.ToUInt16(batteryData.BatteryLevel1, 0))
            {
                return BatteryLevel.Level0To20;
            }

            if (batteryVoltage < BitConverter.ToUInt16(batteryData.BatteryLevel2, 0))
            {
                return BatteryLevel.Level20To40;
            }

            if (batteryVoltage < BitConverter.ToUInt16(batteryData.BatteryLevel3, 0))
            {
                return BatteryLevel.Level40To60;
            }

            if (batteryVoltage < BitConverter.ToUInt16(batteryData.BatteryLevel4, 0))
            {
                return BatteryLevel.Level60To80;
            }

            return BatteryLevel.Level80To100;
        }
    }
}
