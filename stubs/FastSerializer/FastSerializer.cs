// Stand-in for FastSerializer (SerializationWriter/SerializationReader), a compact binary serializer for
// ISerializable classes that NuGet doesn't serve. Values are written with BinaryWriter (strings may be null),
// objects with a type tag (common value types, strings, byte arrays, else the BinaryFormatter), and the bytes go
// into the SerializationInfo as one value.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FastSerializer
{
    internal enum ObjectTag : byte { Null, String, Boolean, Int16, Int32, Int64, Byte, Decimal, Double, DateTime, Guid, Bytes, Other }

    public sealed class SerializationWriter : BinaryWriter
    {
        internal const string InfoName = "FastSerializerData";

        private SerializationWriter() : base(new MemoryStream()) { }

        public static SerializationWriter GetWriter() { return new SerializationWriter(); }

        public override void Write(string value)
        {
            base.Write(value != null);
            if (value != null) base.Write(value);
        }

        public void Write(DateTime value) { base.Write(value.ToBinary()); }

        /// <summary>
        /// Types outside these cases, such as float, char or TimeSpan, fall through to the
        /// BinaryFormatter here and so must be marked serializable; FastSerializer writes such
        /// common types in its own compact form.
        /// </summary>
        public void WriteObject(object value)
        {
            switch (value)
            {
                case null: Write((byte)ObjectTag.Null); break;
                case string s: Write((byte)ObjectTag.String); base.Write(s); break;
                case bool b: Write((byte)ObjectTag.Boolean); Write(b); break;
                case short i: Write((byte)ObjectTag.Int16); Write(i); break;
                case int i: Write((byte)ObjectTag.Int32); Write(i); break;
                case long i: Write((byte)ObjectTag.Int64); Write(i); break;
                case byte i: Write((byte)ObjectTag.Byte); Write(i); break;
                case decimal d: Write((byte)ObjectTag.Decimal); Write(d); break;
                case double d: Write((byte)ObjectTag.Double); Write(d); break;
                case DateTime d: Write((byte)ObjectTag.DateTime); Write(d); break;
                case Guid g: Write((byte)ObjectTag.Guid); Write(g.ToByteArray()); break;
                case byte[] bytes: Write((byte)ObjectTag.Bytes); Write(bytes.Length); Write(bytes); break;
                default:
                    Write((byte)ObjectTag.Other);
                    var ms = new MemoryStream();
                    new BinaryFormatter().Serialize(ms, value);
                    Write((int)ms.Length);
                    Write(ms.ToArray());
                    break;
            }
        }

        /// <summary>Puts everything written so far into the serialization info.</summary>
        public void AddToInfo(SerializationInfo info)
        {
            Flush();
            info.AddValue(InfoName, ((MemoryStream)BaseStream).ToArray());
        }
    }

    public sealed class SerializationReader : BinaryReader
    {
        private SerializationReader(byte[] data) : base(new MemoryStream(data)) { }

        public static SerializationReader GetReader(SerializationInfo info)
        {
            return new SerializationReader((byte[])info.GetValue(SerializationWriter.InfoName, typeof(byte[])));
        }

        public override string ReadString() { return ReadBoolean() ? base.ReadString() : null; }

        public DateTime ReadDateTime() { return DateTime.FromBinary(ReadInt64()); }

        public object ReadObject()
        {
            switch ((ObjectTag)ReadByte())
            {
                case ObjectTag.Null: return null;
                case ObjectTag.String: return base.ReadString();
                case ObjectTag.Boolean: return ReadBoolean();
                case ObjectTag.Int16: return ReadInt16();
                case ObjectTag.Int32: return ReadInt32();
                case ObjectTag.Int64: return ReadInt64();
                case ObjectTag.Byte: return ReadByte();
                case ObjectTag.Decimal: return ReadDecimal();
                case ObjectTag.Double: return ReadDouble();
                case ObjectTag.DateTime: return ReadDateTime();
                case ObjectTag.Guid: return new Guid(ReadBytes(16));
                case ObjectTag.Bytes: return ReadBytes(ReadInt32());
                default: return new BinaryFormatter().Deserialize(new MemoryStream(ReadBytes(ReadInt32())));
            }
        }
    }
}
