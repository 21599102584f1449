/*
 * Marker attribute with no members or data.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public class StructureAttribute : Attribute
    {
        public StructureAttribute()
        {
        }
    }
}
