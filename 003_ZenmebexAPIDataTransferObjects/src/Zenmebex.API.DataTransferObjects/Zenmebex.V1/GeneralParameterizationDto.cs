/*
 * Holds the full general parameter set for a tool: cellular access, battery thresholds, pressure
 * and current limits, calibration bounds, crimp and service counters, broker settings, module
 * flags and energy integral settings. Most members are nullable, so a value that was never
 * supplied stays apart from zero or false. The class stores values only and checks no ranges or
 * orderings. It has two derived read-only members: a constant manufacturer value and a broker
 * address assembled from four separate octet properties.
 */
using System;
using System.Runtime.Serialization;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class GeneralParameterizationDto
    {
        /// <summary>
        /// Nullable, like most members, so "not supplied" differs from false.
        /// </summary>
        public bool? ActivationState { get; set; }
        public string Apnname { get; set; }
        public string Apnpassword { get; set; }
        public string Apnuser { get; set; }
        public decimal? AutoTrackingConsumption { get; set; }
        public byte? AutoTrackingPeriod { get; set; }
        public byte? AutoTrackingReserves { get; set; }
        /// <summary>
        /// Battery thresholds are plain integers, and nothing here forces levels 1 to 4, warn,
        /// empty and error into any order.
        /// </summary>
        public int? BatteryLevel1 { get; set; }
        public int? BatteryLevel2 { get; set; }
        public int? BatteryLevel3 { get; set; }
        public int? BatteryLevel4 { get; set; }
        public int? BatteryLevelEmpty { get; set; }
        public int? BatteryLevelError { get; set; }
        public int? BatteryLevelErrorInMs { get; set; }
        public int? BatteryLevelRequestInterval { get; set; }
        public int? BatteryLevelReserveAutoTracking { get; set; }
        public int? BatteryLevelSampleStop { get; set; }
        public int? BatteryLevelWarn { get; set; }
        public int? BatteryLevelWarnAutoTracking { get; set; }
        public byte? BatterySampleStopSamples { get; set; }
        public short? BatteryTemperatureLow { get; set; }
        public short? BatteryTemperatureMax { get; set; }
        public byte? BendDetectionActivate { get; set; }
        public decimal? BendDetectionMinPressure { get; set; }
        public byte? BendDetectionPlateauLength { get; set; }
        public byte? BendDetectionStepCount { get; set; }
        public decimal? BendDetectionStepHeight { get; set; }
        public byte? BluetoothModule { get; set; }
        /// <summary>
        /// Max and Min pairs throughout the class are two independent values; no check keeps Min at
        /// or below Max.
        /// </summary>
        public decimal? BurstPressureMax { get; set; }
        public decimal? BurstPressureMin { get; set; }
        public int? CalibrationMaxMax { get; set; }
        public int? CalibrationMaxMin { get; set; }
        public int? CalibrationMinMax { get; set; }
        public int? CalibrationMinMin { get; set; }
        public int? CalibrationOffsetMax { get; set; }
        public int? CalibrationOffsetMin { get; set; }
        public decimal? CrimpConsumption { get; set; }
        public byte? CrimpsActivateServiceInterval { get; set; }
        public byte? CrimpsBonus { get; set; }
        public int? CrimpsMax { get; set; }
        public int? CurrentBorderLowerMax { get; set; }
        public int? CurrentBorderLowerMin { get; set; }
        /// <summary>
        /// The sample-count bounds use Int16, so each one holds at most 32767.
        /// </summary>
        public Int16? CurrentBorderLowerSamplesMax { get; set; }
        public Int16? CurrentBorderLowerSamplesMin { get; set; }
        public int? CurrentBorderUpperMax { get; set; }
        public int? CurrentBorderUpperMin { get; set; }
        public Int16? CurrentBorderUpperSamplesMax { get; set; }
        public Int16? CurrentBorderUpperSamplesMin { get; set; }
        public int? CurrentFuseMax { get; set; }
        public int? CurrentFuseMin { get; set; }
        public Int16? CurrentFuseSamplesMax { get; set; }
        public Int16? CurrentFuseSamplesMin { get; set; }
        public string CurrentGeneralName { get; set; }
        public decimal? CustomPressureBorder1Max { get; set; }
        public decimal? CustomPressureBorder1Min { get; set; }
        public byte? DaysBonus { get; set; }
        public int? DaysMax { get; set; }
        /// <summary>
        /// A name string alongside the DisplayLogo object below; nothing in this class keeps the
        /// two consistent.
        /// </summary>
        public string DisplayLogoName { get; set; }
        public byte? ErrorSignalsInOperationMax { get; set; }
        public byte? ErrorSignalsInOperationMin { get; set; }
        public byte? ErrorSignalsNotInOperationMax { get; set; }
        public byte? ErrorSignalsNotInOperationMin { get; set; }
        public byte? Gsmmodule { get; set; }
        public decimal? HoldPressureMax { get; set; }
        public decimal? HoldPressureMin { get; set; }
        public decimal? MinPressureMax { get; set; }
        public decimal? MinPressureMin { get; set; }
        public string MqttbrokerAddress { get; set; }
        /// <summary>
        /// The four octets that ServerIpAddress reads in order 1 to 4; the MqttbrokerAddress string
        /// is kept separately and is not derived from them.
        /// </summary>
        public byte? MqttbrokerIpblock1 { get; set; }
        public byte? MqttbrokerIpblock2 { get; set; }
        public byte? MqttbrokerIpblock3 { get; set; }
        public byte? MqttbrokerIpblock4 { get; set; }
        public string MqttbrokerPassword { get; set; }
        /// <summary>
        /// Stored as int, so any range limit on the port is up to the code that consumes it.
        /// </summary>
        public int? MqttbrokerPort { get; set; }
        public string MqttbrokerUser { get; set; }
        public decimal? OffsetRunback { get; set; }
        public byte? Oledmodule { get; set; }
        public int? PcbTemperatureHysteresis { get; set; }
        public int? PcbTemperatureMax { get; set; }
        public int? PresampleDelayMax { get; set; }
        public int? PresampleDelayMin { get; set; }
        public decimal? PressureBorderLowerMax { get; set; }
        public decimal? PressureBorderLowerMin { get; set; }
        public Int16? PressureBorderLowerSamplesMax { get; set; }
        public Int16? PressureBorderLowerSamplesMin { get; set; }
        public decimal? PressureBorderUpperMax { get; set; }
        public decimal? PressureBorderUpperMin { get; set; }
        public Int16? PressureBorderUpperSamplesMax { get; set; }
        public Int16? PressureBorderUpperSamplesMin { get; set; }
        public decimal? PressureEffectiveArea { get; set; }
        public Int16? PressureHistoryOffsetMax { get; set; }
        public Int16? PressureHistoryOffsetMin { get; set; }
        public byte? PressureSensor { get; set; }
        public Int16? PressureUnitMax { get; set; }
        public Int16? PressureUnitMin { get; set; }
        public Int16? PwmdutyCycle { get; set; }
        public int? PwmvalveTime { get; set; }
        public byte? RealTimeClock { get; set; }
        public int? SimPin { get; set; }
        public byte? SleepReserves { get; set; }
        public int? SleepTimeMax { get; set; }
        public int? SleepTimeMin { get; set; }
        /// <summary>
        /// Unlike their neighbours these two are not nullable, so an omitted value reads as 0 and
        /// cannot be told apart from a real 0.
        /// </summary>
        public int TimeoutValueMax { get; set; }
        public int TimeoutValueMin { get; set; }
        public byte? TotalBatteryCapacity { get; set; }
        public byte? Valve { get; set; }
        public byte? WarningReservesAutoTracking { get; set; }
        /// <summary>
        /// Nullable bools used as a Max and Min pair, each with three states.
        /// </summary>
        public bool? WhiteLedconfigurableMax { get; set; }
        public bool? WhiteLedconfigurableMin { get; set; }
        public int? WhiteLeddurationMax { get; set; }
        public int? WhiteLeddurationMin { get; set; }

        // v3.11.0
        // Krimpintegral Parameterisierung
        public byte? EnergyIntegralMinutes { get; set; }
        /// <summary>
        /// The limits are unsigned 16-bit (0 to 65535), while the temperatures below are signed and
        /// so allow negative values.
        /// </summary>
        public UInt16? EnergyIntegralLimitLower { get; set; }
        public UInt16? EnergyIntegralLimitUpper { get; set; }
        public Int16? EnergyIntegralTemperatureLower { get; set; }
        public Int16? EnergyIntegralTemperatureUpper { get; set; }

        // v3.13.0
        public byte? MaxFailedOperationsRunningMotor { get; set; }
        /// <summary>
        /// Expression-bodied with no setter, so it always returns 0 despite its nullable type;
        /// serializers that write read-only properties emit 0.
        /// </summary>
        public int? Manufacturer => 0;

        // v6.3.0
        public BatteryTypeDto BatteryType { get; set; }

        /// <summary>
        /// A nested logo object carrying its own name, binary and note.
        /// </summary>
        public DisplayLogoDto DisplayLogo { get; set; }

        /// <summary>
        /// Skipped by serializers that honour IgnoreDataMember, so the derived address is never
        /// sent and only the four octet properties travel.
        /// </summary>
        [IgnoreDataMember]
        public byte[] ServerIpAddress
        {
            // Builds a new array on every read, so changing the returned bytes does not touch the
            // octet properties.
            get
            {
                // All four octets must be set: 10, 0, 0, 5 gives {10, 0, 0, 5}, but if any one is
                // null the result is a four-byte array of zeros, never null, so callers always get
                // length 4.
                if (MqttbrokerIpblock1 != null && MqttbrokerIpblock2 != null && MqttbrokerIpblock3 != null && MqttbrokerIpblock4 != null)
                    return new byte[]
                    {
                        (byte)MqttbrokerIpblock1,
                        (byte)MqttbrokerIpblock2,
                        (byte)MqttbrokerIpblock3,
                        (byte)MqttbrokerIpblock4,
                    };
                else
                    return new byte[4];
            }
        }
    }

    public partial class BatteryTypeDto
    {
        /// <summary>
        /// An identifier and name pair, used as the battery type of a parameterization.
        /// </summary>
        public int BatteryTypeId { get; set; }
        public string BatteryTypeName { get; set; }
    }
}
