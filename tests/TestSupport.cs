/*
 * Shared by ToolLib's tests: message boxes off, the tests run one at a time (they share the settings
 * file, the error log and the database), and small helpers for the error log and the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using ToolLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ToolLib.Tests
{
	public static class TestSupport
	{
		public static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToolLibError.log");
		private static int tableNo;

		static TestSupport() { DbFunctionsAll.supresserrormessages = true; }

		public static string Connect { get { DbFunctionsAll.supresserrormessages = true; return DbConnectAll.GetDbConnect("DbConnect"); } }

		public static string ReadLog() { return File.Exists(LogPath) ? File.ReadAllText(LogPath) : ""; }

		public static object Scalar(string _sql)
		{
			using (SqlConnection cnn = new SqlConnection(Connect)) {
				cnn.Open();
				return new SqlCommand(_sql, cnn).ExecuteScalar();
			}
		}

		// creates a table with the given columns and returns it filled from the database
		public static DataTable Table(string _columns, params string[] _inserts)
		{
			string name = "T" + (++tableNo) + "_" + DateTime.Now.Ticks;
			DataSet ds = new DataSet();
			using (SqlConnection cnn = new SqlConnection(Connect)) {
				cnn.Open();
				new SqlCommand("CREATE TABLE [" + name + "] (" + _columns + ")", cnn).ExecuteNonQuery();
				foreach (string values in _inserts) new SqlCommand("INSERT INTO [" + name + "] " + values, cnn).ExecuteNonQuery();
				new SqlDataAdapter("SELECT * FROM [" + name + "]", cnn).Fill(ds, name);
			}
			return ds.Tables[name];
		}
	}
}
