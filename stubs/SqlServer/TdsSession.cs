// Stand-in for SQL Server: one client connection, with its own SQLite connection (see TdsListener.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn {
	class TdsSession {
		const byte PacketReply = 0x04;
		const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
		const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;
		const int PacketSize = 4096;
		internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static readonly Regex IdentityPattern = new Regex(@"@@IDENTITY\b", RegexOptions.IgnoreCase);
		static readonly Regex ObjectIdPattern = new Regex(@"\bobject_id\s*\(([^()]*)\)", RegexOptions.IgnoreCase);

		readonly TcpClient client;
		readonly Stream stream;
		readonly SqliteConnection connection;
		SqliteTransaction transaction;
		long transactionId;

		public TdsSession(TcpClient client, string databaseFile) {
			this.client = client;
			stream = client.GetStream();
			connection = new SqliteConnection("Data Source=" + databaseFile);
		}

		public void Run() {
			try {
				connection.Open();
				new SqliteCommand("PRAGMA busy_timeout=5000", connection).ExecuteNonQuery();
				byte type;
				byte[] message;
				while ((message = ReadMessage(out type)) != null) {
					TdsWriter reply = new TdsWriter();
					try {
						switch (type) {
							case 0x12: WritePreLogin(reply); break;
							// Any login is accepted here: the LOGIN7 message's user, password and
							// database are never read, whereas SQL Server checks them.
							case 0x10: WriteLoginAck(reply); break;
							case 0x01: ExecuteBatch(message, reply); break;
							case 0x03: ExecuteRpc(message, reply); break;
							case 0x0E: ExecuteTransactionRequest(message, reply); break;
							// Attention is only acknowledged here, unlike SQL Server, which stops
							// the running batch. Each request is answered in full before the next
							// message is read, so nothing is left to cancel.
							case 0x06: WriteDone(reply, TokenDone, DoneAttention, 0, 0); break;
							default: throw new NotSupportedException("Unsupported TDS packet type " + type);
						}
					} catch (Exception e) when (!(e is IOException)) {
						reply = new TdsWriter();
						WriteError(reply, e.Message);
						WriteDone(reply, TokenDone, DoneError, 0, 0);
					}
					Send(reply.ToArray());
				}
			} catch (Exception e) {
				// the client went away; the listener goes on
				Console.Error.WriteLine("stand-in session ended: " + e.Message);
			} finally {
				if (transaction != null)
					transaction.Dispose();
				connection.Dispose();
				client.Close();
			}
		}

		#region packets
		byte[] ReadMessage(out byte type) {
			MemoryStream result = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do {
				if (!ReadExactly(header))
					return null;
				type = header[0];
				byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
				if (!ReadExactly(payload))
					return null;
				result.Write(payload, 0, payload.Length);
			} while ((header[1] & 0x01) == 0);
			return result.ToArray();
		}

		bool ReadExactly(byte[] buffer) {
			for (int offset = 0; offset < buffer.Length; ) {
				int count = stream.Read(buffer, offset, buffer.Length - offset);
				if (count <= 0)
					return false;
				offset += count;
			}
			return true;
		}

		void Send(byte[] payload) {
			int offset = 0;
			byte packetId = 1;
			do {
				int length = Math.Min(PacketSize - 8, payload.Length - offset);
				bool last = offset + length == payload.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = PacketReply;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((length + 8) >> 8);
				packet[3] = (byte)(length + 8);
				packet[6] = packetId++;
				Buffer.BlockCopy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			} while (offset < payload.Length);
			stream.Flush();
		}
		#endregion

		#region login
		static void WritePreLogin(TdsWriter reply) {
			// VERSION, ENCRYPTION (2: not supported, so no TLS), INSTOPT, MARS (off)
			byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
			byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++) {
				reply.Byte(tokens[i]);
				reply.Byte((byte)(offset >> 8)).Byte((byte)offset);
				reply.Byte(0).Byte((byte)options[i].Length);
				offset += options[i].Length;
			}
			reply.Byte(0xFF);
			foreach (byte[] option in options)
				reply.Bytes(option);
		}

		static void WriteLoginAck(TdsWriter reply) {
			WriteEnvChange(reply, 1, Encoding.Unicode.GetBytes("standin"), true);
			WriteEnvChange(reply, 7, Collation, false);
			WriteEnvChange(reply, 4, Encoding.Unicode.GetBytes(PacketSize.ToString()), true);
			const string name = "SQL Server stand-in";
			reply.Byte(0xAD).UShort((ushort)(10 + name.Length * 2));
			reply.Byte(1).Byte(0x74).Byte(0x00).Byte(0x00).Byte(0x04);
			reply.BVarChar(name);
			reply.Byte(15).Byte(0).Byte(0x07).Byte(0xD0);
			WriteDone(reply, TokenDone, 0, 0, 0);
		}

		static void WriteEnvChange(TdsWriter reply, byte type, byte[] newValue, bool textLength) {
			reply.Byte(0xE3).UShort((ushort)(3 + newValue.Length));
			reply.Byte(type).Byte((byte)(textLength ? newValue.Length / 2 : newValue.Length)).Bytes(newValue).Byte(0);
		}
		#endregion

		#region requests
		static int SkipAllHeaders(byte[] message) {
			return BitConverter.ToInt32(message, 0);
		}

		void ExecuteBatch(byte[] message, TdsWriter reply) {
			int start = SkipAllHeaders(message);
			string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
			Execute(sql, new List<SqliteParameter>(), reply, false);
		}

		void ExecuteRpc(byte[] message, TdsWriter reply) {
			TdsReader reader = new TdsReader(message, SkipAllHeaders(message));
			ushort nameLength = reader.UShort();
			string procedure = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : "?") : reader.Text(nameLength);
			reader.UShort();
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			string sql = null;
			// sp_executesql: the statement, the parameter declarations, then the parameters
			for (int index = 0; !reader.AtEnd; index++) {
				string name = reader.Text(reader.Byte());
				reader.Byte();
				object value = reader.TypedValue();
				if (index == 0)
					sql = Convert.ToString(value);
				else if (index > 1)
					parameters.Add(new SqliteParameter(name, value));
			}
			// Only sp_executesql is run here, whereas SQL Server runs whatever procedure an RPC
			// names.
			if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || sql == null)
				throw new NotSupportedException("Only sp_executesql is supported, not " + procedure);
			Execute(sql, parameters, reply, true);
		}

		void ExecuteTransactionRequest(byte[] message, TdsWriter reply) {
			TdsReader reader = new TdsReader(message, SkipAllHeaders(message));
			ushort request = reader.UShort();
			if (request == 5) {
				transaction = connection.BeginTransaction();
				byte[] descriptor = BitConverter.GetBytes(++transactionId);
				reply.Byte(0xE3).UShort(11).Byte(8).Byte(8).Bytes(descriptor).Byte(0);
			} else if (request == 7 || request == 8) {
				if (request == 7)
					transaction.Commit();
				else
					transaction.Rollback();
				transaction.Dispose();
				transaction = null;
				reply.Byte(0xE3).UShort(11).Byte((byte)(request == 7 ? 9 : 10)).Byte(0).Byte(8).Bytes(BitConverter.GetBytes(transactionId));
			} else {
				throw new NotSupportedException("Unsupported transaction request " + request);
			}
			WriteDone(reply, TokenDone, 0, 0, 0);
		}

		void Execute(string sql, List<SqliteParameter> parameters, TdsWriter reply, bool rpc) {
			sql = IdentityPattern.Replace(sql, "last_insert_rowid()");
			sql = ObjectIdPattern.Replace(sql, "(SELECT rowid FROM sqlite_master WHERE type IN ('table','view') AND name=$1 COLLATE NOCASE)");
			byte inner = rpc ? TokenDoneInProc : TokenDone;
			try {
				using (SqliteCommand command = new SqliteCommand(sql, connection, transaction)) {
					command.Parameters.AddRange(parameters.ToArray());
					using (SqliteDataReader reader = command.ExecuteReader()) {
						bool resultSets = false;
						do {
							if (reader.FieldCount > 0) {
								resultSets = true;
								int rows = ResultSet.Write(reader, reply);
								WriteDone(reply, inner, DoneMore | DoneCount, 0xC1, rows);
							}
						} while (reader.NextResult());
						if (!resultSets || reader.RecordsAffected > 0)
							WriteDone(reply, inner, (ushort)((rpc ? DoneMore : 0) | DoneCount), 0xC3, Math.Max(0, reader.RecordsAffected));
						else if (!rpc)
							WriteDone(reply, TokenDone, 0, 0, 0);
					}
				}
				if (rpc) {
					// The return status is always 0 here, whatever the statement did.
					reply.Byte(0x79).Int(0);
					WriteDone(reply, TokenDoneProc, 0, 0xE0, 0);
				}
			} catch (Exception e) {
				WriteError(reply, e.Message);
				WriteDone(reply, rpc ? TokenDoneProc : TokenDone, DoneError, 0, 0);
			}
		}
		#endregion

		#region tokens
		static void WriteDone(TdsWriter reply, byte token, ushort status, ushort command, long rows) {
			reply.Byte(token).UShort(status).UShort(command).Long(rows);
		}

		static void WriteError(TdsWriter reply, string message) {
			const string server = "standin";
			reply.Byte(0xAA).UShort((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
			// Every error is reported here as number 50000, state 1, severity 16 with the SQLite
			// message, rather than with SQL Server's own error numbers.
			reply.Int(50000).Byte(1).Byte(16);
			reply.UShort((ushort)message.Length).Bytes(Encoding.Unicode.GetBytes(message));
			reply.BVarChar(server).BVarChar("").Int(1);
		}
		#endregion
	}
}
