/*
 * Reads typed values out of DataRows with fixed fallbacks, fills a new row with per-type blanks,
 * merges one DataTable into another, and writes single edited rows back to SQL Server as
 * parameterised INSERT, UPDATE or DELETE statements. The DoInsertUpdateCancel family is the entry
 * point for a bound form: it ends the BindingSource edit, rejects or accepts the DataSet's pending
 * changes, finds the current row's index, and hands the table and index to a matching DoInsert or
 * DoUpdate variant. Those variants build the SQL text and value parameters through DatabaseAll,
 * then append key conditions through AddWhereParm. The plain overloads open and dispose their own
 * connection, while the _WOC, _DataRow and TA variants run on a connection the caller passes in,
 * and some of them also on the caller's transaction. Caught errors are written with LogFiles and,
 * unless the static supresserrormessages flag is set, also shown in a message box.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

namespace ToolLib
{   
    /// <summary>
    /// Every member is static, and the only shared state is the supresserrormessages flag, which
    /// the catch blocks of the database methods check before they show an error.
    /// </summary>
    public class DbFunctionsAll
    {
	    /// <summary>
	    /// Static, so one setting applies to every caller in the process. When it is true, the
	    /// catch blocks only write to the log. The "connection not open" branches further down log
	    /// without a message box whatever this flag holds.
	    /// </summary>
	    public static bool supresserrormessages = false;   // Vil man have meddelse på fejl i DB's
	    //*****************************************************************************************************

	    public static string BlankFieldValue(DataRow row, string fieldName)
	    {
		    // Returns the stored value only when the column exists in the row's table and is not
		    // DBNull, so a missing column and a null value both give an empty string. The cast is
		    // outside any try block, so a column of another type, such as an int column, throws
		    // InvalidCastException to the caller.
		    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) {
			    return (string)row[fieldName];
		    }
		    return string.Empty;
	    }

	    public static string BlankFieldValue(DataRow row, string fieldName, int len)
	    {
		    // Uses the same lookup as the two-argument overload and then caps the length. With len
		    // 4, "ABCDEFG" comes back as "ABCD", while "ABC" is returned whole. A negative len
		    // makes Substring throw ArgumentOutOfRangeException, and no try block catches it.
		    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) {
			    string strReturn = (string)row[fieldName];
			    if (strReturn.Length > len) {
				    return strReturn.Substring(0, len);
			    } else {
				    return strReturn;
			    }
		    }
		    return string.Empty;

	    }
	    //*****************************************************************************************************
	    public static int BlankIntFieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // The unboxing cast only succeeds for a value stored as Int32. A smallint, bigint
			    // or decimal column throws InvalidCastException, which the catch turns into 0, so
			    // a bigint column holding 5 returns 0 here. A missing column and DBNull also give
			    // 0.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) return (int)row[fieldName];
			    return 0;
		    }
		    catch {
			    return 0;
		    }
	    }

	    public static int BlankInt16FieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // Unboxes as Int16 and then widens to int, so only smallint-style columns give
			    // their value. An Int32 column holding 5 fails the cast and yields 0 through the
			    // catch, as do a missing column and DBNull.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) return (Int16)row[fieldName];
			    return 0;
		    }
		    catch {
			    return 0;
		    }
	    }
	    //*****************************************************************************************************

	    public static decimal BlankCurrenCyFieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // Convert.ToDecimal accepts any convertible value, not just decimal: an Int32 12
			    // becomes 12m and a double 2.5 becomes 2.5m. A string is parsed with the current
			    // culture. A value that can't be converted, such as the text "abc" or a double too
			    // large for decimal, throws, and the catch gives 0.00m.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) return Convert.ToDecimal(row[fieldName]);
			    return 0.00m;
		    }
		    catch {
			    return 0.00m;
		    }
	    }
	    //***********************************************************************************************
	    public static decimal BlankDecFieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // Tries a direct decimal unbox first. For any other stored type that cast throws,
			    // and the catch retries with BlankCurrenCyFieldValue's conversion. So a double
			    // column holding 2.5 still returns 2.5m, and only a value that can't be converted
			    // ends as 0.00m.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) return (decimal)row[fieldName];
			    return 0.00m;
		    }
		    catch {
			    return BlankCurrenCyFieldValue(row, fieldName);
		    }
	    }
	    //*****************************************************************************************************
	    public static DateTime BlankDateFieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // A missing column, DBNull and a value that isn't a DateTime all give midnight, 1
			    // January 1900. Day and month in the string are both 01, so the culture-dependent
			    // DateTime.Parse reads the same date whatever day/month order the culture uses.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) {
				    // Only the date part is compared. A value on or after the floor is returned
				    // with its time of day intact, and anything earlier is raised to exactly
				    // midnight on 1 January 1900.
				    if (((DateTime)row[fieldName]).Date < DateTime.Parse("01-01-1900").Date) {
					    return DateTime.Parse("01-01-1900");
				    } else {
					    return (DateTime)row[fieldName];
				    }
			    }
			    return DateTime.Parse("01-01-1900");
		    }
		    catch {
			    return DateTime.Parse("01-01-1900");
		    }
	    }
	    //*****************************************************************************************************
	    public static DateTime BlankDateTimeFieldValue(DataRow row, string fieldName)
	    {
		    try {
			    // Works like BlankDateFieldValue. The extra "00:00:00" in these strings parses to
			    // the same midnight value, so both methods return identical results for the same
			    // row.
			    if (row.Table.Columns.Contains(fieldName) && !DBNull.Value.Equals(row[fieldName])) {
				    if (((DateTime)row[fieldName]).Date < DateTime.Parse("01-01-1900").Date) {
					    return DateTime.Parse("01-01-1900 00:00:00");
				    } else {
					    return (DateTime)row[fieldName];
				    }
			    }
			    return DateTime.Parse("01-01-1900 00:00:00");
		    }
		    catch {
			    return DateTime.Parse("01-01-1900 00:00:00");
		    }
	    }
	    //*****************************************************************************************************
	    public static DataRow InitRecord(DataTable PcTable, DataRow _datarow)
	    {
		    // Writes a per-type blank into every column of the given row except column 0, which
		    // the loop starts after and leaves unchanged. The row is changed in place and the same
		    // reference is returned, so callers can use either the argument or the result.
		    DataColumnCollection dcTable = PcTable.Columns;
		    // Inclusive upper bound of the loop. With 5 columns, numCol is 4 and columns 1 to 4
		    // are filled. A one-column table gives 0, and the loop body never runs.
		    int numCol = PcTable.Columns.Count - 1;
		    try {
			    for (int i = 1; i <= numCol; i++) {
				    // Matches on the lowercased full type name, so System.Int32 is compared as
				    // "system.int32". Types with no case here fall to the default branch and are
				    // assigned an empty string.
				    switch (dcTable[i].DataType.ToString().ToLower()) {
					    case "system.boolean":
						    _datarow[i] = 0;
						    break;
					    case "system.datetime":
					    case "system.timespan":
					    case "system.datetimeoffset":
						    // Dates and binary columns start as DBNull, not as a value. The other
						    // types get a zero, false or empty text.
						    _datarow[i] = DBNull.Value;
						    break;
					    case "system.decimal":
						    _datarow[i] = 0.00;
						    break;
					    case "system.byte[]":
						    _datarow[i] = DBNull.Value;
						    break;
					    case "system.int32":
						    _datarow[i] = 0;
						    break;
					    case "system.string":
						    _datarow[i] = "";
						    break;
					    case "system.guid":
						    _datarow[i] = "{00000000-0000-0000-0000-000000000000}";
						    break;
					    case "system.int16": _datarow[i] = 0; break;
					    case "system.int64": _datarow[i] = 0; break;
					    case "system.single": _datarow[i] = 0.00; break;
					    case "system.byte": _datarow[i] = 0.00; break;
					    case "system.double": _datarow[i] = 0.00; break;
					    default:
						    _datarow[i] = "";
						    break;
				    }
			    }
			    return _datarow;
		    }
		    catch (Exception ex) {
			    // If a column rejects its assignment, the loop stops there. Earlier columns keep
			    // their new blanks, later columns keep their old values, and the partly filled row
			    // is still returned after the error is logged.
			    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:InitRecord: " + ex.Message);
			    return _datarow;
		    }
	    }
	    //*****************************************************************************************************
	    public static int ClearBindingInControl(Control _panelToSearch)
	    {

		    // Only the panel's direct children are visited, so controls nested inside a child
		    // container keep their bindings. The panel's own DataBindings are not cleared either.
		    // The method returns 1 whenever it doesn't throw.
		    foreach (Control ctl in _panelToSearch.Controls) {
			    ctl.DataBindings.Clear();
		    }

		    return 1;
	    }
	    //*****************************************************************************************************
	    public static bool DataTableMergeRows(DataTable _dtSource, DataTable _dtDest, string _indexSelectCol)
	    {
		    try {
			    foreach (DataRow dtRow in _dtSource.Rows) {
				    DataRow[] rows;
				    // Builds a filter such as "Id='7'" from the key column's text. Every
				    // destination row that matches is overwritten, and source rows with no match
				    // are not added. A value containing a single quote makes the filter invalid.
				    // The exception then ends the loop with false, and rows already copied stay as
				    // they are.
				    rows = _dtDest.Select(_indexSelectCol + "='" + dtRow[_indexSelectCol].ToString() + "'");

				    foreach (DataRow row in rows) {
					    // Copies the whole ItemArray by position, so both tables need the same
					    // columns in the same order. A wrong count or a type that won't convert
					    // throws, and the catch below handles it.
					    row.ItemArray = dtRow.ItemArray;
				    }
			    }
			    // Marks every destination row Unchanged, so the merged values no longer count as
			    // pending edits for HasChanges or an adapter update.
			    _dtDest.AcceptChanges();
			    return true;
		    }
		    catch (Exception ex) {
			    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DataTableMergeRows: " + ex.Message);
			    return false;
		    }
	    }
	    //*****************************************************************************************************
	    public static bool DataTableMergeRows(DataTable _dtSource, DataTable _dtDest)
	    {
		     try {
                 foreach (DataRow dtRow in _dtSource.Rows) {
                     // ImportRow copies the row with its values and row state into the
                     // destination. A row that breaks a destination constraint, such as a
                     // duplicate primary key, throws, and the catch returns false with the earlier
                     // rows already imported.
                     _dtDest.ImportRow(dtRow);
                 }
                // Clears the Added or Modified state the imported rows brought along, so the
                // destination holds them as Unchanged.
                _dtDest.AcceptChanges();
			    return true;
		    }
		    catch (Exception ex) {
			    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DataTableMergeRows: " + ex.Message);
			    return false;
		    }
	    }

	    //*****************************************************************************************************
	    private static string AddWhereParm(SqlCommand _cmdCommand, object _value)
	    {
		    // Numbers the parameter after the parameters already on the command. If ParametreBuild
		    // added five value parameters, the first key value becomes @WhereParm5 and the next
		    // @WhereParm6. On an empty delete command the numbering starts at @WhereParm0.
		    string parmName = "@WhereParm" + _cmdCommand.Parameters.Count;
		    // Every key value is sent as text. Null and DBNull both become an empty string, so
		    // such a key is compared with '' and not with IS NULL. For an int key column SQL
		    // Server converts the text back to int in the comparison, so 42 is sent as '42' and
		    // still matches.
		    _cmdCommand.Parameters.AddWithValue(parmName, _value == null ? string.Empty : _value.ToString());
		    return parmName;
	    }
	    
	    //*****************************************************************************************************
	    public static int DoInsertUpdateCancel(string _toDo, BindingSource _bs, DataSet _ds, string _tableName, int _fromFieldNo, bool _isIdentity, string _whereField)
	    {
		    // Return codes: for "cancel", 3 when modified rows were rolled back, 4 when only added
		    // rows were, and 0 when nothing was pending. For "save", the insert or update result,
		    // or 3 when nothing was pending. Any other action gives 0. _toDo is compared in lower
		    // case, and a null _toDo throws.
		    int retInt = 0;
		    // Commits the edit in progress in the bound controls to the row. A row begun with
		    // AddNew only reaches the table here, and edited values only count for HasChanges
		    // after this call.
		    _bs.EndEdit();
		    if (_toDo.ToLower() == "cancel") {
			    // HasChanges and RejectChanges act on the whole DataSet, not only _tableName, so a
			    // cancel also discards pending edits in every other table of the set. Modified is
			    // tested first, so a set holding both kinds of change returns 3.
			    if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
				    _ds.RejectChanges();
				    retInt = 3;
			    }
			    else if (_ds.HasChanges(System.Data.DataRowState.Added)) {
				    _ds.RejectChanges();
				    retInt = 4;
			    }
		    }
		    else if (_toDo.ToLower() == "save") {
			    if (_ds.HasChanges(System.Data.DataRowState.Added)) {
				    // The cast needs the BindingSource's current item to be a DataRowView. Only
				    // this current row is sent to the database, and its position is recorded so
				    // DoInsert can address it by index.
				    DataRow dr = ((DataRowView)_bs.Current).Row;
				    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
				    retInt = DoInsert(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity);
				    // AcceptChanges only runs after the database call has succeeded. If the insert
				    // fails (0), the row stays Added, so it can be saved again or cancelled.
				    if (retInt != 0) _ds.AcceptChanges();
				    // For an identity table retInt is the new key from DoInsert. It is written
				    // into the column named by _whereField and accepted again, so the form's row
				    // carries the key the database assigned.
				    if (_isIdentity && retInt != 0) {
					    _ds.Tables[_tableName].Rows[iNo][_whereField] = retInt;
					    _ds.AcceptChanges();
				    }
			    }
			    else if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
				    DataRow dr = ((DataRowView)_bs.Current).Row;
				    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
				    // Modified rows are only handled when no row is Added. The WHERE values DoUpdate
				    // reads are the edited values, and a failed update (0) leaves the row Modified.
				    retInt = DoUpdate(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _whereField);
				    if (retInt != 0) _ds.AcceptChanges();
			    }
			    else {
				    // A save with no pending changes returns 3, the same code as a cancelled edit.
				    retInt = 3;
			    }
		    }
		    return retInt;
	    }
        //*****************************************************************************************************
        public static int DoInsertUpdateCancel(string _toDo, BindingSource _bs, DataSet _ds, string _tableName, int _fromFieldNo, bool _isIdentity, string _whereField, string _databaseParmName)
        {
            // Follows the same flow and return codes as the seven-argument overload, but the
            // insert and update use the connection string looked up by _databaseParmName.
            int retInt = 0;
            _bs.EndEdit();
            if (_toDo.ToLower() == "cancel")
            {
                if (_ds.HasChanges(System.Data.DataRowState.Modified))
                {
                    _ds.RejectChanges();
                    retInt = 3;
                }
                else if (_ds.HasChanges(System.Data.DataRowState.Added))
                {
                    _ds.RejectChanges();
                    retInt = 4;
                }
            }
            else if (_toDo.ToLower() == "save")
            {
                if (_ds.HasChanges(System.Data.DataRowState.Added))
                {
                    DataRow dr = ((DataRowView)_bs.Current).Row;
                    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
                    retInt = DoInsert(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _databaseParmName);
                    if (_isIdentity && retInt != 0)
                    {
                        _ds.Tables[_tableName].Rows[iNo][_whereField] = retInt;
                    }
                    // Runs after both identity and non-identity inserts that succeeded. The seven-argument
                    // overload only accepts again after it has written a new key.
                    if (retInt != 0) _ds.AcceptChanges();
                }
                else if (_ds.HasChanges(System.Data.DataRowState.Modified))
                {
                    DataRow dr = ((DataRowView)_bs.Current).Row;
                    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
                    retInt = DoUpdate(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _whereField, _databaseParmName);
                    if (retInt != 0) _ds.AcceptChanges();
                }
                else
                {
                    retInt = 3;
                }
            }
            return retInt;
        }
        //*****************************************************************************************************
        public static int DoInsert(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity)
	    {
		    // Returns the new identity value for identity tables, 1 after a non-identity insert,
		    // and 0 when SQL Server reports an error. Only SqlException is caught, so other
		    // failures, such as the scalar not being an int, reach the caller after the command
		    // and connection are disposed.
		    int retInt = 0;
		    SqlCommand cmdCommand = new SqlCommand();
		    StringBuilder strBuilder = new StringBuilder();
		    if (_isIdentity) {
			    // For identity tables a start field of 0 is raised to 1, and the same adjusted
			    // index goes to both StringBuild and ParametreBuild. The new identity value is
			    // later written back into column 0.
			    _fromFieldNo = (_fromFieldNo == 0 ? 1 : _fromFieldNo);
			    strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
			    strBuilder.Append(";\n");
			    // SCOPE_IDENTITY returns the identity value created by the INSERT in this batch.
			    // The final SELECT makes it the first column of the result, which ExecuteScalar
			    // reads.
			    strBuilder.Append("SELECT @NewID = SCOPE_IDENTITY()\n");
			    strBuilder.Append("COMMIT\n");
			    strBuilder.Append("SELECT @NewID;\n");
			    // ParametreBuild returns the command that carries the row's values, and it
			    // replaces the empty command created above.
			    cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
		    }
		    else if (!_isIdentity) {
			    strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
			    cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
		    }
		    // The connection is opened and disposed inside this call, so each insert runs on a
		    // connection of its own.
		    using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(""))) {
			    try {
				    cnnConnection.Open();
				    cmdCommand.CommandText = strBuilder.ToString();
				    cmdCommand.Connection = cnnConnection;
				    if (_isIdentity) {
					    retInt = (int)cmdCommand.ExecuteScalar();
					    try {
						    if (_isIdentity) {
							    // Writes the new key into column 0 of the local row and accepts
							    // it. Any failure here is ignored: the database insert has already
							    // run, and its key is still returned.
							    _dtToDB.Rows[_noRow][0] = retInt;
							    _dtToDB.AcceptChanges();
						    }
					    }
					    catch {
					    }
				    }
				    else if (!_isIdentity) {
					    cmdCommand.ExecuteNonQuery();
					    retInt = 1;
				    }
			    }
			    catch (SqlException ex) {
				    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsert: " + ex.Message);
                    LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText + " " + cmdCommand.Parameters);
                    retInt = 0;
				    if (!supresserrormessages) {
					    MessageBox.Show("DoInsert: Error i oprettelse af tables " + ex.Message);
				    }
			    }
			    finally {
				    cmdCommand.Dispose();
			    }
		    }
		    return retInt;
	    }
        //*****************************************************************************************************
        public static int DoInsert(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _databaseParmName)
        {
            // Builds the same statement and returns the same values as DoInsert, but the
            // connection string comes from _databaseParmName. Every exception type is caught, so a
            // failed cast of the scalar also returns 0 here instead of escaping.
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            if (_isIdentity)
            {
                _fromFieldNo = (_fromFieldNo == 0 ? 1 : _fromFieldNo);
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
                strBuilder.Append(";\n");
                strBuilder.Append("SELECT @NewID = SCOPE_IDENTITY()\n");
                strBuilder.Append("COMMIT\n");
                strBuilder.Append("SELECT @NewID;\n");
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
            }
            else if (!_isIdentity)
            {
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
            }
            using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(_databaseParmName)))
            {
                try
                {
                    cnnConnection.Open();
                    cmdCommand.CommandText = strBuilder.ToString();
                    cmdCommand.Connection = cnnConnection;
                    if (_isIdentity)
                    {
                        retInt = (int)cmdCommand.ExecuteScalar();
                        try
                        {
                            if (_isIdentity)
                            {
                                _dtToDB.Rows[_noRow][0] = retInt;
                                _dtToDB.AcceptChanges();
                            }
                        }
                        catch
                        {
                        }
                    }
                    else if (!_isIdentity)
                    {
                        cmdCommand.ExecuteNonQuery();
                        retInt = 1;
                    }
                }
                catch (Exception ex)
                {
                    retInt = 0;
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertWithParam: " + ex.Message);
                    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                    if (!supresserrormessages)
                    {
                        MessageBox.Show("Error i oprettelse af tables " + ex.Message);
                    }
                }
                finally
                {
                    cmdCommand.Dispose();
                }
            }
            return retInt;
        }
        //*****************************************************************************************************
        public static int DoUpdate(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _whereField)
	    {
		    // _whereField lists one or more key columns separated by '|'. With five value
		    // parameters, "OrderNo|LineNo" adds WHERE [OrderNo]=@WhereParm5 AND
		    // [LineNo]=@WhereParm6. The statement is only sent when the first entry is non-empty.
		    int retInt = 0;
		    string[] strWhereFieldCol;
		    strWhereFieldCol = _whereField.Split('|');
		    SqlCommand cmdCommand = new SqlCommand();
		    StringBuilder strBuilder = new StringBuilder();
		    // Split always returns at least one element, so the Length test never fails. The first
		    // entry decides: an empty _whereField, or a leading '|' as in "|LineNo", goes to the
		    // error branch.
		    if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "") {
			    // StringBuild supplies the UPDATE and SET part. This method only adds the WHERE
			    // clause, which is why the key parameters come after the ones ParametreBuild
			    // created.
			    strBuilder = DatabaseAll.StringBuild(_dtToDB, "UPDATE", _fromFieldNo, _isIdentity);
			    cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
			    // Key values are read from the row's current version. A name that isn't a column
			    // of the table throws ArgumentException here, before the try block, so it reaches
			    // the caller.
			    strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
			    if (strWhereFieldCol.Length > 1) {
				    for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
                        // Blank entries after the first are skipped, so a trailing separator as in
                        // "Id|" builds a single condition.
                        if (strWhereFieldCol[i].Trim() != String.Empty) strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                    }
			    }
			    using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(""))) {
				    try {
					    cnnConnection.Open();
					    cmdCommand.CommandText = strBuilder.ToString();
					    cmdCommand.Connection = cnnConnection;
					    cmdCommand.ExecuteNonQuery();
					    retInt = 1;
					    
				    }
				    catch (Exception ex) {
					    retInt = 0;
					    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdate: " + ex.Message);
					    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
					    if (!supresserrormessages) {
						    MessageBox.Show("(DoUpdate 01) Error in update of table " + ex.Message);
					    }
				    }
				    finally {
					    cmdCommand.Dispose();
				    }
			    }
		    }
		    else {
			    // No key column was given: nothing is sent to the database, and the message box
			    // appears unless errors are suppressed.
			    retInt = 0;
			    if (!supresserrormessages) {
				    MessageBox.Show("Error in update of table (WHERE Field is missing!)");
			    }
		    }
		    return retInt;
	    }
        //*****************************************************************************************************
        public static int DoUpdate(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _whereField, string _databaseParmName)
        {
            // Builds the WHERE clause like DoUpdate, on the connection named by _databaseParmName.
            // Blank entries after the first are not skipped here, so "Id|" looks up a column named
            // "" and throws before the try block.
            int retInt = 0;
            string[] strWhereFieldCol;
            strWhereFieldCol = _whereField.Split('|');
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "")
            {
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "UPDATE", _fromFieldNo, _isIdentity);
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
                strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
                if (strWhereFieldCol.Length > 1)
                {
                    for (int i = 1; i <= strWhereFieldCol.Length - 1; i++)
                    {
                        strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                    }
                }
                using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(_databaseParmName)))
                {
                    try
                    {
                        cnnConnection.Open();
                        cmdCommand.CommandText = strBuilder.ToString();
                        cmdCommand.Connection = cnnConnection;
                        cmdCommand.ExecuteNonQuery();
                        retInt = 1;

                    }
                    catch (Exception ex)
                    {
                        retInt = 0;
                        LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateWithParam: " + ex.Message);
                        LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                        if (!supresserrormessages)
                        {
                            MessageBox.Show("(DoUpdate 02) Error in update of table " + ex.Message);
                        }
                    }
                    finally
                    {
                        cmdCommand.Dispose();
                    }
                }
            }
            else
            {
                retInt = 0;
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error in update of table (WHERE Field is missing!)");
                }
            }
            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDelete(DataTable _dtToDB, int _noRow, string _whereField)
	    {
		    // Deletes the database rows whose key columns equal this row's values, in the table
		    // named by the DataTable's TableName. There is no empty-key check as in DoUpdate. An
		    // empty _whereField makes the first lookup use the column name "", which throws before
		    // the try block.
		    int retInt = 0;
		    string[] strWhereFieldCol;
		    strWhereFieldCol = _whereField.Split('|');
		    SqlCommand cmdCommand = new SqlCommand();
		    StringBuilder strBuilder = new StringBuilder();
		    strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
		    // Values come from the row's current version, which can't be read once the DataRow is
		    // marked Deleted, so call this before Delete() or after RejectChanges. Because the
		    // command starts without parameters, the keys are @WhereParm0, @WhereParm1 and so on.
		    strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
		    if (strWhereFieldCol.Length > 1) {
			    for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
				    strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
			    }
		    }
		    using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(""))) {
			    try {
				    cnnConnection.Open();
				    cmdCommand.CommandText = strBuilder.ToString();
				    cmdCommand.Connection = cnnConnection;
				    cmdCommand.ExecuteNonQuery();
				    retInt = 1;
				    
			    }
			    catch (Exception ex) {
				    retInt = 0;
				    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDelete: " + ex.Message);
				    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
				    if (!supresserrormessages) {
					    MessageBox.Show("Error i sletning af tables " + ex.Message);
				    }
			    }
			    finally {
				    cmdCommand.Dispose();
			    }
		    }
		    return retInt;
	    }

        //*****************************************************************************************************
        public static int DoDeleteDBParm(DataTable _dtToDB, int _noRow, string _whereField, string _databaseParmName)
        {
            // Works like the list form of DoDelete, on the connection named by _databaseParmName.
            // It also reads current values, so the same rule about rows already marked Deleted
            // applies.
            int retInt = 0;
            string[] strWhereFieldCol;
            strWhereFieldCol = _whereField.Split('|');
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
            if (strWhereFieldCol.Length > 1)
            {
                for (int i = 1; i <= strWhereFieldCol.Length - 1; i++)
                {
                    strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                }
            }
            using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(_databaseParmName)))
            {
                try
                {
                    cnnConnection.Open();
                    cmdCommand.CommandText = strBuilder.ToString();
                    cmdCommand.Connection = cnnConnection;
                    cmdCommand.ExecuteNonQuery();
                    retInt = 1;

                }
                catch (Exception ex)
                {
                    retInt = 0;
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWithParam: " + ex.Message);
                    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                    if (!supresserrormessages)
                    {
                        MessageBox.Show("Error i sletning af tables " + ex.Message);
                    }
                }
                finally
                {
                    cmdCommand.Dispose();
                }
            }
            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDelete(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2)
	    {
		    // Two-key form: the column names are passed separately instead of '|'-joined, and a
		    // database row is only deleted when both equalities hold.
		    int retInt = 0;
		    SqlCommand cmdCommand = new SqlCommand();
		    StringBuilder strBuilder = new StringBuilder();
		    strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
		    strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2]));
		    using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(""))) {
			    try {
				    cnnConnection.Open();
				    cmdCommand.CommandText = strBuilder.ToString();
				    cmdCommand.Connection = cnnConnection;
				    cmdCommand.ExecuteNonQuery();
				    retInt = 1;
				    
			    }
			    catch (Exception ex) {
				    retInt = 0;
				    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhere: " + ex.Message);
				    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
				    if (!supresserrormessages) {
					    MessageBox.Show("Error i sletning af tables " + ex.Message);
				    }
			    }
			    finally {
				    cmdCommand.Dispose();
			    }
		    }
		     
		    return retInt;
	    }
        //*****************************************************************************************************
        public static int DoDeleteDBParm(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _databaseParmName)
        {
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            // Reads both keys from the Original row version, which stays readable after the
            // DataRow has been marked Deleted. So this overload can run between Delete() and
            // AcceptChanges. A row added since the last AcceptChanges has no Original version and
            // throws here, before the try block.
            strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1, DataRowVersion.Original]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2, DataRowVersion.Original]));
            using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(_databaseParmName)))
            {
                try
                {
                    cnnConnection.Open();
                    cmdCommand.CommandText = strBuilder.ToString();
                    cmdCommand.Connection = cnnConnection;
                    cmdCommand.ExecuteNonQuery();
                    retInt = 1;

                }
                catch (Exception ex)
                {
                    retInt = 0;
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhereParam: " + ex.Message);
                    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                    if (!supresserrormessages)
                    {
                        MessageBox.Show("Error i sletning af tables " + ex.Message);
                    }
                }
                finally
                {
                    cmdCommand.Dispose();
                }
            }

            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDelete(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _whereField3)
	    {
		    int retInt = 0;
		    SqlCommand cmdCommand = new SqlCommand();
		    StringBuilder strBuilder = new StringBuilder();
		    strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
		    // Joins the three equalities with AND. Since the command starts empty, their
		    // parameters are @WhereParm0 to @WhereParm2.
		    strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2]) + " AND [" + _whereField3 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField3]));
		    using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(""))) {
			    try {
				    cnnConnection.Open();
				    cmdCommand.CommandText = strBuilder.ToString();
				    cmdCommand.Connection = cnnConnection;
				    cmdCommand.ExecuteNonQuery();
				    retInt = 1; // Må ej afvises hvis den ikke findes
				    
			    }
			    catch (Exception ex) {
				    retInt = 0;
				    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhere: " + ex.Message);
				    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
				    if (!supresserrormessages) {
					    MessageBox.Show("Error i sletning af tables " + ex.Message);
				    }
			    }
			    finally {
				    cmdCommand.Dispose();
			    }
		    }
		    return retInt;
	    }
        //*****************************************************************************************************
        public static int DoDeleteDBParm(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _whereField3, string _databaseParmName)
        {
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            // As in the two-key DBParm overload, all three keys come from the Original version, so
            // a row already marked Deleted can still be addressed.
            strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1, DataRowVersion.Original]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2, DataRowVersion.Original]) + " AND [" + _whereField3 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField3, DataRowVersion.Original]));
            using (SqlConnection cnnConnection = new SqlConnection(DatabaseAll.GetConnectionString(_databaseParmName)))
            {
                try
                {
                    cnnConnection.Open();
                    cmdCommand.CommandText = strBuilder.ToString();
                    cmdCommand.Connection = cnnConnection;
                    cmdCommand.ExecuteNonQuery();
                    retInt = 1; // Må ej afvises hvis den ikke findes

                }
                catch (Exception ex)
                {
                    retInt = 0;
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteDBParam: " + ex.Message);
                    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                    if (!supresserrormessages)
                    {
                        MessageBox.Show("Error i sletning af tables " + ex.Message);
                    }
                }
                finally
                {
                    cmdCommand.Dispose();
                }
            }
            return retInt;
        }
		 // With out connection 
		 // With out connection 
		 // With out connection 

		 public static int DoInsertUpdateCancel_WOC(string _toDo, BindingSource _bs, DataSet _ds, string _tableName, int _fromFieldNo, bool _isIdentity, string _whereField, SqlConnection _sqlConnection)
		 {
			 // Follows the same decision flow and return codes as DoInsertUpdateCancel, but the
			 // insert or update runs on the caller's _sqlConnection. That connection must already
			 // be open, and this method neither opens nor closes it.
			 int retInt = 0;
			 _bs.EndEdit();
			 if (_toDo.ToLower() == "cancel") {
				 if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
					 _ds.RejectChanges();
					 retInt = 3;
				 }
				 else if (_ds.HasChanges(System.Data.DataRowState.Added)) {
					 _ds.RejectChanges();
					 retInt = 4;
				 }
			 }
			 else if (_toDo.ToLower() == "save") {
				 if (_ds.HasChanges(System.Data.DataRowState.Added)) {
					 DataRow dr = ((DataRowView)_bs.Current).Row;
					 int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
					 retInt = DoInsert_WOC(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _sqlConnection);
					 if (_isIdentity && retInt != 0) {
						 _ds.Tables[_tableName].Rows[iNo][_whereField] = retInt;
					 }
					 if (retInt != 0) _ds.AcceptChanges();
				 }
				 else if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
					 DataRow dr = ((DataRowView)_bs.Current).Row;
					 int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
					 retInt = DoUpdate_WOC(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _whereField, _sqlConnection);
					 if (retInt != 0) _ds.AcceptChanges();
				 }
				 else {
					 retInt = 3;
				 }
			 }
			 return retInt;
		 }
         //*****************************************************************************************************
		 public static int DoInsert_WOC(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, SqlConnection _sqlConnection)
		 {
			 // Builds the same identity or plain INSERT batch as DoInsert and runs it on the
			 // caller's connection, which stays open afterwards. A connection that isn't open is
			 // only logged and returns 0, with no message box.
			 int retInt = 0;
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 if (_isIdentity) {
				 _fromFieldNo = (_fromFieldNo == 0 ? 1 : _fromFieldNo);
				 strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
				 strBuilder.Append(";\n");
				 strBuilder.Append("SELECT @NewID = SCOPE_IDENTITY()\n");
				 strBuilder.Append("COMMIT\n");
				 strBuilder.Append("SELECT @NewID;\n");
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
			 }
			 else if (!_isIdentity) {
				 strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
			 }
             try
             {
                 // Only a connection whose state is exactly Open passes. Any other state takes the
                 // logging branch.
                 if (_sqlConnection.State == ConnectionState.Open)
                 {
                     cmdCommand.CommandText = strBuilder.ToString();
                     cmdCommand.Connection = _sqlConnection;
                     if (_isIdentity)
                     {
                         retInt = (int)cmdCommand.ExecuteScalar();
                         try
                         {
                             if (_isIdentity)
                             {
                                 _dtToDB.Rows[_noRow][0] = retInt;
                                 _dtToDB.AcceptChanges();
                             }
                         }
                         catch
                         {
                         }
                     }
                     else if (!_isIdentity)
                     {
                         cmdCommand.ExecuteNonQuery();
                         retInt = 1;
                     }
                 }
                 else
                 {
                     LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertTA: SQLconnection not open!");
                     LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                     retInt = 0;
                 }
             }
             catch (Exception ex)
             {
                 retInt = 0;
                 LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertWithParam: " + ex.Message);
                 LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                 if (!supresserrormessages)
                 {
                     MessageBox.Show("Error i oprettelse af tables " + ex.Message);
                 }
             }
             return retInt;
		 }

        //*****************************************************************************************************

		 public static int DoUpdate_WOC(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _whereField, SqlConnection _sqlConnection)
		 {
			 // Builds the WHERE clause like DoUpdate, without skipping blank entries after the
			 // first, and runs it on the caller's connection, which must be open and stays open.
			 int retInt = 0;
			 string[] strWhereFieldCol;
			 strWhereFieldCol = _whereField.Split('|');
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "") {
				 strBuilder = DatabaseAll.StringBuild(_dtToDB, "UPDATE", _fromFieldNo, _isIdentity);
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
				 strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
				 if (strWhereFieldCol.Length > 1) {
					 for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
						 strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
					 }
				 }
                 try
                 {
                     if (_sqlConnection.State == ConnectionState.Open)
                     {
                         cmdCommand.CommandText = strBuilder.ToString();
                         cmdCommand.Connection = _sqlConnection;
                         cmdCommand.ExecuteNonQuery();
                         retInt = 1;
                     }
                     else
                     {
                         LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: SQLconnection not open!");
                         LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                         retInt = 0;
                     }
                 }
                 catch (Exception ex)
                 {
                     retInt = 0;
                     LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: " + ex.Message);
                     LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                     if (!supresserrormessages)
                     {
                         MessageBox.Show("(DoUpdate_WOC) Error in update of table " + ex.Message);
                     }
                 }
			 }
			 else {
				 retInt = 0;
				 if (!supresserrormessages) {
					 MessageBox.Show("Error in update of table (WHERE Field is missing!)");
				 }
			 }
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoDelete_WOC(DataTable _dtToDB, int _noRow, string _whereField, SqlConnection _sqlConnection)
		 {
			 // List form of DoDelete on the caller's connection. When the connection isn't open,
			 // the failure is logged and the statement is not executed.
			 int retInt = 0;
			 string[] strWhereFieldCol;
			 strWhereFieldCol = _whereField.Split('|');
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
			 strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
			 if (strWhereFieldCol.Length > 1) {
				 for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
					 strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
				 }
			 }
             try
             {
                 if (_sqlConnection.State == ConnectionState.Open)
                 {
                     cmdCommand.CommandText = strBuilder.ToString();
                     cmdCommand.Connection = _sqlConnection;
                     cmdCommand.ExecuteNonQuery();
                     retInt = 1;
                 }
                 else
                 {
                     LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: SQLconnection not open!");
                     LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                     retInt = 0;
                 }
             }
             catch (Exception ex)
             {
                 retInt = 0;
                 LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDelete: " + ex.Message);
                 LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                 if (!supresserrormessages)
                 {
                     MessageBox.Show("Error i sletning af tables " + ex.Message);
                 }
             }
			 finally {
				 cmdCommand.Dispose();
			 }
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoUpdate_DataRow(DataRow _drToDB,  int _fromFieldNo, bool _isIdentity, string _whereField, SqlConnection _sqlConnection)
		 {
			 // Takes the DataRow itself instead of a table and an index, and uses the DataRow
			 // overloads of StringBuild and ParametreBuild. The statement runs on the caller's
			 // open connection.
			 int retInt = 0;
			 string[] strWhereFieldCol;
			 strWhereFieldCol = _whereField.Split('|');
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "") {
				 strBuilder = DatabaseAll.StringBuild(_drToDB, "UPDATE", _fromFieldNo, _isIdentity);
				 cmdCommand = DatabaseAll.ParametreBuild(_drToDB, _fromFieldNo, _isIdentity);
				 // No table position is involved, so each key value is read straight from
				 // _drToDB's current version. A name that isn't a column throws before the try
				 // block.
				 strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _drToDB[strWhereFieldCol[0]]));
				 if (strWhereFieldCol.Length > 1) {
					 for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
						 strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _drToDB[strWhereFieldCol[i]]));
					 }
				 }
                 try
                 {
                     if (_sqlConnection.State == ConnectionState.Open)
                     {
                         cmdCommand.CommandText = strBuilder.ToString();
                         cmdCommand.Connection = _sqlConnection;
                         cmdCommand.ExecuteNonQuery();
                         retInt = 1;
                     }
                     else
                     {
                         LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: SQLconnection not open!");
                         LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                         retInt = 0;
                     }
                 }
                 catch (Exception ex)
                 {
                     retInt = 0;
                     LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: " + ex.Message);
                     LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                     if (!supresserrormessages)
                     {
                         MessageBox.Show("(DoUpdate_DataRow) Error in update of table " + ex.Message);
                     }
                 }
			 }
			 else {
				 retInt = 0;
				 if (!supresserrormessages) {
					 MessageBox.Show("Error in update of table (WHERE Field is missing!)");
				 }
			 }
			 return retInt;
		 }

		 //*****************************************************************************************************

		 public static int DoInsertUpdateCancelTA(string _toDo, BindingSource _bs, DataSet _ds, string _tableName, int _fromFieldNo, bool _isIdentity, string _whereField, SqlConnection _sqlConnection, SqlTransaction _sqlTransaction)
		 {
			 // Follows the same flow and return codes as DoInsertUpdateCancel, with the insert or
			 // update enlisted in _sqlTransaction on _sqlConnection. This method never commits or
			 // rolls back that transaction, but it accepts the DataSet changes once the statement
			 // has succeeded.
			 int retInt = 0;
			 _bs.EndEdit();
			 if (_toDo.ToLower() == "cancel") {
				 if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
					 _ds.RejectChanges();
					 retInt = 3;
				 }
				 else if (_ds.HasChanges(System.Data.DataRowState.Added)) {
					 _ds.RejectChanges();
					 retInt = 4;
				 }
			 }
			 else if (_toDo.ToLower() == "save") {
				 if (_ds.HasChanges(System.Data.DataRowState.Added)) {
					 DataRow dr = ((DataRowView)_bs.Current).Row;
					 int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
					 retInt = DoInsertTA(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _sqlConnection, _sqlTransaction);
					 if (retInt != 0) _ds.AcceptChanges();
					 if (_isIdentity && retInt != 0) {
						 _ds.Tables[_tableName].Rows[iNo][_whereField] = retInt;
						 _ds.AcceptChanges();
					 }
				 }
				 else if (_ds.HasChanges(System.Data.DataRowState.Modified)) {
					 DataRow dr = ((DataRowView)_bs.Current).Row;
					 int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
					 retInt = DoUpdateTA(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _whereField, _sqlConnection, _sqlTransaction);
					 if (retInt != 0) _ds.AcceptChanges();
				 }
				 else {
					 retInt = 3;
				 }
			 }
			 return retInt;
		 }

        //*****************************************************************************************************
        public static int DoInsertUpdateCancelTA(string _toDo, BindingSource _bs, DataSet _ds, string _tableName, int _fromFieldNo, bool _isIdentity, string _whereField, string _databaseParmName, SqlConnection _sqlConnection)
        {
            // Second TA overload: it takes no transaction object and calls the DoInsertTA and
            // DoUpdateTA overloads that run on _sqlConnection without setting a command
            // transaction.
            int retInt = 0;
            _bs.EndEdit();
            if (_toDo.ToLower() == "cancel")
            {
                if (_ds.HasChanges(System.Data.DataRowState.Modified))
                {
                    _ds.RejectChanges();
                    retInt = 3;
                }
                else if (_ds.HasChanges(System.Data.DataRowState.Added))
                {
                    _ds.RejectChanges();
                    retInt = 4;
                }
            }
            else if (_toDo.ToLower() == "save")
            {
                if (_ds.HasChanges(System.Data.DataRowState.Added))
                {
                    DataRow dr = ((DataRowView)_bs.Current).Row;
                    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
                    retInt = DoInsertTA(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _databaseParmName, _sqlConnection);
                    if (_isIdentity && retInt != 0)
                    {
                        _ds.Tables[_tableName].Rows[iNo][_whereField] = retInt;
                    }
                    if (retInt != 0) _ds.AcceptChanges();
                }
                else if (_ds.HasChanges(System.Data.DataRowState.Modified))
                {
                    DataRow dr = ((DataRowView)_bs.Current).Row;
                    int iNo = _ds.Tables[_tableName].Rows.IndexOf(dr);
                    retInt = DoUpdateTA(_ds.Tables[_tableName], iNo, _fromFieldNo, _isIdentity, _whereField, _databaseParmName, _sqlConnection);
                    if (retInt != 0) _ds.AcceptChanges();
                }
                else
                {
                    retInt = 3;
                }
            }
            return retInt;
        }
        //*****************************************************************************************************
        // WitOut Transaction!!!
        public static int DoInsertTA(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, SqlConnection _sqlConnection, SqlTransaction _sqlTransaction)
		 {
			 // Uses StringBuildWitOutTRANSACTION, so the insert stays in the caller's transaction.
			 // For identity tables a SCOPE_IDENTITY query reads the new key back and it is the
			 // result; otherwise the result is 1 once the insert has run. Failure gives 0.
			 int retInt = 0;
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 if (_isIdentity) {
				 // As in DoInsert, an identity table's start field of 0 is raised to 1 before both
				 // builders run.
				 _fromFieldNo = (_fromFieldNo == 0 ? 1 : _fromFieldNo);
				 strBuilder = DatabaseAll.StringBuildWitOutTRANSACTION(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
				 strBuilder.Append(";\nSELECT CAST(SCOPE_IDENTITY() AS INT);\n");
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
			 }
			 else if (!_isIdentity) {
				 strBuilder = DatabaseAll.StringBuildWitOutTRANSACTION(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
			 }
             try
             {
                 if (_sqlConnection.State == ConnectionState.Open)
                 {
                     cmdCommand.CommandText = strBuilder.ToString();
                     cmdCommand.Connection = _sqlConnection;
                     // SqlClient requires a command on a connection with an open local transaction
                     // to name that transaction. Without this assignment, ExecuteNonQuery throws
                     // InvalidOperationException.
                     cmdCommand.Transaction = _sqlTransaction;
                     if (_isIdentity)
                     {
                         retInt = (int)cmdCommand.ExecuteScalar();
                     }
                     else if (!_isIdentity)
                     {
                         cmdCommand.ExecuteNonQuery();
                         retInt = 1;
                     }
                 }
                 else
                 {
                     LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertTA: SQLconnection not open!");
                     LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                     retInt = 0;
                 }
             }
             catch (SqlException ex)
             {
                 // Only SqlException is caught. An InvalidOperationException, for example from a
                 // transaction that belongs to another connection, reaches the caller.
                 LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertTA: " + ex.Message);
                 LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                 retInt = 0;
                 if (!supresserrormessages)
                 {
                     MessageBox.Show("DoInsert: Error i oprettelse af tables " + ex.Message);
                 }
             }
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoInsertTA(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _databaseParmName, SqlConnection _sqlConnection)
        {
            // Runs the same identity batch as DoInsert on the caller's open connection and returns
            // the new key. It doesn't write that key into column 0; the TA caller stores it in the
            // _whereField column. No command transaction is set.
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            if (_isIdentity)
            {
                _fromFieldNo = (_fromFieldNo == 0 ? 1 : _fromFieldNo);
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
                strBuilder.Append(";\n");
                strBuilder.Append("SELECT @NewID = SCOPE_IDENTITY()\n");
                strBuilder.Append("COMMIT\n");
                strBuilder.Append("SELECT @NewID;\n");
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
            }
            else if (!_isIdentity)
            {
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "INSERT", _fromFieldNo, _isIdentity);
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
            }
            try
            {
                if (_sqlConnection.State == ConnectionState.Open)
                {
                    cmdCommand.CommandText = strBuilder.ToString();
                    cmdCommand.Connection = _sqlConnection;
                    if (_isIdentity)
                    {
                        retInt = (int)cmdCommand.ExecuteScalar();
                    }
                    else if (!_isIdentity)
                    {
                        cmdCommand.ExecuteNonQuery();
                        retInt = 1;
                    }
                }
                else
                {
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertTA: SQLconnection not open!");
                    LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                    retInt = 0;
                }
            }
            catch (Exception ex)
            {
                retInt = 0;
                LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoInsertWithParam: " + ex.Message);
                LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error i oprettelse af tables " + ex.Message);
                }
            }
            return retInt;
        }

        //*****************************************************************************************************

        public static int DoUpdateTA(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _whereField, SqlConnection _sqlConnection, SqlTransaction _sqlTransaction)
		 {
			 // Builds the WHERE clause like DoUpdate, including skipping blank entries after the
			 // first, and executes it on the caller's connection inside _sqlTransaction, which
			 // stays uncommitted here.
			 int retInt = 0;
			 string[] strWhereFieldCol;
			 strWhereFieldCol = _whereField.Split('|');
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "") {
				 strBuilder = DatabaseAll.StringBuild(_dtToDB, "UPDATE", _fromFieldNo, _isIdentity);
				 cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
				 strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
				 if (strWhereFieldCol.Length > 1) {
					 for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
                        if (strWhereFieldCol[i].Trim() != String.Empty) strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                    }
				 }
				     try {
                         if (_sqlConnection.State == ConnectionState.Open)
                         {
                             cmdCommand.CommandText = strBuilder.ToString();
                             cmdCommand.Transaction = _sqlTransaction;
                             cmdCommand.Connection = _sqlConnection;
                             cmdCommand.ExecuteNonQuery();
                             retInt = 1;
                         }
                         else
                         {
                             LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: SQLconnection not open!");
                             LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                             retInt = 0;
                         }
				    }
				    catch (Exception ex) {
					    retInt = 0;
					    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdate: " + ex.Message);
					    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
					    if (!supresserrormessages) {
						    MessageBox.Show("(DoUpdateTA 01) Error in update of table " + ex.Message);
					    }
				    }
			 }
			 else {
				 retInt = 0;
				 if (!supresserrormessages) {
					 MessageBox.Show("Error in update of table (WHERE Field is missing!)");
				 }
			 }
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoUpdateTA(DataTable _dtToDB, int _noRow, int _fromFieldNo, bool _isIdentity, string _whereField, string _databaseParmName, SqlConnection _sqlConnection)
        {
            // Runs on the caller's open connection with no command transaction. Like the other
            // updates that take _databaseParmName, it doesn't skip blank key entries after the
            // first.
            int retInt = 0;
            string[] strWhereFieldCol;
            strWhereFieldCol = _whereField.Split('|');
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            if (strWhereFieldCol.Length != 0 && strWhereFieldCol[0] != "")
            {
                strBuilder = DatabaseAll.StringBuild(_dtToDB, "UPDATE", _fromFieldNo, _isIdentity);
                cmdCommand = DatabaseAll.ParametreBuild(_dtToDB, _noRow, _fromFieldNo, _isIdentity);
                strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
                if (strWhereFieldCol.Length > 1)
                {
                    for (int i = 1; i <= strWhereFieldCol.Length - 1; i++)
                    {
                        strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                    }
                }
                try
                {
                    if (_sqlConnection.State == ConnectionState.Open)
                    {
                        cmdCommand.CommandText = strBuilder.ToString();
                        cmdCommand.Connection = _sqlConnection;
                        cmdCommand.ExecuteNonQuery();
                        retInt = 1;
                    }
                    else
                    {
                        LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: SQLconnection not open!");
                        LogFiles.WriteErrorLog("Cmdstring : " + cmdCommand.CommandText);
                        retInt = 0;
                    }
                }
                catch (Exception ex)
                {
                    retInt = 0;
                    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoUpdateTA: " + ex.Message);
                    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                    if (!supresserrormessages)
                    {
                        MessageBox.Show("(DoUpdateTA 02) Error in update of table " + ex.Message);
                    }
                }
            }
            else
            {
                retInt = 0;
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error in update of table (WHERE Field is missing!)");
                }
            }
            return retInt;
        }
        //*****************************************************************************************************

        public static int DoDeleteTA(DataTable _dtToDB, int _noRow, string _whereField, SqlConnection _sqlConnection)
		 {
			 // Unlike the _WOC delete, there is no open check. A closed connection makes
			 // ExecuteNonQuery throw InvalidOperationException, which the catch logs and shows. No
			 // transaction is set, so a pending local transaction on the connection makes
			 // execution fail the same way.
			 int retInt = 0;
			 string[] strWhereFieldCol;
			 strWhereFieldCol = _whereField.Split('|');
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
			 strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
			 if (strWhereFieldCol.Length > 1) {
				 for (int i = 1; i <= strWhereFieldCol.Length - 1; i++) {
					 strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
				 }
			 }
			      try {
					    cmdCommand.CommandText = strBuilder.ToString();
					    cmdCommand.Connection = _sqlConnection;
					    cmdCommand.ExecuteNonQuery();
					    retInt = 1;
					    
				    }
				    catch (Exception ex) {
					    retInt = 0;
					    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteTA: " + ex.Message);
					    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
					    if (!supresserrormessages) {
						    MessageBox.Show("Error i sletning af tables " + ex.Message);
					    }
				    }
			 return retInt;
		 }

        //*****************************************************************************************************

        public static int DoDeleteTA(DataTable _dtToDB, int _noRow, string _whereField, SqlConnection _sqlConnection, SqlTransaction _sqlTransaction)
        {
            // Transactional list delete: the command is enlisted in _sqlTransaction, so the
            // database rows are only removed for good when the caller commits that transaction.
            int retInt = 0;
            string[] strWhereFieldCol;
            strWhereFieldCol = _whereField.Split('|');
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
            if (strWhereFieldCol.Length > 1)
            {
                for (int i = 1; i <= strWhereFieldCol.Length - 1; i++)
                {
                    strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                }
            }
            try
            {
                cmdCommand.CommandText = strBuilder.ToString();
                cmdCommand.Connection = _sqlConnection;
                cmdCommand.Transaction = _sqlTransaction;
                cmdCommand.ExecuteNonQuery();
                retInt = 1;

            }
            catch (Exception ex)
            {
                retInt = 0;
                LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteTA: " + ex.Message);
                LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error i sletning af tables " + ex.Message);
                }
            }
            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDeleteDBParmTA(DataTable _dtToDB, int _noRow, string _whereField, string _databaseParmName, SqlConnection _sqlConnection)
        {
            // List delete on the caller's connection, with no open check and no transaction. Key
            // values come from the current row version, so the DataRow must not be marked Deleted
            // yet.
            int retInt = 0;
            string[] strWhereFieldCol;
            strWhereFieldCol = _whereField.Split('|');
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            strBuilder.Append("WHERE [" + strWhereFieldCol[0] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[0]]));
            if (strWhereFieldCol.Length > 1)
            {
                for (int i = 1; i <= strWhereFieldCol.Length - 1; i++)
                {
                    strBuilder.Append(" AND [" + strWhereFieldCol[i] + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][strWhereFieldCol[i]]));
                }
            }
            try
            {
                cmdCommand.CommandText = strBuilder.ToString();
                cmdCommand.Connection = _sqlConnection;
                cmdCommand.ExecuteNonQuery();
                retInt = 1;

            }
            catch (Exception ex)
            {
                retInt = 0;
                LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWithParamTA: " + ex.Message);
                LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error i sletning af tables " + ex.Message);
                }
            }
            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDeleteTA(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, SqlConnection _sqlConnection)
		 {
			 // Two-key delete on the caller's connection. The keys come from the current version,
			 // whereas DoDeleteDBParmTA reads the Original version.
			 int retInt = 0;
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
			 strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2]));
			     try {
						    cmdCommand.CommandText = strBuilder.ToString();
						    cmdCommand.Connection = _sqlConnection;
						    cmdCommand.ExecuteNonQuery();
						    retInt = 1;
					    
				    }
				    catch (Exception ex) {
					    retInt = 0;
					    LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhereTA: " + ex.Message);
					    LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
					    if (!supresserrormessages) {
						    MessageBox.Show("Error i sletning af tables " + ex.Message);
					    }
				    }
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoDeleteDBParmTA(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _databaseParmName, SqlConnection _sqlConnection)
        {
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            // Reads Original values, as in DoDeleteDBParm, so the row may already be marked
            // Deleted but must not be newly added.
            strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1, DataRowVersion.Original]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2, DataRowVersion.Original]));
            try
            {
                cmdCommand.CommandText = strBuilder.ToString();
                cmdCommand.Connection = _sqlConnection;
                cmdCommand.ExecuteNonQuery();
                retInt = 1;

            }
            catch (Exception ex)
            {
                retInt = 0;
                LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhereParamTA: " + ex.Message);
                LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error i sletning af tables " + ex.Message);
                }
            }
            return retInt;
        }

        //*****************************************************************************************************
        public static int DoDeleteTA(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _whereField3, SqlConnection _sqlConnection)
		 {
			 // Three-key delete on the caller's connection without a transaction. The parameters
			 // are @WhereParm0 to @WhereParm2, and the keys come from the current version.
			 int retInt = 0;
			 SqlCommand cmdCommand = new SqlCommand();
			 StringBuilder strBuilder = new StringBuilder();
			 strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
			 strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2]) + " AND [" + _whereField3 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField3]));
			     try {
						    cmdCommand.CommandText = strBuilder.ToString();
						    cmdCommand.Connection = _sqlConnection;
						    cmdCommand.ExecuteNonQuery();
						    retInt = 1;
					    
				}
				catch (Exception ex) {
					retInt = 0;
					LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteWhereTA: " + ex.Message);
					LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
					if (!supresserrormessages) {
						MessageBox.Show("Error i sletning af tables " + ex.Message);
					}
				}
			 return retInt;
		 }
        //*****************************************************************************************************
        public static int DoDeleteDBParmTA(DataTable _dtToDB, int _noRow, string _whereField1, string _whereField2, string _whereField3, string _databaseParmName, SqlConnection _sqlConnection)
        {
            // Works like DoDeleteDBParm's three-key form, but runs on _sqlConnection as given,
            // without opening the connection or checking its state.
            int retInt = 0;
            SqlCommand cmdCommand = new SqlCommand();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DELETE FROM [" + _dtToDB.TableName + "] ");
            strBuilder.Append("WHERE [" + _whereField1 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField1, DataRowVersion.Original]) + " AND [" + _whereField2 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField2, DataRowVersion.Original]) + " AND [" + _whereField3 + "]=" + AddWhereParm(cmdCommand, _dtToDB.Rows[_noRow][_whereField3, DataRowVersion.Original]));
            try
            {
                cmdCommand.CommandText = strBuilder.ToString();
                cmdCommand.Connection = _sqlConnection;
                cmdCommand.ExecuteNonQuery();
                retInt = 1;

            }
            catch (Exception ex)
            {
                retInt = 0;
                LogFiles.WriteErrorLog("ToolLib:DbFuncfionsAll:DoDeleteDBParamTA: " + ex.Message);
                LogFiles.WriteErrorLog("CmdString: " + cmdCommand.CommandText);
                if (!supresserrormessages)
                {
                    MessageBox.Show("Error i sletning af tables " + ex.Message);
                }
            }
            return retInt;
        }


    }
}
