namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    /// <summary>
    /// Has to be in this order
    /// </summary>
    public enum BatteryLevelEnum
    {
        /// <summary>
        /// Stop switched on at level 0 till 20%
        /// </summary>
        Level0To20=0,

        /// <summary>
        /// Stop switched on at level 20 till 40%
        /// </summary>
        Level20To40,

        /// <summary>
        /// Stop switched on at level 40 till 60%
        /// </summary>
        Level40To60,

        /// <summary>
        /// Stop switched on at level 60% till 80%
        /// </summary>
        Level60To80,

        /// <summary>
        /// Stop switched on at level 80% till 100%
        /// </summary>
        Level80To100
    }
}
