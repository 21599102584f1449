/*
 * Exception for characteristic updates, with an optional message passed on to Exception.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE
{
    public class CharacteristicUpdatedException : Exception
    {
        public CharacteristicUpdatedException()
        {
        }

        public CharacteristicUpdatedException(string message)
            : base(message)
        {

        }
    }
}
