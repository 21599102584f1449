/*
 * Exposes two float fields of HistoryData, which the structure holds as raw byte arrays.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class HistoryDataWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.HistoryData>
    {
        public HistoryDataWrapper() : base()
        {

        }
        #region Properties

        public float Pressure
        {
            get
            {
                return this.GetFloat();
            }
            set
            {
                // SetFloat writes the BitConverter bytes unreversed and throws FormatException for
                // NaN or infinity, since those fail its range test.
                this.SetFloat(value);
            }
        }

        public float CurrentConsumption
        {
            get
            {
                return this.GetFloat();
            }
            set
            {
                this.SetFloat(value);
            }
        }

        #endregion // Properties
    }
}
