// Stand-in for SQL Server: TDS value encoding, request reading and result sets (see TdsListener.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn {
	/// <summary>
	/// Encodes and decodes TDS values: TdsWriter appends fields to one growing buffer, TdsReader
	/// reads a request array by advancing a single position, and ResultSet copies a SQLite reader
	/// into column metadata and row tokens, choosing each wire type from the declared column type
	/// or, for computed columns, from the values read.
	/// </summary>
	class TdsWriter {
		readonly MemoryStream buffer = new MemoryStream();

		public TdsWriter Byte(byte value) { buffer.WriteByte(value); return this; }
		public TdsWriter Bytes(byte[] value) { buffer.Write(value, 0, value.Length); return this; }
		public TdsWriter UShort(ushort value) { return Bytes(BitConverter.GetBytes(value)); }
		public TdsWriter Int(int value) { return Bytes(BitConverter.GetBytes(value)); }
		public TdsWriter Long(long value) { return Bytes(BitConverter.GetBytes(value)); }
		public TdsWriter BVarChar(string value) { return Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value)); }
		public byte[] ToArray() { return buffer.ToArray(); }

		// PLP: total length, one chunk, terminator
		public TdsWriter Plp(byte[] value) {
			Long(value.Length);
			if (value.Length > 0)
				Int(value.Length).Bytes(value);
			return Int(0);
		}
	}

	class TdsReader {
		internal static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
		readonly byte[] data;
		int position;

		public TdsReader(byte[] data, int position) {
			this.data = data;
			this.position = position;
		}

		public bool AtEnd { get { return position >= data.Length; } }
		public byte Byte() { return data[position++]; }
		public ushort UShort() { position += 2; return BitConverter.ToUInt16(data, position - 2); }
		public int Int() { position += 4; return BitConverter.ToInt32(data, position - 4); }
		public long Long() { position += 8; return BitConverter.ToInt64(data, position - 8); }
		public string Text(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }

		public byte[] Bytes(int count) {
			byte[] result = new byte[count];
			Buffer.BlockCopy(data, position, result, 0, count);
			position += count;
			return result;
		}

		// TYPE_INFO followed by the value, as an RPC parameter carries it
		public object TypedValue() {
			byte type = Byte();
			switch (type) {
				case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
					Byte();
					return FixedValue(type, Bytes(Byte()));
				case 0x6A: case 0x6C: {
					Byte(); Byte();
					byte scale = Byte();
					int length = Byte();
					if (length == 0)
						return DBNull.Value;
					bool negative = Byte() == 0;
					byte[] magnitude = new byte[16];
					Buffer.BlockCopy(Bytes(length - 1), 0, magnitude, 0, length - 1);
					return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), negative, scale);
				}
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: {
					ushort maxLength = UShort();
					if (type != 0xA5 && type != 0xAD)
						Bytes(5);
					byte[] value = maxLength == 0xFFFF ? PlpBytes() : ShortBytes();
					return value == null ? DBNull.Value : Decode(type, value);
				}
				case 0x63: case 0x23: case 0x22: {
					Int();
					if (type != 0x22)
						Bytes(5);
					int length = Int();
					return length < 0 ? DBNull.Value : Decode(type, Bytes(length));
				}
			}
			// Any other type byte throws here, whereas SQL Server accepts further parameter types
			// such as date, time and datetime2.
			throw new NotSupportedException("TDS type 0x" + type.ToString("X2") + " is not supported by the stand-in");
		}

		static object FixedValue(byte type, byte[] b) {
			if (b.Length == 0)
				return DBNull.Value;
			switch (type) {
				case 0x26:
					return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
				case 0x68:
					return b[0] != 0;
				case 0x6D:
					return b.Length == 4 ? BitConverter.ToSingle(b, 0) : (object)BitConverter.ToDouble(b, 0);
				case 0x6E:
					return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
				case 0x6F:
					if (b.Length == 4)
						return BaseDate.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
					return BaseDate.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 100000.0 / 3));
			}
			return new Guid(b);
		}

		static object Decode(byte type, byte[] value) {
			switch (type) {
				case 0xA5: case 0xAD: case 0x22: return value;
				case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(value);
			}
			return Encoding.UTF8.GetString(value);
		}

		byte[] ShortBytes() {
			ushort length = UShort();
			return length == 0xFFFF ? null : Bytes(length);
		}

		byte[] PlpBytes() {
			if (Long() == -1)
				return null;
			MemoryStream result = new MemoryStream();
			for (int chunk = Int(); chunk > 0; chunk = Int())
				result.Write(Bytes(chunk), 0, chunk);
			return result.ToArray();
		}
	}

	// COLMETADATA and ROW tokens for one SQLite result, typed from the declared column types
	static class ResultSet {
		enum Kind { Int, BigInt, Bit, Float, Decimal, DateTime, Binary, Text }

		public static int Write(SqliteDataReader reader, TdsWriter reply) {
			int count = reader.FieldCount;
			string[] declared = new string[count];
			for (int i = 0; i < count; i++)
				declared[i] = reader.GetDataTypeName(i);
			List<object[]> rows = new List<object[]>();
			while (reader.Read()) {
				object[] row = new object[count];
				reader.GetValues(row);
				rows.Add(row);
			}
			Kind[] kinds = new Kind[count];
			byte[] precisions = new byte[count], scales = new byte[count];
			reply.Byte(0x81).UShort((ushort)count);
			for (int i = 0; i < count; i++) {
				kinds[i] = KindOf(declared[i], rows, i, out precisions[i], out scales[i]);
				reply.Int(0).UShort(0x0001);
				switch (kinds[i]) {
					case Kind.Int: reply.Byte(0x26).Byte(4); break;
					case Kind.BigInt: reply.Byte(0x26).Byte(8); break;
					case Kind.Bit: reply.Byte(0x68).Byte(1); break;
					case Kind.Float: reply.Byte(0x6D).Byte(8); break;
					case Kind.Decimal: reply.Byte(0x6A).Byte(17).Byte(precisions[i]).Byte(scales[i]); break;
					case Kind.DateTime: reply.Byte(0x6F).Byte(8); break;
					case Kind.Binary: reply.Byte(0xA5).UShort(0xFFFF); break;
					// Every text column is described as nvarchar(max) with one fixed collation,
					// whatever its declared length, unlike SQL Server, which reports the declared
					// type and length.
					default: reply.Byte(0xE7).UShort(0xFFFF).Bytes(TdsSession.Collation); break;
				}
				reply.BVarChar(reader.GetName(i));
			}
			foreach (object[] row in rows) {
				reply.Byte(0xD1);
				for (int i = 0; i < count; i++)
					WriteValue(reply, kinds[i], scales[i], row[i]);
			}
			return rows.Count;
		}

		static Kind KindOf(string declared, List<object[]> rows, int column, out byte precision, out byte scale) {
			precision = 38;
			scale = 0;
			string name = (declared ?? "").ToLowerInvariant();
			int parenthesis = name.IndexOf('(');
			string[] arguments = parenthesis < 0 ? new string[0] : name.Substring(parenthesis + 1).TrimEnd(')').Split(',');
			switch (parenthesis < 0 ? name.Trim() : name.Substring(0, parenthesis).Trim()) {
				// smallint and tinyint go out as 4-byte int here; SQL Server sends them with 2-
				// and 1-byte widths.
				case "int": case "integer": case "smallint": case "tinyint": return Kind.Int;
				case "bigint": return Kind.BigInt;
				case "bit": case "bool": case "boolean": return Kind.Bit;
				case "float": case "real": case "double": return Kind.Float;
				// date and datetime2 go out as the 8-byte datetime here, not as SQL Server's own
				// date and datetime2 types.
				case "datetime": case "date": case "smalldatetime": case "datetime2": return Kind.DateTime;
				case "blob": case "binary": case "varbinary": case "image": return Kind.Binary;
				// money is described as decimal here, while SQL Server uses its money type.
				case "decimal": case "numeric": case "money":
					if (arguments.Length == 2) {
						precision = byte.Parse(arguments[0].Trim());
						scale = byte.Parse(arguments[1].Trim());
					} else {
						foreach (object[] row in rows)
							if (row[column] != DBNull.Value)
								scale = Math.Max(scale, (byte)(decimal.GetBits(Convert.ToDecimal(row[column]))[3] >> 16));
					}
					return Kind.Decimal;
				case "":
					break;
				default:
					return Kind.Text;
			}
			// a computed column: int for integers, float for reals, nvarchar for text
			Kind kind = Kind.Int;
			foreach (object[] row in rows) {
				object value = row[column];
				if (value is long && ((long)value < int.MinValue || (long)value > int.MaxValue))
					kind = Kind.BigInt;
				else if (value is double)
					return Kind.Float;
				else if (value is string)
					return Kind.Text;
				else if (value is byte[])
					return Kind.Binary;
			}
			return kind;
		}

		static void WriteValue(TdsWriter reply, Kind kind, byte scale, object value) {
			if (value == DBNull.Value || value == null) {
				if (kind == Kind.Text || kind == Kind.Binary)
					reply.Long(-1);
				else
					reply.Byte(0);
				return;
			}
			switch (kind) {
				case Kind.Int: reply.Byte(4).Int(Convert.ToInt32(value)); break;
				case Kind.BigInt: reply.Byte(8).Long(Convert.ToInt64(value)); break;
				case Kind.Bit: reply.Byte(1).Byte((byte)(Convert.ToBoolean(value) ? 1 : 0)); break;
				case Kind.Float: reply.Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); break;
				case Kind.DateTime: {
					DateTime date = Convert.ToDateTime(value);
					int days = (date.Date - TdsReader.BaseDate).Days;
					long ticks = (long)Math.Round(date.TimeOfDay.Ticks * 3 / 100000.0);
					if (ticks >= 300L * 86400) {
						days++;
						ticks = 0;
					}
					reply.Byte(8).Int(days).Int((int)(uint)ticks);
					break;
				}
				case Kind.Decimal: {
					decimal number = decimal.Round(Convert.ToDecimal(value), scale);
					for (int i = 0; i < scale; i++)
						number *= 10;
					int[] bits = decimal.GetBits(decimal.Truncate(number));
					reply.Byte(17).Byte((byte)(number < 0 ? 0 : 1)).Int(bits[0]).Int(bits[1]).Int(bits[2]).Int(0);
					break;
				}
				case Kind.Binary: reply.Plp((byte[])value); break;
				default: reply.Plp(Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))); break;
			}
		}
	}
}
