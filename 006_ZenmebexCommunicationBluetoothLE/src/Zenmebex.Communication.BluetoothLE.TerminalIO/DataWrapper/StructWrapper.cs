using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    /// <summary>
    /// StructWrapper base class
    /// </summary>
    /// <typeparam name="T">the structure type</typeparam>
    public class StructWrapper<T> : INotifyPropertyChanged, IStructWrapper where T : struct
    {
        #region Public events

        /// <summary>
        /// PropertyChanged, raised when a property got changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Public events

        #region Private fields

        private T structure;

        /// <summary>
        /// Each local property information.
        /// </summary>
        private readonly Dictionary<string, StructureInformation> propertyInformation = new Dictionary<string, StructureInformation>();

        #endregion // Private fields
        #region Public properties

        public T Structure
        {
            get
            {
                return this.structure;
            }

            set
            {
                if (!StructureExtension.CheckStructure<T>(value))
                {
                    return;
                }

                var propertyNames = this.GetDifferentProperties(this.structure, value);
                this.structure = value;

                foreach (var property in propertyNames)
                {
                    var propertyInfo = this.GetType().GetRuntimeProperty(property);

                    if (propertyInfo != null)
                    {
                        if (typeof(IStructWrapper).GetTypeInfo().IsAssignableFrom(propertyInfo.PropertyType.GetTypeInfo()))
                        {
                            var param = this.structure.GetValue(property);
                            var wrapper = (IStructWrapper)propertyInfo.GetValue(this);

                            wrapper.SetStructure(param);
                        }

                        RaisePropertyChanged(property);
                    }
                }
            }
        }                
        #endregion  // Public properties

        #region Constructor

        public StructWrapper()
        {
            this.structure = StructureExtension.CreateAndInit<T>();

            var structInfo = StructureExtension.GetStructureInformation<T>(this.structure);

            foreach (var param in structInfo.Fields)
            {
                this.propertyInformation.Add(param.Name, param);
            }
        }

        #endregion // Constructor

        #region Private methods

        /// <summary>
        /// Gets the names of the changes properties
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns>
        /// The name of the different properties
        /// </returns>
        private List<string> GetDifferentProperties(T from, T to)
        {
            var list = new List<string>();

            foreach (var field in this.propertyInformation)
            {
                var isDifferent = false;

                if (!field.Value.IsStructure && field.Value.IsArray)
                {
                    var arrSrc = from.GetValue(field.Key) as byte[];
                    var arrDst = to.GetValue(field.Key) as byte[];

                    isDifferent = arrSrc.SequenceEqual(arrDst) == false;
                }
                else if (!field.Value.IsStructure && !field.Value.IsArray)
                {
                    isDifferent = ((byte)from.GetValue(field.Key)).Equals((byte)to.GetValue(field.Key)) == false;
                }
                else if (field.Value.IsStructure && !field.Value.IsArray)
                {
                    var valueFrom = from.GetValue(field.Key);
                    var valueTo = to.GetValue(field.Key);

                    var bytesFrom = StructureExtension.DynamicToByteArray(valueFrom, field.Value.Type);
                    var bytesTo = StructureExtension.DynamicToByteArray(valueTo, field.Value.Type);

                    isDifferent = (bytesFrom.SequenceEqual(bytesTo) == false);
                }
                else if (field.Value.IsStructure && field.Value.IsArray)
                {
                    var valueFrom = from.GetValue(field.Key) as Array;
                    var valueListSrc = new List<byte>();
                    foreach (var item in valueFrom)
                    {
                        valueListSrc.AddRange(StructureExtension.DynamicToByteArray(item, field.Value.Type.GetElementType()));
                    }

                    var valueTo = to.GetValue(field.Key) as Array;
                    var valueListDst = new List<byte>();
                    if (valueTo != null)
                    {
                        foreach (var item in valueTo)
                        {
                            valueListDst.AddRange(StructureExtension.DynamicToByteArray(item, field.Value.Type.GetElementType()));
                        }
                    }

                    isDifferent = (valueListSrc.SequenceEqual(valueListDst) == false);
                }

                if (isDifferent)
                {
                    list.Add(field.Key);
                }
            }

            return list;
        }
        #endregion // Private methods

        #region Protected methods

        /// <summary>
        /// Gets the caller member name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The property name</returns>
        protected string GetCallerMemberName([CallerMemberName] string propertyName = "")
        {
            return propertyName;
        }

        /// <summary>
        /// Raises the property changed event
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the float property value.
        /// </summary>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// The float value as float
        /// </returns>
        protected float GetFloat(bool reverse = false, [CallerMemberName] string propertyName = "")
        {   
            var value = (byte[])this.structure.GetValue(propertyName);
            value = reverse == true ? value.Reverse().ToArray() : value;

            return BitConverter.ToSingle(value, 0); 
        }

        /// <summary>
        /// Sets a float property value.
        /// </summary>
        /// <param name="value">The floating point value.</param>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <exception cref="FormatException">The float value exceeds the maximum or minimum float value</exception>
        protected void SetFloat(float value, bool reverse = false, [CallerMemberName] string propertyName = "")
        {
            if (!(value >= float.MinValue && value <= float.MaxValue))
            {
                throw new FormatException();
            }

            var data = BitConverter.GetBytes(value);
            data = reverse == true ? data.Reverse().ToArray() : data;

            this.structure = this.structure.SetValue(propertyName, data);

            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Gets the int property value.
        /// </summary>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The int value as long</returns>
        /// <exception cref="FormatException">Unknown or unsupportet field size</exception>
        protected long GetInt(bool reverse = false, [CallerMemberName] string propertyName = "")
        {   
            var value = this.structure.GetValue(propertyName);
            byte[] data;

            switch (this.propertyInformation[propertyName].ElementCount)
            {
                case 1:
                    return Convert.ToInt32(value);
                case 2:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToInt16(data, 0);
                case 4:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToInt32(data, 0);
                case 8:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToInt64(data, 0);
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Sets an int property value
        /// </summary>
        /// <param name="value">The int value as long value</param>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <exception cref="FormatException">
        /// int value exceeds the maximum or minimum long value
        /// or
        /// Unknown or unsupporten field size
        /// </exception>
        protected void SetInt(long value, bool reverse = false, [CallerMemberName] string propertyName = "")
        {   
            // First check value boundaries
            // beginn with byte (uint8_t) data type
            byte[] buf;
            object data = null;

            switch (this.propertyInformation[propertyName].ElementCount)
            {
                case 1:
                    if( value >= byte.MinValue & value <= byte.MaxValue)
                    {
                        data = (byte)value;
                    }
                    break;
                case 2:
                    if (value >= Int16.MinValue && value <= Int16.MaxValue)
                    {
                        buf = BitConverter.GetBytes((Int16)value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                case 4:
                    if (value >= Int32.MinValue && value <= Int32.MaxValue)
                    {
                        buf = BitConverter.GetBytes((Int32)value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                case 8:
                    if (value >= long.MinValue && value <= long.MaxValue)
                    {
                        buf = BitConverter.GetBytes(value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                default:
                    throw new FormatException();
            }
                
            if (data == null)
            {
                throw new FormatException();
            }
                
            this.structure = this.structure.SetValue(propertyName, data);

            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Gets the unsigned int property value.
        /// </summary>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The unsigned int value as ulong</returns>
        /// <exception cref="FormatException">Unknown or unsupportet field size</exception>
        protected UInt64 GetUInt(bool reverse = false, [CallerMemberName] string propertyName = "")
        {
            var value = this.structure.GetValue(propertyName);
            byte[] data;

            switch (this.propertyInformation[propertyName].ElementCount)
            {
                case 1:
                    return Convert.ToUInt32(value);
                case 2:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToUInt16(data, 0);
                case 4:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToUInt32(data, 0);
                case 8:
                    data = (byte[])value;
                    data = reverse == true ? data.Reverse().ToArray() : data;
                    return BitConverter.ToUInt64(data, 0);
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Sets an unsigned int property value.
        /// </summary>
        /// <param name="value">The unsigned int value as ulong.</param>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <exception cref="FormatException">
        /// int value exceeds the maximum or minimum ulong value
        /// or
        /// Unknown or unsupporten field size
        /// </exception>
        protected void SetUInt(UInt64 value, bool reverse = false, [CallerMemberName] string propertyName = "")
        {   
            // First check value boundaries
            // beginn with byte (uint8_t) data type
            byte[] buf;
            object data = null;

            switch (this.propertyInformation[propertyName].ElementCount)
            {
                case 1:
                    if (value >= 0x00 & value <= byte.MaxValue)
                    {
                        data = (byte)value;
                    }
                    break;
                case 2:
                    if (value >= 0x00 && value <= UInt16.MaxValue)
                    {
                        buf = BitConverter.GetBytes((UInt16)value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                case 4:
                    if (value >= 0x00 && value <= UInt32.MaxValue)
                    {
                        buf = BitConverter.GetBytes((UInt32)value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                case 8:
                    if (value >= 0x00 && value <= UInt64.MaxValue)
                    {
                        buf = BitConverter.GetBytes(value);
                        buf = reverse == true ? buf.Reverse().ToArray() : buf;

                        data = buf;
                    }
                    break;
                default:
                    throw new FormatException();
            }

            if (data == null)
            {
                throw new FormatException();
            }

            this.structure = this.structure.SetValue(propertyName, data);

            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The struct value a string value</returns>
        /// <exception cref="ArgumentOutOfRangeException">Only Ascii encoding supported</exception>
        protected string GetString(EncodingType encoding = EncodingType.ASCII, [CallerMemberName] string propertyName = "")
        {
            var data = this.Structure.GetValue(propertyName) as byte[];

            byte[] unicode;

            if (encoding == EncodingType.ASCII)
            {
                unicode = EncodingHelper.AsciiToUnicode(data);
            }
            else
            {
                throw new ArgumentOutOfRangeException("Only Ascii encoding supported"); 
            }

            return Encoding.Unicode.GetString(unicode, 0, unicode.Length);
        }

        /// <summary>
        /// Sets the string property value
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <exception cref="ArgumentOutOfRangeException">Only Ascii encoding supported</exception>
        /// <exception cref="ArgumentException">the length of the appended string does not fit to the string in this structure</exception>
        protected void SetString(string value, EncodingType encoding = EncodingType.ASCII, [CallerMemberName] string propertyName = "")
        {
            var unicode = Encoding.Unicode.GetBytes(value);

            byte[] ascii;

            if (encoding == EncodingType.ASCII)
            {
                ascii = EncodingHelper.UnicodeToAscii(unicode);
            }
            else
            {
                throw new ArgumentOutOfRangeException("Only Ascii encoding supported");
            }

            var refSize = (this.Structure.GetValue(propertyName) as byte[]).Length;

            if (ascii.Length != refSize)
            {
                throw new ArgumentException("the length of the appended string does not fit to the string in this structure");
            }

            this.structure = this.structure.SetValue(propertyName, ascii);

            this.RaisePropertyChanged(propertyName);
        }
        #endregion // Protected methods

#region IStructWrapper implementation

        public void SetStructure(object structure)
        {
            this.Structure = (T)structure;
        }
#endregion // IStructWrapper implementation
    }
}
