/*
 * Exposes each field of a UserProfileParameter structure as a typed property. Every getter and
 * setter hands off to the StructWrapper base, passing a field-name string and the constant false.
 * Most properties pass their own name through nameof, so the property name is also the lookup key;
 * the ten timeout properties pass literal names with an underscore instead. Float fields go
 * through GetFloat/SetFloat and unsigned fields through GetUInt/SetUInt. RemoteControl alone maps
 * a signed integer to a bool and swallows exceptions, and the class declares no fields of its own.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Misc;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Model;
using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    /// <summary>
    /// Only a parameterless constructor is declared; UserProfileWrapper creates instances this way
    /// and reads the result back through their Structure.
    /// </summary>
    public class UserProfileParameterWrapper : StructWrapper<UserProfileParameter>
    {
        public UserProfileParameterWrapper()
        {
        }
        /// <summary>
        /// Timeout0 through Timeout9 pass literal keys of the form Timeout_N instead of nameof,
        /// because nameof(Timeout0) would give Timeout0 without the underscore. Adding another
        /// timeout means writing its key by hand, and the getter and setter must use the same
        /// string.
        /// </summary>
        public uint Timeout0
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_0");
            }
            set
            {
                SetUInt(value, false, "Timeout_0");
            }
        }

        public uint Timeout1
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_1");
            }

            set
            {
                SetUInt(value, false, "Timeout_1");
            }
        }
        public uint Timeout2
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_2");
            }

            set
            {
                SetUInt(value, false, "Timeout_2");
            }
        }
        public uint Timeout3
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_3");
            }

            set
            {
                SetUInt(value, false, "Timeout_3");
            }
        }
        public uint Timeout4
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_4");
            }

            set
            {
                SetUInt(value, false, "Timeout_4");
            }
        }
        public uint Timeout5
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_5");
            }

            set
            {
                SetUInt(value, false, "Timeout_5");
            }
        }
        public uint Timeout6
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_6");
            }

            set
            {
                SetUInt(value, false, "Timeout_6");
            }
        }
        public uint Timeout7
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_7");
            }

            set
            {
                SetUInt(value, false, "Timeout_7");
            }
        }
        public uint Timeout8
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_8");
            }

            set
            {
                SetUInt(value, false, "Timeout_8");
            }
        }
        public uint Timeout9
        {
            get
            {
                return (uint)GetUInt(false, "Timeout_9");
            }

            set
            {
                SetUInt(value, false, "Timeout_9");
            }
        }
        /// <summary>
        /// The pressure thresholds are read and written as floats, while their sample counts are
        /// unsigned integers. Changing a property's type means switching both of its accessors to
        /// the matching Get/Set pair.
        /// </summary>
        public float PressureBorderLower
        {
            get
            {
                // Because nameof ties the key to the property name, renaming this property also
                // changes the key passed to the base.
                return GetFloat(false, nameof(PressureBorderLower));
            }

            set
            {
                SetFloat(value, false, nameof(PressureBorderLower));
            }
        }
        /// <summary>
        /// Sample counts are uint, so a negative count cannot be expressed through this property.
        /// </summary>
        public uint PressureBorderLowerSamples
        {
            get
            {
                return (uint)GetUInt(false, nameof(PressureBorderLowerSamples));
            }

            set
            {
                SetUInt(value, false, nameof(PressureBorderLowerSamples));
            }
        }
        public float PressureBorderUpper
        {
            get
            {
                return GetFloat(false, nameof(PressureBorderUpper));
            }

            set
            {
                SetFloat(value, false, nameof(PressureBorderUpper));
            }
        }
        public uint PressureBorderUpperSamples
        {
            get
            {
                return (uint)GetUInt(false, nameof(PressureBorderUpperSamples));
            }

            set
            {
                SetUInt(value, false, nameof(PressureBorderUpperSamples));
            }
        }
        public float MinPressure
        {
            get
            {
                return GetFloat(false, nameof(MinPressure));
            }

            set
            {
                SetFloat(value, false, nameof(MinPressure));
            }
        }
        public float BurstPressure
        {
            get
            {
                return GetFloat(false, nameof(BurstPressure));
            }

            set
            {
                SetFloat(value, false, nameof(BurstPressure));
            }
        }
        public float HoldPressure
        {
            get
            {
                return GetFloat(false, nameof(HoldPressure));
            }

            set
            {
                SetFloat(value, false, nameof(HoldPressure));
            }
        }
        public float CustomPressureBorder1
        {
            get
            {
                return GetFloat(false, nameof(CustomPressureBorder1));
            }

            set
            {
                SetFloat(value, false, nameof(CustomPressureBorder1));
            }
        }
        /// <summary>
        /// Unlike the pressure borders, the current borders and the fuse value are unsigned
        /// integers, so fractional values cannot pass through this wrapper.
        /// </summary>
        public uint CurrentBorderLower
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentBorderLower));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentBorderLower));
            }
        }
        public uint CurrentBorderLowerSamples
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentBorderLowerSamples));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentBorderLowerSamples));
            }
        }
        public uint CurrentBorderUpper
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentBorderUpper));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentBorderUpper));
            }
        }
        public uint CurrentBorderUpperSamples
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentBorderUpperSamples));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentBorderUpperSamples));
            }
        }
        public uint CurrentFuse
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentFuse));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentFuse));
            }
        }
        public uint CurrentFuseSamples
        {
            get
            {
                return (uint)GetUInt(false, nameof(CurrentFuseSamples));
            }

            set
            {
                SetUInt(value, false, nameof(CurrentFuseSamples));
            }
        }
        /// <summary>
        /// Like the remaining uint properties, this one passes its own name as the key and casts
        /// the base result to uint.
        /// </summary>
        public uint PressureHistoryOffset
        {
            get
            {
                return (uint)GetUInt(false, nameof(PressureHistoryOffset));
            }

            set
            {
                SetUInt(value, false, nameof(PressureHistoryOffset));
            }
        }
        public uint ErrorSignalsInOperation
        {
            get
            {
                return (uint)GetUInt(false, nameof(ErrorSignalsInOperation));
            }

            set
            {
                SetUInt(value, false, nameof(ErrorSignalsInOperation));
            }
        }
        public uint ErrorSignalsNotInOperation
        {
            get
            {
                return (uint)GetUInt(false, nameof(ErrorSignalsNotInOperation));
            }

            set
            {
                SetUInt(value, false, nameof(ErrorSignalsNotInOperation));
            }
        }
        public uint PresampleDelay
        {
            get
            {
                return (uint)GetUInt(false, nameof(PresampleDelay));
            }

            set
            {
                SetUInt(value, false, nameof(PresampleDelay));
            }
        }
        public uint SleepTime
        {
            get
            {
                return (uint)GetUInt(false, nameof(SleepTime));
            }

            set
            {
                SetUInt(value, false, nameof(SleepTime));
            }
        }
        /// <summary>
        /// WhiteLedConfigurable and MaxPressureConfigurable are exposed as raw uint values, not
        /// bools, so callers see whatever number is stored.
        /// </summary>
        public uint WhiteLedConfigurable
        {
            get
            {
                return (uint)GetUInt(false, nameof(WhiteLedConfigurable));
            }

            set
            {
                SetUInt(value, false, nameof(WhiteLedConfigurable));
            }
        }
        public uint MaxPressureConfigurable
        {
            get
            {
                return (uint)GetUInt(false, nameof(MaxPressureConfigurable));
            }

            set
            {
                SetUInt(value, false, nameof(MaxPressureConfigurable));
            }
        }
        public uint PressureUnit
        {
            get
            {
                return (uint)GetUInt(false, nameof(PressureUnit));
            }

            set
            {
                SetUInt(value, false, nameof(PressureUnit));
            }
        }
        /// <summary>
        /// Written in a compact one-line form, but works exactly like the uint properties above.
        /// </summary>
        public uint WhiteLedDuration
        {
            get { return (uint)GetUInt(false, nameof(WhiteLedDuration)); }
            set { SetUInt(value, false, nameof(WhiteLedDuration)); }
        }
        /// <summary>
        /// This is the only bool property. It is also the only one that goes through GetInt/SetInt,
        /// storing 1 for true and 0 for false.
        /// </summary>
        public bool RemoteControl
        {
            // Any stored value above zero reads as true, so 1 or 7 give true and 0 or -1 give
            // false. If GetInt throws for any reason, the exception is discarded and false is
            // returned.
            get { try { return GetInt(false, nameof(RemoteControl)) > 0; } catch (Exception) { return false; } }
            // A failing SetInt is swallowed, so an assignment can have no effect without any
            // signal to the caller.
            set { try { SetInt(value ? 1 : 0, false, nameof(RemoteControl)); } catch (Exception) { } }
        }
    }
}
