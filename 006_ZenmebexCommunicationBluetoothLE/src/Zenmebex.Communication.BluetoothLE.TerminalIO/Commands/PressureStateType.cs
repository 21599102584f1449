namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    /// <summary>
    /// Pressure states received in crimp state changed
    /// Index is used for multiple recognition
    /// </summary>
    public enum PressureStateType
    {
        /// <summary>
        /// idle state
        /// </summary>
        State0 = 0,

        /// <summary>
        /// Crimping/Pipe Bending
        /// </summary>
        State1 = 1 * 4,

        /// <summary>
        /// RunBack in the Atlas BLE
        /// </summary>
        State2 = 2 * 4,

        /// <summary>
        /// STOP
        /// </summary>
        State3 = 3 * 4,

        /// <summary>
        /// Tracking
        /// </summary>
        State4 = 4 * 4,
    }
}
