/*
 * Holds one profile's parameterization values as nullable settings, plus a Timeouts collection.
 * Ten read-only properties, Timeout_0 through Timeout_9, are derived from that collection. Each
 * one copies the collection into a list and reads the entry at its fixed index, but only when the
 * collection holds at least ten entries. Otherwise all ten return null. The index follows the
 * collection's enumeration order, not TimeoutDto.TimeoutPosition.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ProfileParameterizationDto
    {
        /// <summary>
        /// This is the only non-nullable setting besides the collection. It reads false when unset,
        /// while every other setting here reads null.
        /// </summary>
        public bool IsRemoteControl { get; set; }
        public int? CurrentBorderLower { get; set; }
        public short? CurrentBorderLowerSamples { get; set; }
        public int? CurrentBorderUpper { get; set; }
        public short? CurrentBorderUpperSamples { get; set; }
        public int? CurrentFuse { get; set; }
        public short? CurrentFuseSamples { get; set; }
        public int? CalibrationMin { get; set; }
        public int? CalibrationMax { get; set; }
        public int? CalibrationOffset { get; set; }
        public byte? ErrorSignalsInOperation { get; set; }
        public byte? ErrorSignalsNotInOperation { get; set; }
        public int? WhiteLedduration { get; set; }
        public byte? WhiteLedconfigurable { get; set; }
        public byte? Valid { get; set; }
        public int? PresampleDelay { get; set; }
        public int? SleepTime { get; set; }
        public int? RemoteSleepTime { get; set; }
        /// <summary>
        /// Pressure values are decimals, while current and calibration values are ints and sample
        /// counts are shorts, so only the pressure fields carry fractions.
        /// </summary>
        public decimal? PressureBorderLower { get; set; }
        public short? PressureBorderLowerSamples { get; set; }
        public decimal? PressureBorderUpper { get; set; }
        public short? PressureBorderUpperSamples { get; set; }
        public decimal? MinPressure { get; set; }
        public bool? MaxPressureConfigurable { get; set; }
        public decimal? HoldPressure { get; set; }
        public decimal? CustomPressureBorder1 { get; set; }
        public short? PressureUnit { get; set; }
        public short? PressureHistoryOffset { get; set; }
        public decimal? BurstPressure { get; set; }
        public short? PressureShowMode { get; set; }
        /// <summary>
        /// This is the source for Timeout_0 through Timeout_9. It may be null, and with fewer than
        /// ten entries none of the derived properties return a value.
        /// </summary>
        public ICollection<TimeoutDto> Timeouts { get; set; }

        /// <summary>
        /// Has no setter, so it cannot be assigned and is recomputed on every read. Example: with
        /// twelve entries it returns the first enumerated entry's TimeoutValue; with nine entries
        /// it returns null.
        /// </summary>
        public int? Timeout_0
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    // ToList builds a new list on each access so the collection can be indexed.
                    // The position used is the enumeration position, not TimeoutPosition.
                    return Timeouts.ToList()[0].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_1
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[1].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_2
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[2].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_3
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[3].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_4
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[4].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_5
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[5].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_6
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[6].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_7
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[7].TimeoutValue;
                }
                return null;
            }
        }
        public int? Timeout_8
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[8].TimeoutValue;
                }
                return null;
            }
        }
        /// <summary>
        /// This is the last derived slot, so entries past the tenth are never exposed through these
        /// properties. The check for at least ten entries guarantees that index 9 exists.
        /// </summary>
        public int? Timeout_9
        {
            get
            {
                if (Timeouts != null && Timeouts.Count >= 10)
                {
                    return Timeouts.ToList()[9].TimeoutValue;
                }
                return null;
            }
        }
    }
}
