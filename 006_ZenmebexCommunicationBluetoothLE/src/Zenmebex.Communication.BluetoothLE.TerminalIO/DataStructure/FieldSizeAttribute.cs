/*
 * Attribute holding an integer size, set once in the constructor and read through Size; the value
 * is not checked.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public class FieldSizeAttribute : Attribute
    {
        private readonly int size;

        public FieldSizeAttribute(int size)
        {
            this.size = size;
        }

        public int Size
        {
            get
            {
                return this.size;
            }
        }
    }
}
