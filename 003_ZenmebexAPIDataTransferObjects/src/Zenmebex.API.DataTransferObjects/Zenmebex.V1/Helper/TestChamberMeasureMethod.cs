namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    /// <summary>
    ///     How the pressure is measured
    /// </summary>
    public enum TestChamberMeasureMethod : int
    {
        None = 0,
        PressureVariant1 = 1,
        PressureVariant2 = 2,
        Current = 3,
        /// <summary>
        /// Both is its own value, not a bit combination; the enum is not [Flags].
        /// </summary>
        Both = 4
    }
}
