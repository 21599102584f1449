/*
 * Stores the id, uuid, value and native object passed to the constructor in readonly fields and
 * exposes each through a get-only property, so none can be reassigned after construction.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLEDescriptor : IBluetoothLEDescriptor
    {
        private readonly Guid _id;
        private readonly string _uuid;
        private readonly byte[] _value;
        private readonly object _nativeDescriptor;

        public BluetoothLEDescriptor(Guid id, string uuid, byte[] value, object nativeDescriptor)
        {
            _id = id;
            _uuid = uuid;
            _value = value;
            _nativeDescriptor = nativeDescriptor;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public string Uuid
        {
            get { return _uuid; }
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so a caller that changes its
        /// elements changes what later reads of Value see.
        /// </summary>
        public byte[] Value
        {
            get { return _value; }
        }

        public object NativeDescriptor
        {
            get { return _nativeDescriptor; }
        }
    }
}
