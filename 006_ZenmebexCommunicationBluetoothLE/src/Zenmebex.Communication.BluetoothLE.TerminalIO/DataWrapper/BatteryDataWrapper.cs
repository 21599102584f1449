/*
 * Exposes the four battery level fields of the BatteryData structure as unsigned properties. Each
 * get and set goes through the StructWrapper helpers, which find the field by the calling
 * property's name, so a property name must always match its struct field name.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class BatteryDataWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.BatteryData>
    {
        public BatteryDataWrapper() : base()
        {

        }

        #region Properties

        public UInt32 BatteryLevel1
        {
            get
            {
                // Reads 1, 2, 4 or 8 bytes as the field's element count dictates, in BitConverter
                // byte order because reverse stays false.
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

        public UInt32 BatteryLevel2
        {
            get
            {
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

        public UInt32 BatteryLevel3
        {
            get
            {
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

        public UInt32 BatteryLevel4
        {
            get
            {
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

       #endregion // Properties    
    }
}
