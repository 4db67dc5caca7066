/*
 * Stand-in for SQL Server, used by ToolLib's tests and example only: runs the T-SQL of one session
 * on SQLite. It splits a batch into statements, keeps DECLAREd variables, counts BEGIN TRANSACTION
 * and COMMIT the way SQL Server nests them (inside a client's transaction too), evaluates
 * "SELECT @var = expression" and SCOPE_IDENTITY(), turns INT IDENTITY(1,1) into an SQLite
 * autoincrement key, and sends every result as COLMETADATA and ROW tokens in the types the columns
 * were declared with. An SQLite error becomes an ERROR token.
 */
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public class TsqlRunner : IDisposable
	{
		private readonly SqliteConnection db;
		private SqliteTransaction tx;
		private int tranCount;
		private bool clientTransaction;
		private long transactionId;

		public TsqlRunner(string _connectionString)
		{
			db = new SqliteConnection(_connectionString);
			db.Open();
		}

		public void Dispose()
		{
			tx?.Dispose();
			db.Dispose();
		}

		//*****************************************************************************************************
		public void Reset()
		{
			// a reset pooled connection starts with no open transaction
			if (tx != null) tx.Rollback();
			tx = null;
			tranCount = 0;
			clientTransaction = false;
		}

		//*****************************************************************************************************
		public void TransactionRequest(byte[] _payload, int _pos, TdsWriter w)
		{
			int request = BitConverter.ToUInt16(_payload, _pos);
			if (request == 5) {   // TM_BEGIN_XACT
				Begin();
				clientTransaction = true;
				w.EnvChange(8, new byte[] { 8 }.Concat(BitConverter.GetBytes(++transactionId)).ToArray(), new byte[] { 0 });
			}
			else if (request == 7 || request == 8) {   // TM_COMMIT_XACT, TM_ROLLBACK_XACT
				if (tx != null) { if (request == 7) tx.Commit(); else tx.Rollback(); }
				EndTransaction(w, request == 7 ? (byte)9 : (byte)10);
			}
			w.Done(0xFD, 0, 0);
		}

		private void Begin()
		{
			if (tranCount++ == 0) tx = db.BeginTransaction();
		}

		private void EndTransaction(TdsWriter w, byte _envType)
		{
			tx = null;
			tranCount = 0;
			if (clientTransaction) w.EnvChange(_envType, new byte[] { 0 }, new byte[] { 8 }.Concat(BitConverter.GetBytes(transactionId)).ToArray());
			clientTransaction = false;
		}

		//*****************************************************************************************************
		public void RunBatch(string _sql, Dictionary<string, object> _parms, TdsWriter w, bool _rpc)
		{
			byte doneToken = (byte)(_rpc ? 0xFF : 0xFD);
			var variables = new Dictionary<string, object>(_parms, StringComparer.OrdinalIgnoreCase);
			foreach (string statement in Split(_sql)) {
				try {
					RunStatement(statement, variables, w, doneToken);
				}
				catch (Exception ex) when (ex is SqliteException || ex is FormatException || ex is InvalidCastException || ex is OverflowException) {
					// Every SQLite or conversion error goes out as number 50000 with class 16, not
					// the number SQL Server gives the same fault. SQL Server, with XACT_ABORT off,
					// ends only the failing statement for many errors, such as a constraint
					// violation, runs the rest of the batch and keeps the transaction open.
					w.Error(ex.Message, 50000);
					// the batch stops; a transaction that the batch itself opened is rolled back
					if (tx != null && !clientTransaction) { tx.Rollback(); tx = null; tranCount = 0; }
					w.Done(doneToken, 0x03, 0);
					break;
				}
			}
			if (_rpc) {
				w.Byte(0x79);
				w.Int(0);
				w.Done(0xFE, 0, 0);
			}
			else w.Done(0xFD, 0, 0);
		}

		//*****************************************************************************************************
		// Splits at ';' and at a new line that starts another statement, outside quotes and brackets.
		private static readonly Regex statementStart = new Regex(@"^\s*(SELECT|INSERT|UPDATE|DELETE|BEGIN|COMMIT|ROLLBACK|DECLARE|CREATE|DROP)\b", RegexOptions.IgnoreCase);

		public static List<string> Split(string _sql)
		{
			var list = new List<string>();
			var current = new StringBuilder();
			char quote = '\0';
			int depth = 0;
			for (int i = 0; i < _sql.Length; i++) {
				char c = _sql[i];
				if (quote != '\0') { if (c == quote) quote = '\0'; }
				else if (c == '\'' || c == '"') quote = c;
				else if (c == '[') quote = ']';
				else if (c == '(') depth++;
				else if (c == ')') depth--;
				else if (depth == 0 && (c == ';' || (c == '\n' && statementStart.IsMatch(_sql.Substring(i + 1))))) {
					list.Add(current.ToString());
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			list.Add(current.ToString());
			return list.Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
		}

		//*****************************************************************************************************
		private void RunStatement(string _statement, Dictionary<string, object> _variables, TdsWriter w, byte _doneToken)
		{
			Match m;
			if ((m = Regex.Match(_statement, @"^DECLARE\s+(@\w+)\s+(\w+)", RegexOptions.IgnoreCase)).Success) {
				// The declared type is not kept. The variable starts as NULL, as in SQL Server,
				// but a later SELECT @var = ... stores whatever type SQLite returns instead of
				// converting it to the declared type.
				_variables[m.Groups[1].Value] = DBNull.Value;
			}
			else if (Regex.IsMatch(_statement, @"^BEGIN\s+TRAN(SACTION)?\b", RegexOptions.IgnoreCase)) {
				Begin();
			}
			else if (Regex.IsMatch(_statement, @"^COMMIT(\s+TRAN(SACTION)?)?\b", RegexOptions.IgnoreCase)) {
				if (tranCount == 0) throw new SqliteException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 1);
				if (--tranCount == 0) { tx.Commit(); EndTransaction(w, 9); }
			}
			else if (Regex.IsMatch(_statement, @"^ROLLBACK(\s+TRAN(SACTION)?)?\b", RegexOptions.IgnoreCase)) {
				if (tranCount == 0) throw new SqliteException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 1);
				tx.Rollback();
				EndTransaction(w, 10);
			}
			else if ((m = Regex.Match(_statement, @"^SELECT\s+(@\w+)\s*=\s*(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success) {
				// a variable assignment: evaluated on SQLite, no result set
				using (SqliteCommand cmd = Command("SELECT " + m.Groups[2].Value, _variables)) {
					_variables[m.Groups[1].Value] = cmd.ExecuteScalar() ?? DBNull.Value;
				}
				w.Done(_doneToken, 0x01, 0);
			}
			else {
				using (SqliteCommand cmd = Command(_statement, _variables))
				using (SqliteDataReader reader = cmd.ExecuteReader()) {
					if (reader.FieldCount > 0) {
						int rows = WriteResult(reader, w);
						w.Done(_doneToken, 0x11, rows);
					}
					else if (reader.RecordsAffected >= 0) w.Done(_doneToken, 0x11, reader.RecordsAffected);
					else w.Done(_doneToken, 0x01, 0);
				}
			}
		}

		//*****************************************************************************************************
		// T-SQL that SQLite reads otherwise: INT IDENTITY(1,1), (MAX), N'..', SCOPE_IDENTITY().
		private SqliteCommand Command(string _statement, Dictionary<string, object> _variables)
		{
			// The seed and increment are dropped, so the key always numbers from 1 by 1, whatever
			// IDENTITY(seed, increment) said.
			string sql = Regex.Replace(_statement, @"\bINT(EGER)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
			// last_insert_rowid() is the last row id inserted on this connection. It is not
			// limited to the current scope as SCOPE_IDENTITY() is, and it gives 0 rather than NULL
			// when nothing has been inserted.
			sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", RegexOptions.IgnoreCase);
			SqliteCommand cmd = db.CreateCommand();
			cmd.Transaction = tx;
			cmd.CommandText = sql;
			foreach (var v in _variables) {
				if (Regex.IsMatch(sql, Regex.Escape(v.Key) + @"\b", RegexOptions.IgnoreCase)) cmd.Parameters.AddWithValue(v.Key, v.Value);
			}
			return cmd;
		}

		//*****************************************************************************************************
		private int WriteResult(SqliteDataReader _reader, TdsWriter w)
		{
			var rows = new List<object[]>();
			while (_reader.Read()) {
				object[] row = new object[_reader.FieldCount];
				_reader.GetValues(row);
				rows.Add(row);
			}
			var columns = new ResultColumn[_reader.FieldCount];
			System.Data.DataTable schema = _reader.GetSchemaTable();
			for (int i = 0; i < columns.Length; i++) {
				int n = i;
				// a table column keeps its declared type; an expression is typed from its values
				string declared = schema.Rows[i]["BaseColumnName"] is string column ? DeclaredType((string)schema.Rows[i]["BaseTableName"], column) : null;
				columns[i] = new ResultColumn(_reader.GetName(i), declared, rows.Select(r => r[n]));
			}
			w.Byte(0x81);
			w.UShort(columns.Length);
			foreach (ResultColumn c in columns) c.WriteMetadata(w);
			foreach (object[] row in rows) {
				w.Byte(0xD1);
				for (int i = 0; i < columns.Length; i++) columns[i].WriteValue(w, row[i]);
			}
			return rows.Count;
		}

		//*****************************************************************************************************
		// the type as CREATE TABLE wrote it, with its precision and scale
		private string DeclaredType(string _table, string _column)
		{
			using (SqliteCommand cmd = db.CreateCommand()) {
				cmd.Transaction = tx;
				cmd.CommandText = "SELECT type FROM pragma_table_info(@table) WHERE name = @column";
				cmd.Parameters.AddWithValue("@table", _table);
				cmd.Parameters.AddWithValue("@column", _column);
				return cmd.ExecuteScalar() as string;
			}
		}
	}

	//*****************************************************************************************************
	// One column of a result: its SQL Server type from the declared type, or from its values.
	public class ResultColumn
	{
		private readonly string name;
		private readonly char kind;     // i int, b bit, f float, d decimal, t datetime, g guid, x varbinary, s nvarchar
		private readonly int length, precision = 18, scale;

		public ResultColumn(string _name, string _declared, IEnumerable<object> _values)
		{
			name = _name;
			string t = (_declared ?? "").ToUpperInvariant();
			object sample = _values.FirstOrDefault(v => v != null && v != DBNull.Value);
			if (t == "" || t == "INTEGER" && !_values.All(v => v is long || v == null || v == DBNull.Value)) {
				t = sample is long ? (_values.All(v => !(v is long l) || (l >= int.MinValue && l <= int.MaxValue)) ? "INT" : "BIGINT")
					: sample is double ? "FLOAT" : sample is byte[] ? "VARBINARY" : "NVARCHAR";
			}
			if (t.Contains("UNIQUEIDENTIFIER")) kind = 'g';
			else if (t.Contains("BIGINT")) { kind = 'i'; length = 8; }
			else if (t.Contains("SMALLINT")) { kind = 'i'; length = 2; }
			else if (t.Contains("TINYINT")) { kind = 'i'; length = 1; }
			else if (t.Contains("INT")) { kind = 'i'; length = 4; }
			else if (t.Contains("BIT")) kind = 'b';
			else if (t.Contains("DECIMAL") || t.Contains("NUMERIC") || t.Contains("MONEY")) {
				kind = 'd';
				Match m = Regex.Match(t, @"\(\s*(\d+)\s*(,\s*(\d+))?");
				if (m.Success) { precision = int.Parse(m.Groups[1].Value); scale = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0; }
				else if (t.Contains("MONEY")) { precision = 19; scale = 4; }
			}
			else if (t.Contains("FLOAT") || t.Contains("REAL") || t.Contains("DOUBLE")) kind = 'f';
			else if (t.Contains("DATE") || t.Contains("TIME")) kind = 't';
			else if (t.Contains("BINARY") || t.Contains("IMAGE") || t.Contains("BLOB")) kind = 'x';
			else kind = 's';
		}

		public void WriteMetadata(TdsWriter w)
		{
			w.Int(0);           // user type
			w.UShort(0x0001);   // nullable
			switch (kind) {
				case 'i': w.Byte(0x26); w.Byte((byte)length); break;
				case 'b': w.Byte(0x68); w.Byte(1); break;
				case 'f': w.Byte(0x6D); w.Byte(8); break;
				case 'd': w.Byte(0x6A); w.Byte(17); w.Byte((byte)precision); w.Byte((byte)scale); break;
				case 't': w.Byte(0x6F); w.Byte(8); break;
				case 'g': w.Byte(0x24); w.Byte(16); break;
				case 'x': w.Byte(0xA5); w.UShort(8000); break;
				// Every text column is described as nvarchar with an 8000-byte maximum, whatever
				// length CREATE TABLE gave it.
				default: w.Byte(0xE7); w.UShort(8000); w.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
			}
			w.Bytes(w.BVarchar(name));
		}

		public void WriteValue(TdsWriter w, object _value)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			bool isNull = _value == null || _value == DBNull.Value;
			if (kind == 'x' || kind == 's') {
				if (isNull) { w.UShort(0xFFFF); return; }
				byte[] b = kind == 'x' ? (_value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(_value, inv))) : Encoding.Unicode.GetBytes(Convert.ToString(_value, inv));
				w.UShort(b.Length);
				w.Bytes(b);
				return;
			}
			if (isNull) { w.Byte(0); return; }
			byte[] v;
			switch (kind) {
				case 'i':
					long l = Convert.ToInt64(_value, inv);
					v = BitConverter.GetBytes(l).Take(length).ToArray();
					break;
				case 'b': v = new[] { (byte)(Convert.ToInt64(_value, inv) != 0 ? 1 : 0) }; break;
				case 'f': v = BitConverter.GetBytes(Convert.ToDouble(_value, inv)); break;
				case 'd': {
					decimal d = Math.Round(Convert.ToDecimal(_value, inv), scale);
					byte[] magnitude = new BigInteger(Math.Abs(d) * (decimal)BigInteger.Pow(10, scale)).ToByteArray(true, false);
					v = new byte[17];
					v[0] = (byte)(d < 0 ? 0 : 1);
					Array.Copy(magnitude, 0, v, 1, magnitude.Length);
					break;
				}
				case 't': {
					DateTime t = _value is DateTime dt ? dt : DateTime.Parse(Convert.ToString(_value, inv), inv);
					TimeSpan span = t - new DateTime(1900, 1, 1);
					v = BitConverter.GetBytes(span.Days).Concat(BitConverter.GetBytes((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3))).ToArray();
					break;
				}
				default:
					v = (_value is byte[] g ? new Guid(g) : Guid.Parse(Convert.ToString(_value, inv))).ToByteArray();
					break;
			}
			w.Byte((byte)v.Length);
			w.Bytes(v);
		}
	}
}
