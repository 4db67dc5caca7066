/*
 * Jobs 4-7: typed values read from DataRows with their blanks, InitRecord, ClearBindingInControl and
 * DataTableMergeRows, with the fallbacks and the error path they document.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace ToolLib.Tests
{
	public class DataRowTests
	{
		/// <summary>
		/// Builds a one-column table of the given type and adds one row holding _value; Rows.Add
		/// returns that new row, so each assertion reads a fresh row and no state is shared between
		/// them.
		/// </summary>
		private static DataRow Row(string _column, Type _type, object _value)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add(_column, _type);
			return dt.Rows.Add(_value);
		}

		[Fact]
		public void BlankFieldValueReadsTextAndCutsItsLength()
		{
			Assert.Equal("ABCDEFG", DbFunctionsAll.BlankFieldValue(Row("S", typeof(string), "ABCDEFG"), "S"));
			// With a length of 4, "ABCDEFG" is cut to its first four characters, "ABCD". The next
			// line shows that a value shorter than the limit comes back whole.
			Assert.Equal("ABCD", DbFunctionsAll.BlankFieldValue(Row("S", typeof(string), "ABCDEFG"), "S", 4));
			Assert.Equal("ABC", DbFunctionsAll.BlankFieldValue(Row("S", typeof(string), "ABC"), "S", 4));
			// A DBNull value reads as the empty string. The next line shows that a column name
			// absent from the row also gives "" rather than an exception.
			Assert.Equal("", DbFunctionsAll.BlankFieldValue(Row("S", typeof(string), DBNull.Value), "S"));
			Assert.Equal("", DbFunctionsAll.BlankFieldValue(Row("S", typeof(string), "x"), "Missing", 4));
		}

		[Fact]
		public void IntReadersGiveZeroForAnotherIntegerTypeAMissingColumnAndDBNull()
		{
			Assert.Equal(5, DbFunctionsAll.BlankIntFieldValue(Row("I", typeof(int), 5), "I"));
			// A long column holding 5 still gives 0, so the int reader is expected to read only an
			// int and not to convert from another integer type.
			Assert.Equal(0, DbFunctionsAll.BlankIntFieldValue(Row("I", typeof(long), 5L), "I"));
			Assert.Equal(0, DbFunctionsAll.BlankIntFieldValue(Row("I", typeof(int), DBNull.Value), "I"));
			Assert.Equal(7, DbFunctionsAll.BlankInt16FieldValue(Row("I", typeof(short), (short)7), "I"));
			// The Int16 reader behaves the same way: an int column gives 0, and so does a missing
			// column on the next line.
			Assert.Equal(0, DbFunctionsAll.BlankInt16FieldValue(Row("I", typeof(int), 5), "I"));
			Assert.Equal(0, DbFunctionsAll.BlankInt16FieldValue(Row("I", typeof(short), (short)7), "Missing"));
		}

		[Fact]
		public void DecimalReadersConvertOtherNumbersAndGiveZeroForText()
		{
			// The currency reader converts an int 12 to 12m but gives 0m for text that is not a
			// number.
			Assert.Equal(12m, DbFunctionsAll.BlankCurrenCyFieldValue(Row("D", typeof(int), 12), "D"));
			Assert.Equal(0m, DbFunctionsAll.BlankCurrenCyFieldValue(Row("D", typeof(string), "abc"), "D"));
			Assert.Equal(1.25m, DbFunctionsAll.BlankDecFieldValue(Row("D", typeof(decimal), 1.25m), "D"));
			// A double 2.5 converts to exactly 2.5m because 2.5 has an exact binary form.
			Assert.Equal(2.5m, DbFunctionsAll.BlankDecFieldValue(Row("D", typeof(double), 2.5), "D"));
			Assert.Equal(0m, DbFunctionsAll.BlankDecFieldValue(Row("D", typeof(decimal), DBNull.Value), "D"));
		}

		[Fact]
		public void DateReadersKeepTheTimeAndRaiseEarlyOrMissingDatesTo1900()
		{
			DateTime floor = new DateTime(1900, 1, 1);
			DateTime value = new DateTime(2024, 5, 6, 7, 8, 9);
			Assert.Equal(value, DbFunctionsAll.BlankDateFieldValue(Row("T", typeof(DateTime), value), "T"));
			// A date before the floor is raised to exactly midnight of 1900-01-01, so its 10:00
			// time is not kept. A column that holds text gives the same floor on the next line.
			Assert.Equal(floor, DbFunctionsAll.BlankDateFieldValue(Row("T", typeof(DateTime), new DateTime(1850, 3, 3, 10, 0, 0)), "T"));
			Assert.Equal(floor, DbFunctionsAll.BlankDateFieldValue(Row("T", typeof(string), "x"), "T"));
			Assert.Equal(value, DbFunctionsAll.BlankDateTimeFieldValue(Row("T", typeof(DateTime), value), "T"));
			Assert.Equal(floor, DbFunctionsAll.BlankDateTimeFieldValue(Row("T", typeof(DateTime), DBNull.Value), "T"));
		}

		[Fact]
		public void InitRecordFillsPerTypeBlanksAndLeavesColumnZero()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Id", typeof(int));
			dt.Columns.Add("L", typeof(long));
			dt.Columns.Add("F", typeof(float));
			dt.Columns.Add("Tm", typeof(TimeSpan));
			dt.Columns.Add("N", typeof(int));
			dt.Columns.Add("S", typeof(string));
			dt.Columns.Add("D", typeof(decimal));
			dt.Columns.Add("T", typeof(DateTime));
			dt.Columns.Add("B", typeof(bool));
			// Every column starts with a non-blank value, so each blank in the expected array
			// shows a real reset.
			DataRow row = dt.Rows.Add(9, 8L, 2.5f, TimeSpan.FromHours(1), 4, "x", 1.5m, DateTime.Now, true);
			// InitRecord returns the very row it was given, not a copy.
			Assert.Same(row, DbFunctionsAll.InitRecord(dt, row));
			// Expected per column: Id, at column 0, keeps 9; long becomes 0L; float becomes 0f;
			// TimeSpan and DateTime become DBNull; int becomes 0; string becomes ""; decimal
			// becomes 0m; bool becomes false.
			Assert.Equal(new object[] { 9, 0L, 0f, DBNull.Value, 0, "", 0m, DBNull.Value, false }, row.ItemArray);
		}

		[Fact]
		public void ClearBindingInControlClearsTheChildBindings()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("S", typeof(string));
			dt.Rows.Add("x");
			Panel panel = new Panel();
			TextBox box = new TextBox();
			panel.Controls.Add(box);
			box.DataBindings.Add("Text", dt, "S");
			// The call is made on the parent panel, yet the child TextBox loses its binding. So
			// the method reaches into child controls, and it is expected to return 1 for the one
			// bound box.
			Assert.Equal(1, DbFunctionsAll.ClearBindingInControl(panel));
			Assert.Empty(box.DataBindings);
		}

		/// <summary>
		/// Builds an unsaved table with a string key Id and an int V from row arrays; with no
		/// arrays, as in the last test, the table is empty.
		/// </summary>
		private static DataTable Keyed(params object[][] _rows)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Id", typeof(string));
			dt.Columns.Add("V", typeof(int));
			foreach (object[] r in _rows) dt.Rows.Add(r);
			return dt;
		}

		[Fact]
		public void MergeByKeyOverwritesMatchingRowsOnly()
		{
			DataTable dest = Keyed(new object[] { "1", 10 }, new object[] { "2", 20 });
			// AcceptChanges marks the destination rows Unchanged, so the RowState check below
			// shows that an overwritten row is not left Modified.
			dest.AcceptChanges();
			// The source holds key "2", which matches, and key "3", which does not. With a key
			// column given, only the match is written, so the count stays 2 and row "1" keeps 10.
			Assert.True(DbFunctionsAll.DataTableMergeRows(Keyed(new object[] { "2", 99 }, new object[] { "3", 30 }), dest, "Id"));
			Assert.Equal(2, dest.Rows.Count);
			Assert.Equal(10, dest.Rows[0]["V"]);
			Assert.Equal(99, dest.Rows[1]["V"]);
			Assert.Equal(DataRowState.Unchanged, dest.Rows[1].RowState);
		}

		[Fact]
		public void MergeOfWholeRowsImportsThem()
		{
			DataTable dest = Keyed(new object[] { "1", 10 });
			// Without a key column, the source row "2" is appended to the destination as a new row
			// in the Unchanged state.
			Assert.True(DbFunctionsAll.DataTableMergeRows(Keyed(new object[] { "2", 20 }), dest));
			Assert.Equal(2, dest.Rows.Count);
			Assert.Equal(DataRowState.Unchanged, dest.Rows[1].RowState);
		}

		[Fact]
		public void MergeByAKeyHoldingAQuoteFailsAndLogs()
		{
			// The log length is recorded first, so Substring(before) checks only the text this
			// call writes.
			int before = TestSupport.ReadLog().Length;
			// A key value holding a single quote makes the merge return false and log an entry;
			// the destination is empty.
			Assert.False(DbFunctionsAll.DataTableMergeRows(Keyed(new object[] { "O'Neil", 1 }), Keyed(), "Id"));
			Assert.Contains("ToolLib:DbFuncfionsAll:DataTableMergeRows: ", TestSupport.ReadLog().Substring(before));
		}
	}
}
