/*
 * Wraps a UserProfile structure and keeps extra per-profile state in its own fields. The nested
 * Information and Parameter wrappers are created on first access and subscribed to. Any property
 * change inside them copies that wrapper's Structure back into the matching field of this
 * wrapper's Structure through SetValue. Selection, tap, index, editability and limit values are
 * held only in fields, not in the structure. Clone copies the structure and those fields into a
 * new instance, leaving the nested wrappers to be created again on demand.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Misc;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Model;
using System;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class UserProfileWrapper : StructWrapper<UserProfile>
    {
        private UserProfileInformationWrapper _information;
        private UserProfileParameterWrapper _parameter;
        private bool _isSelected;
        private bool _isTapped;
        /// <summary>
        /// Public field behind IndexOnDevice. Assigning it directly skips the Index update and
        /// change notification that the property setter performs.
        /// </summary>
        public uint _indexOnDevice;
        private uint _index;
        private bool _isTemporary;
        private bool _isEditable;
        private UserProfileParameterWrapper _minValues;
        private UserProfileParameterWrapper _maxValues;

        public UserProfileWrapper() : base()
        {

        }

        public uint Ident
        {
            get
            {
                return (uint)GetUInt(false, nameof(Ident));
            }
            set
            {
                SetUInt(value, false, nameof(Ident));
            }
        }
        /// <summary>
        /// Created on first access as a new wrapper, not filled from the current Structure. The
        /// PropertyChanged subscription is what carries edits made through Information back into
        /// this wrapper's Structure.
        /// </summary>
        public UserProfileInformationWrapper Information
        {
            get
            {
                if (_information == null)
                {
                    _information = new UserProfileInformationWrapper();
                    _information.PropertyChanged += _information_PropertyChanged;
                }
                return _information;
            }
        }
        public UserProfileParameterWrapper Parameter
        {
            get
            {
                if (_parameter == null)
                {
                    _parameter = new UserProfileParameterWrapper();
                    _parameter.PropertyChanged += _parameter_PropertyChanged;
                }
                return _parameter;
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged();
            }
        }
        public bool IsTapped
        {
            get { return _isTapped; }
            set
            {
                _isTapped = value;
                RaisePropertyChanged();
            }
        }
        public uint IndexOnDevice
        {
            get { return _indexOnDevice; }
            // Index is kept one above the device index, so IndexOnDevice 0 gives Index 1 and 4
            // gives 5. At uint.MaxValue the addition wraps to 0 in the default unchecked context.
            // One notification is raised after both values are set.
            set { _indexOnDevice = value; Index = _indexOnDevice + 1; RaisePropertyChanged(); }
        }
        public uint Index
        {
            get
            {
                return _index;
            }

            private set
            {
                _index = value;
            }
        }
        /// <summary>
        /// IsTemporary, IsEditable, MinValues and MaxValues raise no change notification when set,
        /// unlike IsSelected and IsTapped.
        /// </summary>
        public bool IsTemporary
        {
            get
            {
                return _isTemporary;
            }

            set
            {
                _isTemporary = value;
            }
        }
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }

            set
            {
                _isEditable = value;
            }
        }
        public UserProfileParameterWrapper MinValues
        {
            get
            {
                return _minValues;
            }

            set
            {
                _minValues = value;
            }
        }
        public UserProfileParameterWrapper MaxValues
        {
            get
            {
                return _maxValues;
            }

            set
            {
                _maxValues = value;
            }
        }
        /// <summary>
        /// Index is assigned after IndexOnDevice, so the copy keeps this.Index even if it differs
        /// from IndexOnDevice + 1. MinValues and MaxValues are copied by reference, so the clone
        /// and the original share the same limit wrappers and see each other's edits. Information
        /// and Parameter are not copied; the clone creates its own on first access.
        /// </summary>
        public UserProfileWrapper Clone()
        {
            return new UserProfileWrapper()
            {
                Structure = this.Structure,
                IsSelected = this.IsSelected,
                IsTapped = this.IsTapped,
                IndexOnDevice = this.IndexOnDevice,
                Index = this.Index,
                IsTemporary = this.IsTemporary,
                IsEditable = this.IsEditable,
                MinValues = this.MinValues,
                MaxValues = this.MaxValues
            };
        }

        private void _information_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The whole Information structure is written back whichever of its properties changed,
            // and the result of SetValue replaces Structure. The event arguments are not used.
            Structure = Structure.SetValue(nameof(UserProfile.Information), Information.Structure);
        }
        private void _parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors the Information handler for the Parameter field of the structure.
            Structure = Structure.SetValue(nameof(UserProfile.Parameter), Parameter.Structure);
        }
    }
}
