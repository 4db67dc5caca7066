/*
 * Stand-in for SQL Server, used by ToolLib's tests and example only: one client connection spoken
 * to in TDS 7.4. It takes PRELOGIN (answers that encryption is not supported), LOGIN7 (any user and
 * password), SQL batches, RPC sp_executesql, transaction manager requests and connection resets, and
 * hands the SQL to TsqlRunner, which runs it on SQLite and writes the result tokens.
 */
using System.Numerics;
using System.Text;
using System.Net.Sockets;

namespace SqlServerStandIn
{
	public class TdsSession
	{
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly TsqlRunner runner;
		private int packetSize = 4096;

		public TdsSession(TcpClient _client, string _connectionString)
		{
			client = _client;
			stream = client.GetStream();
			runner = new TsqlRunner(_connectionString);
		}

		//*****************************************************************************************************
		public void Run()
		{
			try {
				while (true) {
					byte type, status;
					byte[] payload = ReadMessage(out type, out status);
					if (payload == null) break;
					// status 0x08: the client reuses a pooled connection and asks for a reset
					if ((status & 0x08) != 0) runner.Reset();
					var w = new TdsWriter();
					switch (type) {
						case 0x12: PreLogin(w); break;
						case 0x10: Login(payload, w); break;
						case 0x01: runner.RunBatch(Encoding.Unicode.GetString(payload, SkipAllHeaders(payload), payload.Length - SkipAllHeaders(payload)), new Dictionary<string, object>(), w, false); break;
						case 0x03: Rpc(payload, w); break;
						case 0x0E: runner.TransactionRequest(payload, SkipAllHeaders(payload), w); break;
						case 0x06: w.Done(0xFD, 0x20, 0); break;
						default: throw new IOException("unknown packet type " + type);
					}
					Send(w.ToArray());
				}
			}
			catch (IOException) { }
			catch (SocketException) { }
			finally {
				runner.Dispose();
				client.Dispose();
			}
		}

		//*****************************************************************************************************
		private byte[] ReadMessage(out byte type, out byte status)
		{
			var message = new MemoryStream();
			type = 0; status = 0;
			byte[] header = new byte[8];
			bool first = true;
			while (true) {
				if (!ReadExact(header, 8)) return null;
				if (first) { type = header[0]; status = header[1]; first = false; }
				int length = (header[2] << 8) | header[3];
				byte[] body = new byte[length - 8];
				if (!ReadExact(body, body.Length)) return null;
				message.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0) return message.ToArray();
			}
		}

		private bool ReadExact(byte[] _buffer, int _count)
		{
			int read = 0;
			while (read < _count) {
				int n = stream.Read(_buffer, read, _count - read);
				if (n == 0) return false;
				read += n;
			}
			return true;
		}

		//*****************************************************************************************************
		private void Send(byte[] _data)
		{
			// Splits the answer into tabular-result packets of the negotiated size.
			int chunk = packetSize - 8, offset = 0;
			byte packetId = 1;
			do {
				int n = Math.Min(chunk, _data.Length - offset);
				bool last = offset + n >= _data.Length;
				byte[] packet = new byte[n + 8];
				packet[0] = 0x04;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				packet[6] = packetId++;
				Array.Copy(_data, offset, packet, 8, n);
				stream.Write(packet, 0, packet.Length);
				offset += n;
			} while (offset < _data.Length);
		}

		private static int SkipAllHeaders(byte[] _payload)
		{
			return BitConverter.ToInt32(_payload, 0);
		}

		//*****************************************************************************************************
		private void PreLogin(TdsWriter w)
		{
			// VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID (empty), MARS (off)
			byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++) {
				w.Byte((byte)i);
				w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
				w.Byte((byte)(options[i].Length >> 8)); w.Byte((byte)options[i].Length);
				offset += options[i].Length;
			}
			w.Byte(0xFF);
			foreach (byte[] option in options) w.Bytes(option);
		}

		//*****************************************************************************************************
		private void Login(byte[] _payload, TdsWriter w)
		{
			// Neither user name nor password is read, so any login is accepted, unlike SQL Server,
			// which checks the login before it answers; the packet size the client asks for is
			// taken as it is.
			packetSize = BitConverter.ToInt32(_payload, 8);
			// The current database is always given as master, whatever database LOGIN7 names,
			// whereas SQL Server switches to the database the login asks for.
			w.EnvChange(1, w.BVarchar("ToolLib"), w.BVarchar("master"));
			w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
			w.EnvChange(4, w.BVarchar(packetSize.ToString()), w.BVarchar(packetSize.ToString()));
			var ack = new TdsWriter();
			ack.Byte(1);
			ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			ack.Bytes(ack.BVarchar("SQL Server stand-in"));
			ack.Bytes(new byte[] { 16, 0, 0, 0 });
			w.Token(0xAD, ack.ToArray());
			w.Done(0xFD, 0, 0);
		}

		//*****************************************************************************************************
		private void Rpc(byte[] _payload, TdsWriter w)
		{
			var r = new TdsReader(_payload, SkipAllHeaders(_payload));
			int nameLength = r.UShort();
			int procId = nameLength == 0xFFFF ? r.UShort() : 0;
			string procName = nameLength == 0xFFFF ? "" : r.Chars(nameLength);
			r.UShort();   // option flags
			var values = new List<KeyValuePair<string, object>>();
			while (!r.End) {
				string name = r.Chars(r.Byte());
				r.Byte();     // status flags
				values.Add(new KeyValuePair<string, object>(name, r.TypedValue()));
			}
			// Only sp_executesql is run, whether it is named or given as procedure id 10; any
			// other procedure gets error 2812 here, even one that SQL Server would find and run.
			if (procId != 10 && string.Compare(procName, "sp_executesql", true) != 0) {
				w.Error("Could not find stored procedure '" + procName + procId + "'.", 2812);
				w.Done(0xFE, 0x02, 0);
				return;
			}
			// sp_executesql: the statement, the parameter declarations, then the named values
			var parms = new Dictionary<string, object>();
			for (int i = 2; i < values.Count; i++) parms[values[i].Key] = values[i].Value;
			runner.RunBatch((string)values[0].Value, parms, w, true);
		}
	}

	//*****************************************************************************************************
	// Reads the TDS data types that SqlClient sends as RPC parameter values.
	public class TdsReader
	{
		private readonly byte[] data;
		private int pos;

		public TdsReader(byte[] _data, int _pos) { data = _data; pos = _pos; }
		public bool End { get { return pos >= data.Length; } }
		public byte Byte() { return data[pos++]; }
		public int UShort() { pos += 2; return BitConverter.ToUInt16(data, pos - 2); }
		public byte[] Take(int _count) { byte[] b = new byte[_count]; Array.Copy(data, pos, b, 0, _count); pos += _count; return b; }
		public string Chars(int _count) { return Encoding.Unicode.GetString(Take(_count * 2)); }

		public object TypedValue()
		{
			byte type = Byte();
			switch (type) {
				case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: {   // INTN BITN FLTN MONEYN DATETIMN GUID
					Byte();
					int len = Byte();
					if (len == 0) return DBNull.Value;
					byte[] b = Take(len);
					if (type == 0x26) return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
					if (type == 0x68) return b[0] != 0;
					if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
					if (type == 0x6E) return len == 4 ? BitConverter.ToInt32(b, 0) / 10000m : ((long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
					if (type == 0x24) return new Guid(b);
					if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
				}
				case 0x6A: case 0x6C: {   // DECIMALN NUMERICN
					Byte();
					Byte();
					int scale = Byte();
					int len = Byte();
					if (len == 0) return DBNull.Value;
					bool positive = Byte() == 1;
					decimal value = (decimal)new BigInteger(Take(len - 1), true) / (decimal)BigInteger.Pow(10, scale);
					return positive ? value : -value;
				}
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: {   // NVARCHAR NCHAR VARCHAR CHAR
					int maxLen = UShort();
					Take(5);    // collation
					byte[] b = maxLen == 0xFFFF ? Plp() : Short();
					if (b == null) return DBNull.Value;
					return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
				}
				case 0xA5: case 0xAD: {   // VARBINARY BINARY
					int maxLen = UShort();
					byte[] b = maxLen == 0xFFFF ? Plp() : Short();
					return b == null ? DBNull.Value : b;
				}
				default:
					// Types not listed above, such as date, time, datetime2 or xml, throw here,
					// and Run's catch then closes the connection, while SQL Server accepts them as
					// parameters.
					throw new IOException("RPC parameter type 0x" + type.ToString("X2") + " is not handled by the stand-in");
			}
		}

		private byte[] Short()
		{
			int len = UShort();
			return len == 0xFFFF ? null : Take(len);
		}

		private byte[] Plp()
		{
			ulong total = BitConverter.ToUInt64(Take(8), 0);
			if (total == ulong.MaxValue) return null;
			var b = new MemoryStream();
			int chunk;
			while ((chunk = BitConverter.ToInt32(Take(4), 0)) != 0) b.Write(Take(chunk));
			return b.ToArray();
		}
	}

	//*****************************************************************************************************
	// Builds the tokens of a tabular-result message.
	public class TdsWriter
	{
		private readonly MemoryStream ms = new MemoryStream();

		public byte[] ToArray() { return ms.ToArray(); }
		public void Byte(byte _b) { ms.WriteByte(_b); }
		public void Bytes(byte[] _b) { ms.Write(_b, 0, _b.Length); }
		public void UShort(int _v) { Bytes(BitConverter.GetBytes((ushort)_v)); }
		public void Int(int _v) { Bytes(BitConverter.GetBytes(_v)); }

		public byte[] BVarchar(string _s)
		{
			return new[] { (byte)_s.Length }.Concat(Encoding.Unicode.GetBytes(_s)).ToArray();
		}

		// a token with a USHORT length before its body
		public void Token(byte _token, byte[] _body)
		{
			Byte(_token);
			UShort(_body.Length);
			Bytes(_body);
		}

		public void EnvChange(byte _type, byte[] _newValue, byte[] _oldValue)
		{
			Token(0xE3, new[] { _type }.Concat(_newValue).Concat(_oldValue).ToArray());
		}

		public void Done(byte _token, int _status, long _rowCount)
		{
			Byte(_token);
			UShort(_status);
			UShort(0xC1);
			Bytes(BitConverter.GetBytes(_rowCount));
		}

		public void Error(string _message, int _number)
		{
			var e = new TdsWriter();
			e.Int(_number);
			e.Byte(1);      // state
			e.Byte(16);     // class: an error in the statement
			e.UShort(_message.Length);
			e.Bytes(Encoding.Unicode.GetBytes(_message));
			e.Bytes(e.BVarchar("SQL Server stand-in"));
			e.Byte(0);      // procedure name
			e.Int(1);       // line number
			Token(0xAA, e.ToArray());
		}
	}
}
