/*
 * Describes the byte layout of one type or field as a tree. ElementSize is the bytes per element,
 * ElementCount is the number of elements, and Fields holds the child layouts in packing order.
 * Clone copies the tree deeply so that cached layouts can be handed out and changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class StructureInformation
    {
        public StructureInformation(Type type)
        {
            Type = type;
            Fields = new List<StructureInformation>();
        }

        public string Name { get; set; }
        public Type Type { get; set; }
        public int ElementSize { get; set; }
        public int ElementCount { get; set; }
        public bool IsStructure { get; set; }
        public bool IsArray { get; set; }
        public FieldInfo FieldInfo { get; set; }
        public List<StructureInformation> Fields { get; }

        /// <summary>
        /// Name is copied for child nodes but not for the root node. FieldInfo references are
        /// shared rather than copied.
        /// </summary>
        public StructureInformation Clone()
        {
            StructureInformation clone = new StructureInformation(this.Type)
            {
                ElementSize = this.ElementSize,
                ElementCount = this.ElementCount,
                IsStructure = this.IsStructure,
                IsArray = this.IsArray,
                FieldInfo = this.FieldInfo
            };
            foreach (var field in this.Fields)
            {
                var cloneField = field.Clone();
                cloneField.Name = field.Name;
                clone.Fields.Add(cloneField);
            }

            return clone;
        }
    }
}
