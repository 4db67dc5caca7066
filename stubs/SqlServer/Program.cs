/*
 * Stand-in for SQL Server, used by ToolLib's tests and example only. It listens on loopback, on the
 * port given as its one argument (the start script takes it from the default connection string in
 * src/DbConnectAll.xml), and gives each client connection a TdsSession on a fresh SQLite database
 * that it creates when it starts.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			string dbPath = Path.Combine(Path.GetTempPath(), "toollib-sqlserver-" + port + ".db");
			foreach (string file in new[] { dbPath, dbPath + "-wal", dbPath + "-shm" }) File.Delete(file);
			string connectionString = "Data Source=" + dbPath;
			using (var db = new SqliteConnection(connectionString)) {
				db.Open();
				using var cmd = db.CreateCommand();
				cmd.CommandText = "PRAGMA journal_mode=WAL";
				cmd.ExecuteNonQuery();
			}
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in: listening on 127.0.0.1:" + port + ", database " + dbPath);
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => new TdsSession(client, connectionString).Run()) { IsBackground = true }.Start();
			}
		}
	}
}
