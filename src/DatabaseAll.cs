/*
 * Builds the SQL text and the value parameters that the DoInsert, DoUpdate and DoDelete calls of
 * DbFunctionsAll send, and looks up their connection string. The text names the table by the
 * DataTable's TableName and each column in brackets, from _fromFieldNo on; an identity column
 * (column 0 when _isIdentity is true) is never written. Every value goes in as a parameter named
 * @Field<column number>, so it never collides with the @WhereParm<N> that DbFunctionsAll appends.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace ToolLib
{
	/// <summary>
	/// SQL text, parameters and connection lookup for DbFunctionsAll
	/// </summary>
	public class DatabaseAll
	{
		// key in DbConnectAll.xml of the default connection string
		private const string defaultConnectKey = "DbConnect";

		//*****************************************************************************************************
		public static StringBuilder StringBuild(DataTable _dt, string _toDo, int _fromFieldNo, bool _isIdentity)
		{
			StringBuilder strBuilder = new StringBuilder();
			// The identity INSERT opens the transaction and declares the variable that the caller's
			// appended "SELECT @NewID = SCOPE_IDENTITY() COMMIT SELECT @NewID;" uses.
			if (_toDo == "INSERT" && _isIdentity) strBuilder.Append("DECLARE @NewID INT;\nBEGIN TRANSACTION;\n");
			return strBuilder.Append(StringBuildWitOutTRANSACTION(_dt, _toDo, _fromFieldNo, _isIdentity));
		}

		//*****************************************************************************************************
		public static StringBuilder StringBuild(DataRow _dr, string _toDo, int _fromFieldNo, bool _isIdentity)
		{
			return StringBuild(_dr.Table, _toDo, _fromFieldNo, _isIdentity);
		}

		//*****************************************************************************************************
		public static StringBuilder StringBuildWitOutTRANSACTION(DataTable _dt, string _toDo, int _fromFieldNo, bool _isIdentity)
		{
			StringBuilder strBuilder = new StringBuilder();
			StringBuilder strValues = new StringBuilder();
			for (int i = FirstField(_fromFieldNo, _isIdentity); i < _dt.Columns.Count; i++) {
				string sep = (strValues.Length == 0 ? "" : ", ");
				if (_toDo == "INSERT") {
					strBuilder.Append(sep + "[" + _dt.Columns[i].ColumnName + "]");
					strValues.Append(sep + "@Field" + i);
				}
				else strValues.Append(sep + "[" + _dt.Columns[i].ColumnName + "]=@Field" + i);
			}
			if (_toDo == "INSERT") return new StringBuilder("INSERT INTO [" + _dt.TableName + "] (" + strBuilder + ") VALUES (" + strValues + ")");
			// UPDATE ends with a blank, so the caller's "WHERE [key]=..." follows it directly.
			return new StringBuilder("UPDATE [" + _dt.TableName + "] SET " + strValues + " ");
		}

		//*****************************************************************************************************
		public static SqlCommand ParametreBuild(DataTable _dt, int _noRow, int _fromFieldNo, bool _isIdentity)
		{
			return ParametreBuild(_dt.Rows[_noRow], _fromFieldNo, _isIdentity);
		}

		//*****************************************************************************************************
		public static SqlCommand ParametreBuild(DataRow _dr, int _fromFieldNo, bool _isIdentity)
		{
			// One parameter per column that StringBuild names, in the same order; DBNull goes as NULL.
			SqlCommand cmdCommand = new SqlCommand();
			for (int i = FirstField(_fromFieldNo, _isIdentity); i < _dr.Table.Columns.Count; i++) {
				cmdCommand.Parameters.AddWithValue("@Field" + i, _dr[i]);
			}
			return cmdCommand;
		}

		//*****************************************************************************************************
		public static string GetConnectionString(string _databaseParmName)
		{
			// "" gives the default connection string; a full connection string passes through.
			return DbConnectAll.GetDbConnect(_databaseParmName == "" ? defaultConnectKey : _databaseParmName);
		}

		//*****************************************************************************************************
		private static int FirstField(int _fromFieldNo, bool _isIdentity)
		{
			return (_isIdentity && _fromFieldNo == 0 ? 1 : _fromFieldNo);
		}
	}
}
