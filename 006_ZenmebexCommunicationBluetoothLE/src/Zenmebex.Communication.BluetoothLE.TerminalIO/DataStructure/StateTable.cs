/*
 * Defines a table of 15 states, each with 32 events made of 10 action bytes and one newState byte,
 * so 11 bytes per event, 352 per state and 5280 declared bytes in all.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct StateTable
    {
        [FieldSize(15)]
        [Structure]
        public StateTableState[] States;
    }

    public struct StateTableEvent
    {
        [FieldSize(10)]
        public byte[] Actions;
        public byte newState;
    }

    public struct StateTableState
    {
        [FieldSize(32)]
        [Structure]
        public StateTableEvent[] Events;
    }
}
