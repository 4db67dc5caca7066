/*
 * Jobs 8-14, and DatabaseAll's text and parameters: rows written through DbFunctionsAll to the SQL
 * Server stand-in and read back from it; on the library's own connection, on the caller's open
 * connection, and in the caller's transaction; a refused statement returns 0 and is logged, and a
 * refused form save keeps its row to save again or cancel.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

namespace ToolLib.Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// The identity starts at 1 and steps by 1, so in a fresh table the n-th inserted row gets
		/// Id n; the expected Ids in these tests, such as 2 after one seeded row, follow from this.
		/// </summary>
		private const string identityColumns = "[Id] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50), [Qty] INT";
		/// <summary>
		/// This table has no key or identity, so each call names which of A, B and C act as keys.
		/// </summary>
		private const string keyColumns = "[A] INT, [B] INT, [C] INT, [Name] NVARCHAR(50)";

		/// <summary>
		/// Reads the value straight from the database, not from the DataTable, so assertions see
		/// what was stored. The _where text is pasted into the SQL as is.
		/// </summary>
		private static object Value(DataTable _dt, string _column, string _where)
		{
			return TestSupport.Scalar("SELECT [" + _column + "] FROM [" + _dt.TableName + "] WHERE " + _where);
		}

		private static int Count(DataTable _dt)
		{
			return Convert.ToInt32(TestSupport.Scalar("SELECT COUNT(*) FROM [" + _dt.TableName + "]"));
		}

		// a bound form's new row: AddNew, InitRecord, values set
		private static void AddNew(BindingSource _bs, DataTable _dt, string _name)
		{
			// AddNew returns the view of the new row, which is still pending in the BindingSource.
			DataRowView rv = (DataRowView)_bs.AddNew();
			_bs.Position = _bs.Count - 1;     // Mono's BindingSource does not always move to the new row
			// InitRecord fills per-type blanks and leaves column 0, the identity Id, alone.
			DbFunctionsAll.InitRecord(_dt, rv.Row);
			rv["Name"] = _name;
			rv["Qty"] = 1;
		}

		[Fact]
		public void FormSaveInsertsWithItsKeyThenUpdatesAndCancelRollsBack()
		{
			// The seeded row 'old' takes Id 1, so the form's first new row gets Id 2.
			DataTable dt = TestSupport.Table(identityColumns, "([Name]) VALUES ('old')");
			BindingSource bs = new BindingSource(dt.DataSet, dt.TableName);
			AddNew(bs, dt, "new");
			// Saving a new row returns its identity, 2, and writes that value back into the
			// DataTable row, as the next line checks.
			Assert.Equal(2, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal(2, dt.Rows[1]["Id"]);
			Assert.Equal("new", Value(dt, "Name", "[Id]=2"));

			((DataRowView)bs.Current)["Name"] = "edited";
			// Saving an edited existing row returns 1; here the call passes the "DbConnect"
			// settings key.
			Assert.Equal(1, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id", "DbConnect"));
			Assert.Equal("edited", Value(dt, "Name", "[Id]=2"));
			// A further save with no pending change is expected to return 3, not 1.
			Assert.Equal(3, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id"));

			((DataRowView)bs.Current)["Name"] = "dropped";
			// Cancel of an edit returns 3, and the row goes back to its saved name, "edited".
			Assert.Equal(3, DbFunctionsAll.DoInsertUpdateCancel("cancel", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal("edited", dt.Rows[1]["Name"]);
			AddNew(bs, dt, "dropped");
			// Cancel of a new row returns 4 and removes it, leaving the two saved rows.
			Assert.Equal(4, DbFunctionsAll.DoInsertUpdateCancel("cancel", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal(2, dt.Rows.Count);

			AddNew(bs, dt, "named");
			// The cancelled row never reached the database, so this insert gets Id 3.
			Assert.Equal(3, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id", "DbConnect"));
			Assert.Equal("named", Value(dt, "Name", "[Id]=3"));
		}

		[Fact]
		public void DoInsertReturnsTheIdentityKeyOrOne()
		{
			DataTable dt = TestSupport.Table(identityColumns);
			dt.Rows.Add(DBNull.Value, "a", 5);
			// With true as the last argument, the call returns the new identity and writes it into
			// column 0 of row 0.
			Assert.Equal(1, DbFunctionsAll.DoInsert(dt, 0, 0, true));
			Assert.Equal(1, dt.Rows[0][0]);
			dt.Rows.Add(DBNull.Value, "b", 6);
			// The first argument after the table is the row index; row 1 gets identity 2, and its
			// Qty 6 is stored.
			Assert.Equal(2, DbFunctionsAll.DoInsert(dt, 1, 0, true, "DbConnect"));
			Assert.Equal(6, Value(dt, "Qty", "[Id]=2"));

			DataTable keyed = TestSupport.Table(keyColumns);
			keyed.Rows.Add(1, 2, 3, "x");
			// With false on the table without an identity, a successful insert returns 1, and all
			// three key columns are stored as given.
			Assert.Equal(1, DbFunctionsAll.DoInsert(keyed, 0, 0, false));
			Assert.Equal("x", Value(keyed, "Name", "[A]=1 AND [B]=2 AND [C]=3"));
		}

		[Fact]
		public void DoInsertStoresNullAsNull()
		{
			DataTable dt = TestSupport.Table(identityColumns);
			dt.Rows.Add(DBNull.Value, DBNull.Value, 5);
			Assert.Equal(1, DbFunctionsAll.DoInsert(dt, 0, 0, true));
			// DBNull in Name is stored as SQL NULL, which is checked with IS NULL because Value's
			// WHERE could not match it by equality.
			Assert.Equal(1, Convert.ToInt32(TestSupport.Scalar("SELECT COUNT(*) FROM [" + dt.TableName + "] WHERE [Name] IS NULL")));
		}

		[Fact]
		public void DoUpdateByOneOrSeveralKeys()
		{
			// Both rows share A=1, so only the key pair A and B picks out the second row.
			DataTable dt = TestSupport.Table(keyColumns, "VALUES (1, 1, 0, 'a')", "VALUES (1, 2, 0, 'b')");
			dt.Rows[1]["Name"] = "by two keys";
			// "A|B" lists both keys, separated by a pipe; only row B=2 changes, and row 'a' keeps
			// its name.
			Assert.Equal(1, DbFunctionsAll.DoUpdate(dt, 1, 0, false, "A|B"));
			Assert.Equal("by two keys", Value(dt, "Name", "[B]=2"));
			Assert.Equal("a", Value(dt, "Name", "[B]=1"));

			dt.Rows[0]["Name"] = "by one key";
			dt.Rows[0]["C"] = 7;
			// The key is B alone, and the change to column C goes out in the same update.
			Assert.Equal(1, DbFunctionsAll.DoUpdate(dt, 0, 0, false, "B", "DbConnect"));
			Assert.Equal("by one key", Value(dt, "Name", "[B]=1"));
		}

		[Fact]
		public void DoUpdateFromFieldTwoLeavesTheFirstColumnsAndWithoutKeySendsNothing()
		{
			DataTable dt = TestSupport.Table(keyColumns, "VALUES (1, 1, 0, 'a')");
			dt.Rows[0]["B"] = 5;
			dt.Rows[0]["Name"] = "z";
			// A start field of 2 leaves columns 0 and 1 (A and B) out of the update. B stays 1 in
			// the database while Name becomes "z".
			Assert.Equal(1, DbFunctionsAll.DoUpdate(dt, 0, 2, false, "A"));
			Assert.Equal(1, Value(dt, "B", "[A]=1"));
			Assert.Equal("z", Value(dt, "Name", "[A]=1"));

			dt.Rows[0]["Name"] = "not sent";
			// An empty key list sends nothing and returns 0, so the database keeps "z".
			Assert.Equal(0, DbFunctionsAll.DoUpdate(dt, 0, 0, false, ""));
			Assert.Equal("z", Value(dt, "Name", "[A]=1"));
		}

		[Fact]
		public void DoDeleteByOneTwoOrThreeKeysAndByOriginalValues()
		{
			// Seven rows: each call deletes one of the first six by index, and only 'g' (A=7)
			// remains at the end.
			DataTable dt = TestSupport.Table(keyColumns, "VALUES (1, 1, 1, 'a')", "VALUES (2, 1, 1, 'b')", "VALUES (3, 1, 1, 'c')", "VALUES (4, 2, 2, 'd')", "VALUES (5, 1, 1, 'e')", "VALUES (6, 1, 1, 'f')", "VALUES (7, 1, 1, 'g')");
			Assert.Equal(1, DbFunctionsAll.DoDelete(dt, 0, "A"));
			Assert.Equal(1, DbFunctionsAll.DoDelete(dt, 1, "A", "B"));
			Assert.Equal(1, DbFunctionsAll.DoDelete(dt, 2, "A", "B", "C"));
			// Row index 3 is (4, 2, 2, 'd'), matched here by the pipe list "A|B".
			Assert.Equal(1, DbFunctionsAll.DoDeleteDBParm(dt, 3, "A|B", "DbConnect"));
			// Rows 4 and 5 are marked deleted in the DataTable first, so their values are readable
			// only as original versions. Each delete still removes one database row.
			dt.Rows[4].Delete();
			dt.Rows[5].Delete();
			Assert.Equal(1, DbFunctionsAll.DoDeleteDBParm(dt, 4, "A", "B", "DbConnect"));
			Assert.Equal(1, DbFunctionsAll.DoDeleteDBParm(dt, 5, "A", "B", "C", "DbConnect"));
			Assert.Equal(1, Count(dt));
			Assert.Equal("g", Value(dt, "Name", "[A]=7"));
		}

		[Fact]
		public void CallsOnTheCallersOpenConnection()
		{
			DataTable dt = TestSupport.Table(identityColumns, "([Name]) VALUES ('a')");
			BindingSource bs = new BindingSource(dt.DataSet, dt.TableName);
			using (SqlConnection cnn = new SqlConnection(TestSupport.Connect)) {
				cnn.Open();
				AddNew(bs, dt, "form");
				// The _WOC overloads run on the caller's already open connection; the new form row
				// gets Id 2.
				Assert.Equal(2, DbFunctionsAll.DoInsertUpdateCancel_WOC("save", bs, dt.DataSet, dt.TableName, 0, true, "Id", cnn));
				dt.Rows.Add(DBNull.Value, "plain", 1);
				Assert.Equal(3, DbFunctionsAll.DoInsert_WOC(dt, 2, 0, true, cnn));
				dt.Rows[0]["Name"] = "updated";
				Assert.Equal(1, DbFunctionsAll.DoUpdate_WOC(dt, 0, 0, true, "Id", cnn));
				dt.Rows[1]["Name"] = "by row";
				// DoUpdate_DataRow takes the row itself instead of a table and an index.
				Assert.Equal(1, DbFunctionsAll.DoUpdate_DataRow(dt.Rows[1], 0, true, "Id", cnn));
				// Deletes row index 2, the 'plain' row with Id 3, leaving two database rows.
				Assert.Equal(1, DbFunctionsAll.DoDelete_WOC(dt, 2, "Id", cnn));
				// The connection is still open after every call, so these overloads leave it for
				// the caller to close.
				Assert.Equal(ConnectionState.Open, cnn.State);
			}
			Assert.Equal("updated", Value(dt, "Name", "[Id]=1"));
			Assert.Equal("by row", Value(dt, "Name", "[Id]=2"));
			Assert.Equal(2, Count(dt));
		}

		[Fact]
		public void CallsOnAClosedConnectionLogAndSendNothing()
		{
			DataTable dt = TestSupport.Table(identityColumns, "([Name]) VALUES ('a')");
			int before = TestSupport.ReadLog().Length;
			using (SqlConnection cnn = new SqlConnection(TestSupport.Connect)) {
				dt.Rows.Add(DBNull.Value, "b", 1);
				// The connection is never opened: each call returns 0 and logs "SQLconnection not
				// open!", and the database keeps its one row named 'a'.
				Assert.Equal(0, DbFunctionsAll.DoInsert_WOC(dt, 1, 0, true, cnn));
				dt.Rows[0]["Name"] = "changed";
				Assert.Equal(0, DbFunctionsAll.DoUpdate_WOC(dt, 0, 0, true, "Id", cnn));
				Assert.Equal(0, DbFunctionsAll.DoUpdate_DataRow(dt.Rows[0], 0, true, "Id", cnn));
				Assert.Equal(0, DbFunctionsAll.DoDelete_WOC(dt, 0, "Id", cnn));
			}
			Assert.Contains("SQLconnection not open!", TestSupport.ReadLog().Substring(before));
			Assert.Equal("a", Value(dt, "Name", "[Id]=1"));
			Assert.Equal(1, Count(dt));
		}

		[Fact]
		public void CallsInTheCallersTransactionLastOnlyWhenCommitted()
		{
			// Two seeded rows take Ids 1 and 2, so the form's new row gets Id 3.
			DataTable dt = TestSupport.Table(identityColumns, "([Name]) VALUES ('a')", "([Name]) VALUES ('b')");
			BindingSource bs = new BindingSource(dt.DataSet, dt.TableName);
			using (SqlConnection cnn = new SqlConnection(TestSupport.Connect)) {
				cnn.Open();
				SqlTransaction tran = cnn.BeginTransaction();
				AddNew(bs, dt, "committed");
				Assert.Equal(3, DbFunctionsAll.DoInsertUpdateCancelTA("save", bs, dt.DataSet, dt.TableName, 0, true, "Id", cnn, tran));
				Assert.Equal(3, dt.Rows[2]["Id"]);
				dt.Rows[0]["Name"] = "a2";
				Assert.Equal(1, DbFunctionsAll.DoUpdateTA(dt, 0, 0, true, "Id", cnn, tran));
				// Deletes row index 1, Id 2, inside the transaction.
				Assert.Equal(1, DbFunctionsAll.DoDeleteTA(dt, 1, "Id", cnn, tran));
				tran.Commit();

				tran = cnn.BeginTransaction();
				dt.Rows.Add(DBNull.Value, "rolled back", 1);
				Assert.Equal(4, DbFunctionsAll.DoInsertTA(dt, 3, 0, true, cnn, tran));
				dt.Rows[0]["Name"] = "rolled back";
				Assert.Equal(1, DbFunctionsAll.DoUpdateTA(dt, 0, 0, true, "Id", cnn, tran));
				// The rollback undoes both the insert and the rename made in this second
				// transaction.
				tran.Rollback();

				// the overloads without a transaction run the identity batch on the open connection
				dt.Rows[0]["Name"] = "a3";
				AddNew(bs, dt, "own batch");
				// This overload takes a settings key and an open connection but no transaction.
				Assert.Equal(4, DbFunctionsAll.DoInsertUpdateCancelTA("save", bs, dt.DataSet, dt.TableName, 0, true, "Id", "DbConnect", cnn));
				Assert.Equal(1, DbFunctionsAll.DoUpdateTA(dt, 0, 0, true, "Id", "DbConnect", cnn));
				dt.Rows.Add(DBNull.Value, "x", 1);
				Assert.Equal(5, DbFunctionsAll.DoInsertTA(dt, dt.Rows.Count - 1, 0, true, "DbConnect", cnn));
			}
			// Id 1 shows "a3" from the later update, not the rolled-back name. Ids 1 and 3 from
			// the committed work, plus the rows inserted at 342 and 345, make the count of four.
			Assert.Equal("a3", Value(dt, "Name", "[Id]=1"));
			Assert.Equal("committed", Value(dt, "Name", "[Id]=3"));
			Assert.Equal(4, Count(dt));
		}

		[Fact]
		public void DeletesOnTheCallersConnection()
		{
			// Every row has B=1 and C=1 except as keyed by A, so each delete includes A to pick
			// out one row.
			DataTable dt = TestSupport.Table(keyColumns, "VALUES (1, 1, 1, 'a')", "VALUES (2, 1, 1, 'b')", "VALUES (3, 1, 1, 'c')", "VALUES (4, 1, 1, 'd')", "VALUES (5, 1, 1, 'e')", "VALUES (6, 1, 1, 'f')", "VALUES (7, 1, 1, 'g')");
			using (SqlConnection cnn = new SqlConnection(TestSupport.Connect)) {
				cnn.Open();
				Assert.Equal(1, DbFunctionsAll.DoDeleteTA(dt, 0, "A", cnn));
				Assert.Equal(1, DbFunctionsAll.DoDeleteTA(dt, 1, "A", "B", cnn));
				Assert.Equal(1, DbFunctionsAll.DoDeleteTA(dt, 2, "A", "B", "C", cnn));
				// Row index 3 is matched by the pipe list "A|C".
				Assert.Equal(1, DbFunctionsAll.DoDeleteDBParmTA(dt, 3, "A|C", "DbConnect", cnn));
				dt.Rows[4].Delete();
				dt.Rows[5].Delete();
				Assert.Equal(1, DbFunctionsAll.DoDeleteDBParmTA(dt, 4, "A", "B", "DbConnect", cnn));
				Assert.Equal(1, DbFunctionsAll.DoDeleteDBParmTA(dt, 5, "A", "B", "C", "DbConnect", cnn));
			}
			Assert.Equal(1, Count(dt));
		}

		[Fact]
		public void RefusedStatementReturnsZeroAndIsLogged()
		{
			DataTable dt = TestSupport.Table(identityColumns);
			// The table name is changed to one that does not exist in the database, so every
			// statement is refused while the DataTable keeps its columns and row.
			dt.TableName = "NoSuchTable";
			dt.Rows.Add(DBNull.Value, "a", 1);
			int before = TestSupport.ReadLog().Length;
			Assert.Equal(0, DbFunctionsAll.DoInsert(dt, 0, 0, true));
			// The refused insert logs an entry that names the method.
			Assert.Contains("ToolLib:DbFuncfionsAll:DoInsert: ", TestSupport.ReadLog().Substring(before));
			Assert.Equal(0, DbFunctionsAll.DoUpdate(dt, 0, 0, true, "Id"));
			Assert.Equal(0, DbFunctionsAll.DoUpdate(dt, 0, 0, true, "Id", "DbConnect"));
			Assert.Equal(0, DbFunctionsAll.DoDelete(dt, 0, "Id"));
			Assert.Equal(0, DbFunctionsAll.DoDelete(dt, 0, "Id", "Name", "Qty"));
			using (SqlConnection cnn = new SqlConnection(TestSupport.Connect)) {
				cnn.Open();
				Assert.Equal(0, DbFunctionsAll.DoUpdateTA(dt, 0, 0, true, "Id", "DbConnect", cnn));
				SqlTransaction tran = cnn.BeginTransaction();
				Assert.Equal(0, DbFunctionsAll.DoUpdateTA(dt, 0, 0, true, "Id", cnn, tran));
				Assert.Equal(0, DbFunctionsAll.DoDeleteTA(dt, 0, "Id", cnn, tran));
				// The rollback ends the transaction opened for the two refused calls.
				tran.Rollback();
			}
		}

		[Fact]
		public void RefusedFormSaveKeepsTheRowToSaveAgainOrCancel()
		{
			DataTable dt = TestSupport.Table(identityColumns, "([Name]) VALUES ('a')");
			dt.TableName = "NoSuchTable";
			BindingSource bs = new BindingSource(dt.DataSet, dt.TableName);
			((DataRowView)bs.Current)["Name"] = "edited";
			// The refused save returns 0 and leaves the row Modified, so it can be saved again or
			// cancelled.
			Assert.Equal(0, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal(DataRowState.Modified, dt.Rows[0].RowState);
			// Cancel of the edit still returns 3 when the save was refused.
			Assert.Equal(3, DbFunctionsAll.DoInsertUpdateCancel("cancel", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			AddNew(bs, dt, "new");
			// A refused save of a new row keeps it in the Added state.
			Assert.Equal(0, DbFunctionsAll.DoInsertUpdateCancel("save", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal(DataRowState.Added, dt.Rows[1].RowState);
			// Cancel then removes the new row, leaving the one seeded row.
			Assert.Equal(4, DbFunctionsAll.DoInsertUpdateCancel("cancel", bs, dt.DataSet, dt.TableName, 0, true, "Id"));
			Assert.Equal(1, dt.Rows.Count);
		}
	}
}
