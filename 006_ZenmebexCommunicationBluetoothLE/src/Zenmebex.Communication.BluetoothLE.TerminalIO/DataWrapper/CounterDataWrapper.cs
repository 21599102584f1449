/*
 * Two wrappers over the counter structures: CounterDataWrapper nests three CounterStatisticWrapper
 * children for its Total, Delta and Project fields plus one plain counter, and
 * CounterStatisticWrapper maps six unsigned counters. A child is created on first access, and a
 * handler copies the child's whole structure back into the matching parent field whenever one of
 * the child's properties changes. Assigning the parent's Structure in turn pushes each changed
 * nested field down through SetStructure, so parent and children stay in step whichever side is
 * written.
 */
using System;

using Zenmebex.Communication.BluetoothLE.TerminalIO;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class CounterDataWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.CounterData>
    {
        public CounterDataWrapper() : base()
        {

        }

        #region Fields

        /// <summary>
        /// Null until the matching property is first read, including the read the parent's
        /// Structure setter makes through reflection, which creates the child on demand.
        /// </summary>
        private CounterStatisticWrapper total;
        private CounterStatisticWrapper delta;
        private CounterStatisticWrapper project;

        #endregion // Fields

        #region Properties

        public CounterStatisticWrapper Total
        {
            get
            {
                if (this.total == null)
                {
                    this.total = new CounterStatisticWrapper();

                    // GetCallerMemberName inside this lambda yields the enclosing property name,
                    // Total, which is also the struct field written. Assigning Structure raises
                    // the parent's PropertyChanged for Total and calls SetStructure back on this
                    // child with the same value, which finds no differing field and so does not
                    // recurse.
                    this.total.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.Total.Structure);
                    };
                }

                return this.total;
            }
        }

        public CounterStatisticWrapper Delta
        {
            get
            {
                if (this.delta == null)
                {
                    this.delta = new CounterStatisticWrapper();

                    this.delta.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.Delta.Structure);
                    };
                }

                return this.delta;
            }
        }

        public CounterStatisticWrapper Project
        {
            get
            {
                if (this.project == null)
                {
                    this.project = new CounterStatisticWrapper();

                    this.project.PropertyChanged += (sender, e) =>
                    {
                        this.Structure = this.Structure.SetValue(GetCallerMemberName(), this.Project.Structure);
                    };
                }

                return this.project;
            }
        }

        /// <summary>
        /// uint LastInternetConnection
        /// </summary>
        public UInt32 LastInternetConnection
        {
            get
            {
                // Plain unsigned field; the setter throws FormatException when the value does not
                // fit the field's byte width, e.g. 300 written to a one-byte field.
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

        #endregion // Properties
    }

    public class CounterStatisticWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.CounterStatistic>
    {
        public CounterStatisticWrapper() : base()
        {

        }

        #region Properties

        /// <summary>
        /// uint Crimpcount
        /// </summary>
        public UInt32 Crimpcount
        {
            get
            {
                // Each of the six counters resolves its field through the caller name, so each
                // property name must equal its struct field name.
                return (UInt32)this.GetUInt();
            }
            set
            {
                this.SetUInt(value);
            }
        }

        /// <summary>
        /// uint ErrorRunningMotorCount
        /// </summary>
        public UInt32 ErrorRunningMotorCount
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

        /// <summary>
        /// uint ErrorNotRunningMotorCount
        /// </summary>
        public UInt32 ErrorNotRunningMotorCount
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

        /// <summary>
        /// uint ErrorBurstPressureCount
        /// </summary>
        public UInt32 ErrorBurstPressureCount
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

        /// <summary>
        /// uint Samples
        /// </summary>
        public UInt32 Samples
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

        /// <summary>
        /// uint Energy
        /// </summary>
        public UInt32 Energy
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
