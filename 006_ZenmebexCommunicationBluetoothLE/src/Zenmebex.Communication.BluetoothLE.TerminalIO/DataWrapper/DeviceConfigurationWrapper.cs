/*
 * Maps three flag fields of DeviceConfiguration onto bool properties through the signed integer
 * helpers of StructWrapper.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class DeviceConfigurationWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.DeviceConfiguration>
    {
        public DeviceConfigurationWrapper() : base()
        {

        }

        #region Properties

        public bool GSMModule
        {
            get
            {
                // Any positive stored value reads as true; zero, and a negative value in a field
                // of two or more bytes, read as false.
                return this.GetInt() > 0;
            }
            set
            {
                // Writes only 1 or 0, so a stored positive value other than 1 becomes 1 on the
                // next write.
                this.SetInt(value == true ? 1 : 0);
            }
        }

        public bool RTC
        {
            get
            {
                return this.GetInt() > 0;
            }
            set
            {
                this.SetInt(value == true ? 1 : 0);
            }
        }

        public bool PressureSensor
        {
            get
            {
                return this.GetInt() > 0;
            }
            set
            {
                this.SetInt(value == true ? 1 : 0);
            }
        }
        #endregion // Properties
    }
}
