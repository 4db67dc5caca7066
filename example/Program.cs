/*
 * ToolLib's one short example: a data-entry program's use of the library against the default
 * connection in DbConnectAll.xml. It creates a table, saves two new rows from a BindingSource with
 * DoInsertUpdateCancel, edits and saves the first, deletes the second with DoDelete, and prints the
 * rows the database then holds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using ToolLib;

namespace ToolLibExample
{
	public class Program
	{
		//*****************************************************************************************************
		public static void Main()
		{
			DbFunctionsAll.supresserrormessages = true;
			string connect = DbConnectAll.GetDbConnect("DbConnect");
			DataSet ds = new DataSet();
			using (SqlConnection cnn = new SqlConnection(connect)) {
				cnn.Open();
				new SqlCommand("CREATE TABLE [Customer] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(50), [Credit] DECIMAL(10,2))", cnn).ExecuteNonQuery();
				new SqlDataAdapter("SELECT * FROM [Customer]", cnn).Fill(ds, "Customer");
			}
			DataTable dt = ds.Tables["Customer"];
			BindingSource bs = new BindingSource(ds, "Customer");

			foreach (string name in new[] { "Anna", "Bo" }) {
				DataRowView rv = (DataRowView)bs.AddNew();
				bs.Position = bs.Count - 1;     // Mono's BindingSource does not always move to the new row
				DbFunctionsAll.InitRecord(dt, rv.Row);
				rv["Name"] = name;
				rv["Credit"] = 100m;
				int key = DbFunctionsAll.DoInsertUpdateCancel("save", bs, ds, "Customer", 0, true, "Id");
				Console.WriteLine("Inserted " + name + ": key " + key);
			}

			bs.Position = 0;
			((DataRowView)bs.Current)["Credit"] = 250.50m;
			Console.WriteLine("Updated Anna: return " + DbFunctionsAll.DoInsertUpdateCancel("save", bs, ds, "Customer", 0, true, "Id"));
			Console.WriteLine("Deleted Bo: return " + DbFunctionsAll.DoDelete(dt, 1, "Id"));

			using (SqlConnection cnn = new SqlConnection(connect)) {
				cnn.Open();
				using (SqlDataReader rd = new SqlCommand("SELECT [Id], [Name], [Credit] FROM [Customer]", cnn).ExecuteReader()) {
					while (rd.Read()) Console.WriteLine("Row: " + rd["Id"] + " " + rd["Name"] + " " + rd["Credit"]);
				}
			}
		}
	}
}
