/*
 * Converts between byte arrays and structs whose fields are single bytes, fixed-length byte
 * arrays, or nested structures, either single or in fixed-length arrays, using reflection. A
 * layout tree of StructureInformation nodes is built once per type, cached in a static dictionary
 * that every call shares, and handed out as clones. ToStructure walks that layout and consumes
 * bytes from the front of the input. ToByteArray validates the value first, then walks the same
 * layout and appends bytes. Fields are packed with no padding, in the order GetRuntimeFields
 * returns them.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public static class StructureExtension
    {
        /// <summary>
        /// Layout cache keyed by type. Entries are stored and returned as clones, so callers that
        /// overwrite Type, ElementCount or Name on a returned node never change the cached entry.
        /// </summary>
        private static Dictionary<Type, StructureInformation> structureInformation = new Dictionary<Type, StructureInformation>();

        /// <summary>
        /// Ignores the incoming values and parses a zero-filled buffer of the layout's total size.
        /// Every byte array and nested array therefore comes back allocated at its declared length,
        /// so the result passes CheckStructure. For example, a byte plus a byte[4] gives a 5-byte
        /// buffer and a struct with a zero byte and four zero bytes.
        /// </summary>
        public static T Init<T>(this T structure) where T : struct
        {
            // get the buffer size from the structures byte array
            var info = structure.GetStructureInformation();
            var structureSize = info.ElementSize;
            var data = new byte[structureSize];

            return data.ToStructure<T>();
        }

        /// <summary>
        /// A byte field is 1 byte with a count of 1. A byte[] needs FieldSizeAttribute and gets
        /// element size 1 with count Size. A field with StructureAttribute takes the nested type's
        /// layout. Any other field, or a structure array without FieldSizeAttribute, throws
        /// FormatException.
        /// </summary>
        private static StructureInformation getStructureInformationForByteArrays<T>(T structure, FieldInfo fieldInformation)
        {
            StructureInformation fieldInfo = new StructureInformation(fieldInformation.FieldType);

            var fieldSize = fieldInformation.GetCustomAttribute<FieldSizeAttribute>();
            var structureAttribute = fieldInformation.GetCustomAttribute<StructureAttribute>();

            if (fieldInfo.Type == typeof(byte))
            {
                fieldInfo.ElementSize = 1;
                fieldInfo.ElementCount = 1;
                fieldInfo.IsArray = false;
                fieldInfo.IsStructure = false;
            }
            else if ((fieldInfo.Type == typeof(byte[])) && (fieldSize != null))
            {
                var baseType = fieldInformation.FieldType.GetElementType();
                fieldInfo.Type = baseType;
                fieldInfo.ElementSize = 1;
                fieldInfo.ElementCount = fieldSize.Size;
                fieldInfo.IsArray = true;
                fieldInfo.IsStructure = false;
            }
            else if (structureAttribute != null)
            {
                if (fieldInformation.FieldType.IsArray)
                {
                    if (fieldSize == null)
                    {
                        throw new FormatException();
                    }

                    // For a structure array, ElementSize stays the size of one element and
                    // ElementCount becomes the attribute's Size, so a 4-byte nested struct with
                    // FieldSize(3) takes 12 bytes. IsStructure stays true from the nested layout.
                    var baseType = fieldInformation.FieldType.GetElementType();

                    fieldInfo = getStructureInformationForByteArrays(Activator.CreateInstance(baseType), baseType);
                    fieldInfo.Type = baseType;
                    fieldInfo.ElementCount = fieldSize.Size;
                    fieldInfo.IsArray = true;
                }
                else
                {
                    fieldInfo = getStructureInformationForByteArrays(fieldInformation.GetValue(structure), fieldInfo.Type);
                }
            }
            else
            {
                throw new FormatException();
            }

            // Set after the branches because the nested branches replace fieldInfo with a clone of
            // the nested type's layout, which has no Name set and a null FieldInfo.
            fieldInfo.Name = fieldInformation.Name;
            fieldInfo.FieldInfo = fieldInformation;

            return fieldInfo;
        }

        /// <summary>
        /// The structure argument is only passed down and never shapes the result, so one cached
        /// entry per type is enough. ElementSize is the packed sum of all fields: a byte, a byte[4]
        /// and a nested 3-byte struct total 1 + 4 + 3 = 8.
        /// </summary>
        private static StructureInformation getStructureInformationForByteArrays(object structure, Type baseClassType)
        {
            if (structureInformation.ContainsKey(baseClassType))
            {
                return structureInformation[baseClassType].Clone();
            }

            StructureInformation structureElementsInfo = new StructureInformation(baseClassType);
            var fields = baseClassType.GetRuntimeFields();

            foreach (FieldInfo fieldInfo in fields)
            {
                var fieldInformation = getStructureInformationForByteArrays(structure, fieldInfo);

                structureElementsInfo.Fields.Add(fieldInformation);

                structureElementsInfo.ElementSize += fieldInformation.ElementSize * fieldInformation.ElementCount;
            }

            structureElementsInfo.ElementCount = 1;
            structureElementsInfo.IsArray = false;
            structureElementsInfo.IsStructure = true;

            structureInformation.Add(baseClassType, structureElementsInfo.Clone());

            return structureElementsInfo;
        }

        public static StructureInformation GetStructureInformation<T>(this T structure) where T : struct
        {
            var structureElementsInfo = getStructureInformationForByteArrays(structure, typeof(T));
            return structureElementsInfo;
        }

        /// <summary>
        /// Every array field, down through nested structures, must be non-null and exactly its
        /// declared length, while single bytes always pass. The loop stops at the first failing
        /// field. A default struct fails because its arrays are null.
        /// </summary>
        private static bool checkData(object structure, Type structureType)
        {
            var structureElementsInfo = getStructureInformationForByteArrays(structure, structureType);

            var result = true;

            foreach (StructureInformation fieldInfo in structureElementsInfo.Fields)
            {
                if (!fieldInfo.IsStructure && !fieldInfo.IsArray)
                {
                    result &= true;
                }
                else if (!fieldInfo.IsStructure && fieldInfo.IsArray)
                {
                    var data = GetValue(structure, fieldInfo.FieldInfo) as byte[];
                    result &= (data != null) && data.Length == fieldInfo.ElementCount;
                }
                else if (fieldInfo.IsStructure && !fieldInfo.IsArray)
                {
                    var data = GetValue(structure, fieldInfo.FieldInfo);
                    result &= checkData(data, fieldInfo.Type);
                }
                else if (fieldInfo.IsStructure && fieldInfo.IsArray)
                {
                    var data = GetValue(structure, fieldInfo.FieldInfo) as Array;
                    result &= (data != null) && (data.Length == fieldInfo.ElementCount);
                    if (data != null)
                    {
                        foreach (var d in data)
                        {
                            result &= checkData(d, fieldInfo.Type);
                        }
                    }
                }

                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        public static bool CheckStructure<T>(this T structure) where T : struct
        {
            return checkData(structure, typeof(T));
        }

        /// <summary>
        /// With exact set, data.Length must equal the layout size. Otherwise it must be at least
        /// that size, and trailing bytes are ignored. Any other length throws FormatException. Each
        /// field reads from index 0 of dataList: for layout byte + byte[4] and data {1,2,3,4,5},
        /// the byte gets 1 and the array gets {2,3,4,5}.
        /// </summary>
        private static Object ToStructure(byte[] data, Type structureType, bool exact)
        {
            var structure = Activator.CreateInstance(structureType);
            var dataList = new List<byte>(data);

            var structureElementsInfo = getStructureInformationForByteArrays(structure, structureType);

            if (((structureElementsInfo.ElementSize == data.Length) && exact) || ((structureElementsInfo.ElementSize <= data.Length) && (!exact)))
            {
                foreach (StructureInformation field in structureElementsInfo.Fields)
                {
                    if (!field.IsStructure && (!field.IsArray))
                    {
                        structure = SetValue(structure, field.FieldInfo, (dataList.First()));
                    }

                    if (!field.IsStructure && (field.IsArray))
                    {
                        structure = SetValue(structure, field.FieldInfo, dataList.GetRange(0, field.ElementSize * field.ElementCount).ToArray());
                    }

                    if (field.IsStructure)
                    {
                        if (field.IsArray)
                        {
                            var dataArray = Array.CreateInstance(field.Type, field.ElementCount);

                            for (int i = 0; i < dataArray.Length; i++)
                            {
                                // Each element gets a slice of exactly ElementSize bytes starting
                                // at i*ElementSize, so the recursive call passes its length check
                                // even when exact is set.
                                byte[] rangeData = dataList.GetRange(i * field.ElementSize, field.ElementSize).ToArray();
                                dataArray.SetValue(ToStructure(rangeData, field.Type, exact), i);
                            }

                            structure = SetValue(structure, field.FieldInfo, dataArray);
                        }
                        else
                        {
                            var rangeData = dataList.GetRange(0, field.ElementSize).ToArray();
                            structure = SetValue(structure, field.FieldInfo, (ToStructure(rangeData, field.Type, exact)));
                        }
                    }

                    // Removing ElementSize*ElementCount bytes moves past the whole field,
                    // including every element of a structure array, so the next field starts at
                    // index 0.
                    dataList.RemoveRange(0, field.ElementSize * field.ElementCount);
                }
            }
            else
            {
                throw new FormatException();
            }

            return structure;
        }

        public static T ToStructure<T>(this byte[] data, bool exact = true) where T : struct
        {
            return (T)ToStructure(data, typeof(T), exact);
        }

        /// <summary>
        /// Any value that checkData rejects throws FormatException, so a null or wrongly sized
        /// array is never written. Bytes are appended in the order ToStructure reads them, and
        /// nested values recurse through this method and are checked again.
        /// </summary>
        public static byte[] DynamicToByteArray(object structure, Type structureType)
        {
            var byteData = new List<byte>();

            if (!checkData(structure, structureType))
            {
                throw new FormatException();
            }

            var structureElementsInfo = getStructureInformationForByteArrays(structure, structureType);

            foreach (StructureInformation fieldInfo in structureElementsInfo.Fields)
            {
                if (!fieldInfo.IsStructure && (!fieldInfo.IsArray))
                {
                    byteData.Add((byte)GetValue(structure, fieldInfo.FieldInfo));
                }

                if (!fieldInfo.IsStructure && (fieldInfo.IsArray))
                {
                    byteData.AddRange((byte[])GetValue(structure, fieldInfo.FieldInfo));
                }

                if (fieldInfo.IsStructure)
                {
                    if (fieldInfo.IsArray)
                    {
                        foreach (var fieldData in (Array)GetValue(structure, fieldInfo.FieldInfo))
                        {
                            byteData.AddRange(DynamicToByteArray(fieldData, fieldInfo.Type));
                        }
                    }
                    else
                    {
                        var fieldData = GetValue(structure, fieldInfo.FieldInfo);
                        byteData.AddRange(DynamicToByteArray(fieldData, fieldInfo.Type));
                    }
                }
            }

            return byteData.ToArray();
        }

        public static byte[] ToByteArray<T>(this T structure) where T : struct
        {
            return DynamicToByteArray(structure, typeof(T));
        }

        private static Object GetValue(Object structure, FieldInfo fieldInfo)
        {
            return fieldInfo.GetValue(structure);
        }

        /// <summary>
        /// The name must match a field of T exactly, because GetRuntimeField returns null for an
        /// unknown name.
        /// </summary>
        public static Object GetValue<T>(this T structure, string fieldname) where T : struct
        {
            FieldInfo fieldInfo = typeof(T).GetRuntimeField(fieldname);
            return GetValue(structure, fieldInfo);
        }

        /// <summary>
        /// Arrays must have the field's element type and exactly ElementCount elements. Other
        /// values must match the field type exactly, so a boxed int is refused for a byte field.
        /// Null or a mismatch throws FormatException. Writing through the boxed oStruct changes the
        /// box, which is then unboxed and returned.
        /// </summary>
        private static T SetValue<T>(T structure, FieldInfo fieldInfo, object value)
        {
            var oStruct = structure as object;
            var currentType = getStructureInformationForByteArrays(structure, fieldInfo);

            var compatible = value != null;
            if (compatible)
            {
                if (currentType.IsArray)
                {
                    compatible &= (currentType.Type == value.GetType().GetElementType()) && ((value as Array).Length == currentType.ElementCount);
                }
                else
                {
                    compatible &= (currentType.Type == value.GetType());
                }
            }

            if (!compatible)
            {
                throw new FormatException();
            }

            fieldInfo.SetValue(oStruct, value);
            return (T)oStruct;
        }

        /// <summary>
        /// Returns a changed copy. Because T is a value type, the caller's variable keeps its old
        /// values unless the result is assigned back.
        /// </summary>
        public static T SetValue<T>(this T structure, string fieldname, Object value) where T : struct
        {
            FieldInfo fieldInfo = typeof(T).GetRuntimeField(fieldname);
            return SetValue(structure, fieldInfo, value);
        }

        /// <summary>
        /// Starts from default(T), whose arrays are null, and Init swaps it for a zero-filled
        /// instance with allocated arrays.
        /// </summary>
        public static T CreateAndInit<T>() where T : struct
        {
            return Activator.CreateInstance<T>().Init();
        }
    }
}
