/*
 * Event arguments that pair a success flag with the discovered services. The class does not derive
 * from EventArgs.
 */
using System.Collections.Generic;

namespace Zenmebex.Communication.BluetoothLE
{
    public class ServicesDiscoveredEventArgs
    {
        readonly bool _success;
        readonly IEnumerable<IBluetoothLEService> _services;
        /// <summary>
        /// Both values are stored as given, with no checks, so Services can be null.
        /// </summary>
        public ServicesDiscoveredEventArgs(bool success, IEnumerable<IBluetoothLEService> services)
        {
            _success = success;
            _services = services;
        }

        public bool Success { get { return _success; } }
        public IEnumerable<IBluetoothLEService> Services { get { return _services; } }
    }
}
