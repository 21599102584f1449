/*
 * Two int-backed code sets used by the transfer objects, each a closed list of named numeric
 * values with no behaviour of its own.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    /// <summary>
    /// No member is 0, so a default or unset value of this type matches none of the names.
    /// </summary>
    public enum OperationInfo : int
    {
        NoGeoDataAvailable = 1,
        GeoDataBasedOnGps = 2,
        GeoDataBasedOnGsm = 3,
        GeoDataBasedOnCdma = 4
    }

    /// <summary>
    /// Null is 0 and so the default value; 12 has no member, so a cast from 12 yields an unnamed
    /// value.
    /// </summary>
    public enum OperationStop : int
    {
        Null = 0,
        UnknownError = 1,
        OvercurrentFuse = 2,
        OvercurrentComparator = 3,
        OverheatBoard = 4,
        OverheatBattery = 5,
        BatteryEmptyOperationStop = 6,
        FaultyCrimpRunningMotor = 7,
        FaultyCrimpNotRunningMotor = 8,
        LowBattery = 9,
        BatteryEmpty = 10,
        RTCBatteryLow = 11,
        ServiceNecessary = 13,
        RTCNotFound = 14,
        BTUnitNotFound = 15,
        MobileUnitNotFound = 16,
        PressureSensorNotFound = 17,
        BurstPressureExceeded = 18,
        TemperatureBatteryTooLow = 19,
        BatteryReserves = 20
    }
}
