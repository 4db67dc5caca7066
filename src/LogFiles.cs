/*
 * Writes the error lines that the catch blocks of DbFunctionsAll report. Each call appends one line,
 * the date and time followed by the message, to ToolLibError.log in the application's base
 * directory, the same folder that holds DbConnectAll.xml.
 */
using System;
using System.IO;

namespace ToolLib
{
	/// <summary>
	/// Error log of the library
	/// </summary>
	public class LogFiles
	{
		//*****************************************************************************************************
		public static void WriteErrorLog(string _message)
		{
			string sPath = System.AppDomain.CurrentDomain.BaseDirectory ;
			File.AppendAllText(sPath + @"\ToolLibError.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + _message + Environment.NewLine);
		}
	}
}
