/*
 * Turns an object graph into a compact binary byte stream by reflection and rebuilds it,
 * optionally XOR-scrambling the bytes with a two-part key. The static entry points create a
 * Binarizer, then WriteData and ReadData recurse on the declared type. Primitives, strings and
 * DateTime go through WritePod and ReadPod. Arrays, Dictionary<,>, List<> and all other types get
 * a one-byte null flag followed by their contents. The stream holds no type or field names, so
 * reading must use the same type that was written. The file variants wrap the byte variants with
 * file I/O.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace GameUtils
{
    public class Binarizer
    {
        private byte m_excludeTag;

        public Binarizer(byte excludeTag = 0)
        {
            m_excludeTag = excludeTag;
        }

        /// <summary>
        /// Serializes by the runtime type of data, so a null data throws before anything is
        /// written; every exception is logged and rethrown. When cryptKey is given it must hold at
        /// least two arrays, and both must be non-null for scrambling to run.
        /// </summary>
        public static byte[] ToBinaryBytes(object data, byte excludeTag = 0, byte[][] cryptKey = null)
        {
            try
            {
                byte[] bytes = null;
                using (MemoryStream memstream = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(memstream))
                    {
                        Binarizer binarizer = new Binarizer(excludeTag);
                        int depth = 0;
                        binarizer.WriteData(data, data.GetType(), writer, depth);
                    }

                    memstream.Flush();
                    // ToArray returns just the bytes written.
                    bytes = memstream.ToArray();

                    // Each byte is XORed with cryptKey[0][idx % len0] ^ cryptKey[1][(idx / len0) %
                    // len1]. With len0 = 3 and len1 = 2, bytes 0-2 use k1[0], bytes 3-5 use k1[1],
                    // and byte 6 wraps to k1[0], so the pattern repeats every 6 bytes. If
                    // cryptKey[1] is empty, only the first array applies. If cryptKey[0] is empty
                    // or no key is given, key stays 0 and the bytes pass through unchanged.
                    byte key = 0;
                    int keyLen0 = 0;
                    int keyLen1 = 0;
                    if(cryptKey != null && cryptKey[0] != null && cryptKey[1] != null)
                    {
                        keyLen0 = cryptKey[0].Length;
                        keyLen1 = cryptKey[1].Length;
                    }

                    for(int idx = 0; idx < bytes.Length; ++idx)
                    {
                        if(keyLen0 > 0)
                        {
                            key = cryptKey[0][idx % keyLen0];
                        }

                        if(keyLen0 > 0 && keyLen1 > 0)
                        {
                            key ^= cryptKey[1][(idx / keyLen0) % keyLen1];
                        }

                        bytes[idx] = (byte)(bytes[idx] ^ key);
                    }
                }

                return bytes;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Writes exactly the bytes from ToBinaryBytes, with no header or length prefix, so
        /// FromBinary reads the whole file back with ReadAllBytes.
        /// </summary>
        public static void ToBinary(object data, string path, byte excludeTag = 0, byte[][] cryptKey = null)
        {
            try
            {
                byte[] bytes = ToBinaryBytes(data, excludeTag, cryptKey);

                // Create truncates an existing file, so no old tail stays after the new bytes.
                using (BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Create)))
                {
                    writer.Write(bytes);
                }                
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Decodes in place: the XOR pass overwrites the caller's array, which afterwards holds the
        /// plain serialized bytes. XOR undoes itself, so this loop matches the one in ToBinaryBytes
        /// and must stay identical to it. Unlike the other entry points it does not rethrow: a
        /// failure is logged as a warning and default(T) is returned, which is null for class
        /// types.
        /// </summary>
        public static T FromBinaryBytes<T>(byte[] bytes, byte excludeTag = 0, byte[][] cryptKey = null) where T : new()
        {
            try
            {
                byte key = 0;
                int keyLen0 = 0;
                int keyLen1 = 0;
                if (cryptKey != null && cryptKey[0] != null && cryptKey[1] != null)
                {
                    keyLen0 = cryptKey[0].Length;
                    keyLen1 = cryptKey[1].Length;
                }

                for (int idx = 0; idx < bytes.Length; ++idx)
                {
                    if (keyLen0 > 0)
                    {
                        key = cryptKey[0][idx % keyLen0];
                    }

                    if (keyLen0 > 0 && keyLen1 > 0)
                    {
                        key ^= cryptKey[1][(idx / keyLen0) % keyLen1];
                    }

                    bytes[idx] = (byte)(bytes[idx] ^ key);
                }

                using (MemoryStream memstream = new MemoryStream(bytes))
                {
                    using (BinaryReader reader = new BinaryReader(memstream))
                    {
                        Binarizer binarizer = new Binarizer(excludeTag);
                        Type type = typeof(T);
                        // T must be the type that was written; reading past the end of the stream
                        // throws EndOfStreamException, which lands in the catch below.
                        return (T)binarizer.ReadData(type, reader);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(e.Message);
            }

            return default(T);
        }

        /// <summary>
        /// Only errors from File.ReadAllBytes reach this catch, because FromBinaryBytes handles its
        /// own. A missing file is therefore logged and rethrown, while corrupt contents yield
        /// default(T).
        /// </summary>
        public static T FromBinary<T>(string path, byte excludeTag = 0, byte[][] cryptKey = null) where T : new()
        {
            try
            {
                return FromBinaryBytes<T>(File.ReadAllBytes(path), excludeTag, cryptKey);
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Writes the presence flag that precedes strings, arrays, lists, dictionaries and classes:
        /// 0x00 for null, 0x01 otherwise. It returns true on null so the caller stops, leaving that
        /// single byte as the whole encoding.
        /// </summary>
        protected bool WriteNullByte(object data, BinaryWriter writer)
        {
            if (data == null)
            {
                writer.Write((byte)0x00);
                return true;
            }
            else
            {
                writer.Write((byte)0x01);
                return false;
            }
        }

        /// <summary>
        /// Always consumes one byte, and any value other than 0x00 counts as present, which keeps
        /// the reader aligned with WriteNullByte.
        /// </summary>
        protected bool CheckNullByte(BinaryReader reader)
        {
            byte notNull = reader.ReadByte();
            if (notNull == 0x00)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the declared type passed in rather than on data's runtime type. A
        /// reference cycle between objects keeps recursing until the depth check throws, since
        /// depth itself is never written.
        /// </summary>
        protected virtual void WriteData(object data, Type type, BinaryWriter writer, int depth)
        {
            // depth goes up once for every level of nesting, so only deeply nested data reaches this
            // limit.
            if(depth > 1000)
            {
                throw new Exception("recursion error: depth limit exceeded");
            }

            // Primitive.
            if (type.IsPrimitive || TypeCode.String == Type.GetTypeCode(type) || TypeCode.DateTime == Type.GetTypeCode(type))
            {
                this.WritePod(data, type, writer);
            }
            // Array.
            else if (type.IsArray)
            {
                // Array layout is flag byte, Int32 length, then the elements. For int[] {5, 7}
                // that is 01, 02 00 00 00, 05 00 00 00, 07 00 00 00, which is 13 bytes because
                // BinaryWriter is little-endian.
                if (WriteNullByte(data, writer))
                {
                    return;
                }

                Array array = data as Array;
                Type elementType = array.GetType().GetElementType();

                writer.Write(array.Length);
                foreach (object element in array)
                {
                    this.WriteData(element, elementType, writer, depth + 1);
                }
            }
            // Dictionary.
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                if (WriteNullByte(data, writer))
                {
                    return;
                }

                Type keyType = type.GetGenericArguments()[0];
                Type valueType = type.GetGenericArguments()[1];

                IDictionary dictionary = data as IDictionary;
                writer.Write(dictionary.Count);

                IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Keys go straight to WritePod with no null flag, so a key type must be one
                    // that WritePod handles; any other key type writes no bytes.
                    this.WritePod(enumerator.Key, keyType, writer);
                    this.WriteData(enumerator.Value, valueType, writer, depth + 1);
                }
            }
            // List.
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (WriteNullByte(data, writer))
                {
                    return;
                }

                Type valueType = type.GetGenericArguments()[0];

                IList list = data as IList;
                writer.Write(list.Count);

                foreach (object val in list)
                {
                    this.WriteData(val, valueType, writer, depth + 1);
                }
            }
            // Messy shareable class.
            else
            {
                // The object is encoded as the flag byte followed by each public instance field in
                // GetFields order, with no names. ReadData walks GetFields the same way, so
                // adding, removing or reordering public fields makes data written earlier misread.
                // This branch also covers non-primitive structs.
                if (WriteNullByte(data, writer))
                {
                    return;
                }

                // Only public fields, no properties.
                FieldInfo[] fieldInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

                foreach (FieldInfo info in fieldInfo)
                {
                    // Skipped fields are skipped on read too, and keep whatever the parameterless
                    // constructor set.
                    if (!info.IsNotSerialized) // If there exists this attribute.
                    {
                        this.WriteData(info.GetValue(data), info.FieldType, writer, depth + 1);
                    }
                }

            }
        }

        /// <summary>
        /// Mirrors WriteData branch for branch and must consume exactly the bytes written, so a new
        /// type branch has to go into both with the same order of checks. Lists, dictionaries and
        /// classes reached here need a public parameterless constructor for
        /// Activator.CreateInstance.
        /// </summary>
        protected virtual object ReadData(Type type, BinaryReader reader)
        {
            // Primitive.
            if (type.IsPrimitive || TypeCode.String == Type.GetTypeCode(type) || TypeCode.DateTime == Type.GetTypeCode(type))
            {
                return this.ReadPod(type, reader);
            }
            // Array.
            else if (type.IsArray)
            {
                if (CheckNullByte(reader))
                {
                    return null;
                }

                int count = reader.ReadInt32();
                // Passing the count to Activator builds an array of that length filled with
                // default values, which the loop then overwrites element by element.
                Array array = (Array)Activator.CreateInstance(type, count);

                for (int i = 0; i < count; ++i)
                {
                    object data = this.ReadData(type.GetElementType(), reader);
                    array.SetValue(data, i);
                }

                return array;
            }
            // Dictionary.
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                if (CheckNullByte(reader))
                {
                    // A null dictionary written out comes back as an empty instance, not null.
                    // Lists behave the same way.
                    return Activator.CreateInstance(type) as IDictionary;
                }

                Type keyType = type.GetGenericArguments()[0];
                Type valueType = type.GetGenericArguments()[1];

                IDictionary dictionary = Activator.CreateInstance(type) as IDictionary;
                // The count was written as Int32 and is read as UInt32 and cast back; the four
                // bytes are the same either way for any size a Dictionary can hold.
                int size = (int)reader.ReadUInt32();

                for (int i = 0; i < size; ++i)
                {
                    object key = this.ReadPod(keyType, reader);
                    object val = this.ReadData(valueType, reader);
                    dictionary.Add(key, val);
                }

                return dictionary;
            }
            // List.
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (CheckNullByte(reader))
                {
                    return Activator.CreateInstance(type) as IList;
                }

                Type valueType = type.GetGenericArguments()[0];

                IList list = Activator.CreateInstance(type) as IList;
                int size = (int)reader.ReadUInt32();

                for (int i = 0; i < size; ++i)
                {
                    object val = this.ReadData(valueType, reader);
                    list.Add(val);
                }

                return list;
            }
            // Messy shareable class.
            else
            {
                if (CheckNullByte(reader))
                {
                    return null;
                }

                // Struct types work as well: the boxed default value is filled in place by
                // SetValue and returned boxed.
                object instance = Activator.CreateInstance(type);

                // Only fields, no properties.
                FieldInfo[] fieldInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.CreateInstance);
                foreach (FieldInfo info in fieldInfo)
                {
                    if (!info.IsNotSerialized) // If there exists this attribute.
                    {
                        object data = this.ReadData(info.FieldType, reader);
                        info.SetValue(instance, data);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Writes value types raw with no flag. Type codes not listed here, such as SByte, UInt16
        /// and Decimal, write no bytes and only print to the console, and ReadPod returns null for
        /// them.
        /// </summary>
        protected virtual void WritePod(object data, Type type, BinaryWriter writer)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int16:
                    writer.Write((Int16)data);
                break;

                case TypeCode.Int32:
                    writer.Write((Int32)data);
                break;

                case TypeCode.Int64:
                    writer.Write((Int64)data);
                break;

                case TypeCode.UInt32:
                    writer.Write((UInt32)data);
                break;

                case TypeCode.UInt64:
                    writer.Write((UInt64)data);
                break;

                case TypeCode.Char:
                    writer.Write((Char)data);
                break;

                case TypeCode.Boolean:
                    writer.Write((Boolean)data);
                break;

                case TypeCode.Byte:
                    writer.Write((Byte)data);
                break;

                case TypeCode.Single:
                    writer.Write((Single)data);
                break;

                case TypeCode.Double:
                    writer.Write((Double)data);
                break;

                case TypeCode.String:
                {
                    if (WriteNullByte(data, writer))
                    {
                        break;
                    }

                    string s = data as string;
                    // ASCII encodes characters 0-127 as one byte each and replaces all others with
                    // '?', so only such text reads back unchanged.
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
                    writer.Write(bytes.Length);

                    for(int idx = 0; idx < bytes.Length; ++idx)
                    {
                        writer.Write(bytes[idx]);
                    }

                    break;
                }

                case TypeCode.DateTime:
                {
                    DateTime t = (DateTime)data;
                    UInt64 binary = (UInt64)t.ToBinary();
                    writer.Write(binary);
                    break;
                }

                default:
                    Console.WriteLine("Writer Unhandled type: " + type.Name);
                break;
            }
        }

        /// <summary>
        /// Reads exactly what WritePod wrote for the same type code; the two case lists must match,
        /// or every later value in the stream shifts.
        /// </summary>
        protected virtual object ReadPod(Type type, BinaryReader reader)
        {
            TypeCode typeCode = Type.GetTypeCode(type);

            switch (typeCode)
            {
                case TypeCode.Int16:
                    return reader.ReadInt16();

                case TypeCode.Int32:
                    return reader.ReadInt32();

                case TypeCode.Int64:
                    return reader.ReadInt64();

                case TypeCode.UInt32:
                    return reader.ReadUInt32();

                case TypeCode.UInt64:
                    return reader.ReadUInt64();

                case TypeCode.Char:
                    return reader.ReadChar();

                case TypeCode.Byte:
                    return reader.ReadByte();

                case TypeCode.Boolean:
                    return reader.ReadBoolean();

                case TypeCode.Single:
                    return reader.ReadSingle();

                case TypeCode.Double:
                    return reader.ReadDouble();

                case TypeCode.String:
                {
                    if (CheckNullByte(reader))
                    {
                        return null;
                    }

                    // The Int32 prefix gives the byte count, and a stream that ends before that
                    // many bytes throws EndOfStreamException.
                    int count = reader.ReadInt32();
                    byte[] bytes = new byte[count];

                    for (int i = 0; i < count; ++i)
                    {
                        bytes[i] = reader.ReadByte();
                    }

                    string s = System.Text.Encoding.ASCII.GetString(bytes);
                    return s;
                }

                case TypeCode.DateTime:
                {
                    UInt64 time = reader.ReadUInt64();
                    // FromBinary restores Kind from the packed value, and a Local time is
                    // converted to the reading machine's current time zone.
                    DateTime t = DateTime.FromBinary((Int64)time);
                    return t;
                }
                default:
                    // Consumes no bytes, matching WritePod, which writes none for the same type.
                    Console.WriteLine("Reader Unhandled type: " + type.Name);
                    return null;
            }

        }
    }

}
