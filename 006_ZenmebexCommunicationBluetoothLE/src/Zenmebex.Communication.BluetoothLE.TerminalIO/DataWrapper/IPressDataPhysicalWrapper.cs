/*
 * Wraps the IPressDataPhysical structure: five unsigned fields, a fixed-length ID string, and
 * three nested wrappers for the device configuration, user profile and battery data. Scalar and
 * string properties read and write the parent structure directly through StructWrapper helpers
 * keyed by the property name. Each nested wrapper is created on first access and writes its whole
 * structure back into the matching parent field when any of its properties change. Assigning the
 * parent's Structure pushes changed nested fields down into them.
 */
using System;
using System.Text;

using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class IPressDataPhysicalWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.IPressDataPhysical>
    {
        public IPressDataPhysicalWrapper() : base()
        {

        }

        #region Fields

        /// <summary>
        /// Null until first read; the parent's Structure setter also reads these properties through
        /// reflection, which creates the wrappers on demand.
        /// </summary>
        private UserProfileParameterWrapper userProfile;
        private DeviceConfigurationWrapper deviceConfiguration;
        private BatteryDataWrapper battery;

        #endregion // Fields

        #region Properties

        public UInt32 DaysMax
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

        public UInt32 CrimpsMax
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

        public UInt32 DaysStarted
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

        public UInt32 DaysToDeactivation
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

        public UInt32 CurrentProfile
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

        public string IdString
        {
            get
            {
                // GetString supports only ASCII. The result is trimmed of leading and trailing NUL
                // characters and of U+FFFD, which is what the UTF-8 decoder yields for the invalid
                // byte 0xFF.
                var unicode = this.GetString();
                return unicode.Trim(Encoding.UTF8.GetChars(new byte [] { 0x00, 0xff }));
            }

            set
            {
                // The converted bytes must be exactly as long as the stored field or
                // ArgumentException is thrown, so a trimmed value that was read back needs padding
                // before it can be written.
                this.SetString(value);
            }
        }

        public DeviceConfigurationWrapper DeviceConfiguration
        {
            get
            {
                if (this.deviceConfiguration == null)
                {
                    this.deviceConfiguration = new DeviceConfigurationWrapper();

                    // The lambda's caller name is DeviceConfiguration, the field updated; setting
                    // Structure then raises PropertyChanged for that field on this wrapper.
                    this.deviceConfiguration.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.DeviceConfiguration.Structure);
                    };
                }

                return this.deviceConfiguration;
            }
        }

        public UserProfileParameterWrapper UserProfile
        {
            get
            {
                if (this.userProfile == null)
                {
                    this.userProfile = new UserProfileParameterWrapper();

                    this.userProfile.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.UserProfile.Structure);
                    };
                }

                return this.userProfile;
            }
        }

        public BatteryDataWrapper Battery
        {
            get
            {
                if (this.battery == null)
                {
                    this.battery = new BatteryDataWrapper();

                    this.battery.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.Battery.Structure);
                    };
                }

                return this.battery;
            }
        }

        #endregion // Properties
    }
}
