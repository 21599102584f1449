/*
 * Holds one of two outcomes: Success true with a usable IGatt, or Success false with a list of
 * error strings.
 */
using System.Collections.Generic;

namespace Zenmebex.Communication.BluetoothLE
{
    public class GattConnectionResult
    {
        readonly bool _success;
        readonly IGatt _gatt;
        readonly IEnumerable<string> _errors;

        /// <summary>
        /// Errors stays null on this path, not empty.
        /// </summary>
        public GattConnectionResult(IGatt gatt)
        {
            _success = true;
            _gatt = gatt;
        }

        /// <summary>
        /// Success stays false and Gatt stays null here, so check Success before using Gatt.
        /// </summary>
        public GattConnectionResult(IEnumerable<string> errors)
        {
            _errors = errors;
        }

        public bool Success { get { return _success; } }
        public IGatt Gatt { get { return _gatt; } }
        public IEnumerable<string> Errors { get { return _errors; } }
    }
}
