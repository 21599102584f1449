/*
 * Lets a listener receive activity results through an event.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    public interface IActivityListener
    {
        event EventHandler<ActivityResult> OnActivityResultReceived;
    }
}
