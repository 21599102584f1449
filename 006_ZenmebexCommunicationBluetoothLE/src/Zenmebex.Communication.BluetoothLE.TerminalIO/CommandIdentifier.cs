namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    /// <summary>
    /// String identifiers of messages the tool sends without a request.
    /// </summary>
    public static class CommandIdentifier
    {
        /// <summary>
        /// Unsolicited message of the tool: a new operation was performed, the tool info changed.
        /// </summary>
        public const string TOOL_INFO_CHANGED = "@R_TINF";
    }
}
