/*
 * Holds a fixed description of a Bluetooth LE service: its id, uuid text, characteristics and
 * wrapped native object, all set once by the constructor, and finds a characteristic by uuid.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLEService : IBluetoothLEService
    {
        private readonly Guid _Id;
        private readonly string _Uuid;
        private readonly IEnumerable<IBluetoothLECharacteristic> _Characteristics;
        private readonly object _NativeService;

        public BluetoothLEService(Guid id, string uuid, IEnumerable<IBluetoothLECharacteristic> characteristics, object nativeService)
        {
            _Id = id;
            _Uuid = uuid;
            _Characteristics = characteristics;
            _NativeService = nativeService;
        }

        public Guid Id { get { return _Id; } }

        public string Uuid { get { return _Uuid; } }

        public IEnumerable<IBluetoothLECharacteristic> Characteristics { get { return _Characteristics; } }

        public object NativeService { get { return _NativeService; } }

        public IBluetoothLECharacteristic GetCharacteristic(string uuid)
        {
            // Compares uuids with case-sensitive string equality and returns null if none match.
            // SingleOrDefault throws InvalidOperationException if two characteristics share the
            // uuid.
            return Characteristics.SingleOrDefault(c => c.Uuid == uuid);
        }
    }
}
