/*
 * Keeps callback lists for characteristics, keyed by each characteristic's uuid string. Add
 * creates an entry the first time a uuid appears and appends the callback. Remove drops the uuid
 * together with all its callbacks. The two query methods return array snapshots, so callers can
 * iterate them while entries change. The nested CharacteristicSubscription pairs one
 * characteristic object with its callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE
{
    public partial class CharacteristicSubscriptions
    {
        readonly Dictionary<string, CharacteristicSubscription> _Subscriptions = new Dictionary<string, CharacteristicSubscription>();

        Dictionary<string, CharacteristicSubscription> Subscriptions { get { return _Subscriptions; } }

        public void Add(IBluetoothLECharacteristic characteristic, Action<byte[]> callback)
        {
            var uuid = characteristic.Uuid;

            if (!Subscriptions.ContainsKey(uuid))
            {
                // The entry keeps the characteristic object from the first Add for this uuid;
                // later Adds with another object carrying the same uuid only append callbacks.
                Subscriptions.Add(uuid, new CharacteristicSubscription(characteristic));
            }

            // Duplicates are not filtered: adding the same callback twice stores it twice, and
            // GetCallbacks returns it twice.
            Subscriptions[uuid].AddCallback(callback);
        }

        public void Remove(IBluetoothLECharacteristic characteristic)
        {
            var uuid = characteristic.Uuid;

            // An unknown uuid is ignored without error, and no single callback can be removed on
            // its own.
            Subscriptions.Remove(uuid);
        }

        public IEnumerable<Action<byte[]>> GetCallbacks(IBluetoothLECharacteristic characteristic)
        {
            var uuid = characteristic.Uuid;

            if (!Subscriptions.ContainsKey(uuid))
            {
                // Returns an empty array rather than null, so callers can loop over the result
                // without a check.
                return new Action<byte[]>[0];
            }

            return Subscriptions[uuid].Callbacks.ToArray();
        }

        public IEnumerable<IBluetoothLECharacteristic> GetSubscribedCharacteristics()
        {
            return Subscriptions.Values.Select(s => s.Characteristic).ToArray();
        }

        public void Clear()
        {
            Subscriptions.Clear();
        }

        private sealed partial class CharacteristicSubscription
        {
            private List<Action<byte[]>> _Callbacks = new List<Action<byte[]>>();
            private IBluetoothLECharacteristic _Characteristic;

            /// <summary>
            /// Chains to the one-argument constructor to set the characteristic, then seeds the
            /// list with the first callback.
            /// </summary>
            public CharacteristicSubscription(IBluetoothLECharacteristic device, Action<byte[]> callback)
                : this(device)
            {
                _Callbacks.Add(callback);
            }

            public CharacteristicSubscription(IBluetoothLECharacteristic device)
            {
                Characteristic = device;
            }
        }

        private sealed partial class CharacteristicSubscription
        {
            public IBluetoothLECharacteristic Characteristic { get { return _Characteristic; } set { _Characteristic = value; } }

            public IEnumerable<Action<byte[]>> Callbacks { get { return _Callbacks; } }

            public void AddCallback(Action<byte[]> callback)
            {
                _Callbacks.Add(callback);
            }
        }
    }
}
