/*
 * Maps a 500-byte device parameter image: a Valid byte, then nested DeviceConfiguration (15
 * bytes), UserProfileParameter (120) and BatteryData (40) blocks, then limits, production and
 * maintenance timestamps, identity strings, network, MQTT and stop-detection settings, and 32
 * reserved bytes. The nested blocks end at byte 176, so changing any of their sizes shifts
 * everything after them. Strings and numbers alike are held as fixed-length byte arrays.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct IPressDataPhysical
    {
        public byte Valid;

        [Structure]
        public DeviceConfiguration DeviceConfiguration;

        /// <summary>
        /// The UserProfile member is typed UserProfileParameter, so it holds only the 120 parameter
        /// bytes and not the Ident and Information parts of UserProfile.
        /// </summary>
        [Structure]
        public UserProfileParameter UserProfile;

        [Structure]
        public BatteryData Battery;

        [FieldSize(4)]
        public byte[] CrimpsMax;
        public byte CrimpsBonus;
        [FieldSize(2)]
        public byte[] PcbTemperatureMax;
        [FieldSize(2)]
        public byte[] PcbTemperatureHysteresis;
        [FieldSize(2)]
        public byte[] DaysMax;
        public byte DaysBonus;
        public byte CrimpsActivateServiceInterval;

        [FieldSize(4)]
        public byte[] DaysStarted;

        [FieldSize(6)]
        public byte[] DateProduction;

        [FieldSize(6)]
        public byte[] TimeProduction;

        [FieldSize(6)]
        public byte[] DateMaintenance;

        [FieldSize(6)]
        public byte[] TimeMaintenance;

        [FieldSize(32)]
        public byte[] IdString;
        [FieldSize(32)]
        public byte[] ParameterString;

        [FieldSize(2)]
        public byte[] DaysToDeactivation;

        public byte ValvePwmDutyCycle;
        [FieldSize(2)]
        public byte[] ValveTime;

        [FieldSize(4)]
        public byte[] ServerIpAddress;
        [FieldSize(2)]
        public byte[] ServerPort;
        [FieldSize(32)]
        public byte[] ApnName;
        [FieldSize(8)]
        public byte[] ApnUser;
        [FieldSize(8)]
        public byte[] ApnPassword;
        [FieldSize(2)]
        public byte[] SimPin;

        public byte CurrentProfile;

        public byte ActivationRequestInterval;

        [FieldSize(20)]
        public byte[] MaterialNumber;

        [FieldSize(4)]
        public byte[] StopDetectionMinPressure;
        [FieldSize(4)]
        public byte[] StopDetectionStepHeight;
        public byte StopDetectionStepCount;
        public byte ActivationRequestAttempts;

        public byte StopDetectionPlateauLength;
        public byte StopDetectionActivate;
        [FieldSize(4)]
        public byte[] OffsetRunback;

        [FieldSize(32)]
        public byte[] MqttBrokerDomain;
        [FieldSize(16)]
        public byte[] MqttUser;
        [FieldSize(32)]
        public byte[] MqttPassword;

        [FieldSize(4)]
        public byte[] CrimpConsumption;
        [FieldSize(4)]
        public byte[] AutoTrackingConsumption;

        /// <summary>
        /// Reserved takes the declared total from 468 to 500 bytes.
        /// </summary>
        [FieldSize(32)]
        public byte[] Reserved;
    }
}
