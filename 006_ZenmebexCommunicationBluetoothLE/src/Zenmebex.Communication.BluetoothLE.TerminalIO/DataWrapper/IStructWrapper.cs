namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    /// <summary>
    /// Interface for interpretation of the correct Bytes to structures
    /// </summary>
    /// <remarks> Should only be used for mapping between raw-bytes and struct </remarks>
    public interface IStructWrapper
    {
        /// <summary>
        /// Set a structure where the class can interpretes it correctly
        /// </summary>
        /// <param name="structure"></param>
        void SetStructure(object structure);
    }
}
