/*
 * Reads and writes key/value pairs stored as child elements of a "settings" root in
 * DbConnectAll.xml, in the application's base directory. Every method reloads the file from disk,
 * so no document is shared between calls and each call sees the last saved state. Keys are matched
 * with a case-sensitive string.Compare against each child's key attribute. AddAppSetting hands
 * existing keys to SetAppSetting, which does its own load and save.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.IO;

namespace ToolLib
{

	/// <summary>
	/// Read DB connect related settings from the settings file
	/// </summary>
	public class DbConnectAll
	{
		// returns the value stored under the key, or the argument itself when it is already a connection string
		public static string GetDbConnect(string appSettingName) 
		{
			// if the db-connection string, returns just string
			if( appSettingName.Contains("Initial Catalog") == false ) 
			{
				// Reached only when the argument lacks "Initial Catalog", so a full connection
				// string never needs a settings entry.
				XmlDocument oXMLDoc = new System.Xml.XmlDocument() ;
				string sPath = System.AppDomain.CurrentDomain.BaseDirectory ;

				// Closing the reader right after Load, also when Load throws, releases the file, so a
				// later Save in this class can overwrite it.
				using (StreamReader sr = new StreamReader(sPath + @"\DbConnectAll.xml")) {
					oXMLDoc.Load( sr );
				}

				//from app setting loads db connection and service url infomation
				XmlNode oRootNode = oXMLDoc["settings"] ;

				foreach(XmlNode oNode in oRootNode ) 
				{
					// A child node without a key attribute, such as a comment, is passed over.
					if( string.Compare(appSettingName, oNode.Attributes?["key"]?.Value) == 0) 
					{
						// Returns the first match, whereas GetAppSetting keeps scanning and
						// returns the last.
						return oNode.Attributes["value"].Value;
					}
				}
			}
			else return appSettingName;

			//if not exists return
			return "";
		} // GetDbConnect(string appSettingName) 


		// Set up the Database connection string
		public static void SetAppSetting(string appSettingName, string appSettingValue)
		{
			XmlDocument oXMLDoc = new System.Xml.XmlDocument() ;
			string sPath = System.AppDomain.CurrentDomain.BaseDirectory ;	// config file path

			using (StreamReader sr = new StreamReader(sPath + @"\DbConnectAll.xml")) {
				oXMLDoc.Load( sr );
			}

			XmlNode oRootNode = oXMLDoc["settings"];
			//zone that inquires each character string from a Setting node
			foreach( XmlNode oNode in oRootNode.ChildNodes ) 
			{
				if( string.Compare(appSettingName, oNode.Attributes?["key"]?.Value) == 0 ) 
				{
					// All nodes with a matching key are updated; if none matches, the file is
					// saved back unchanged.
					oNode.Attributes["value"].Value = appSettingValue;
				}
			} // for
		
			oXMLDoc.Save( sPath + @"\DbConnectAll.xml"  );
		} //SetAppSetting(string appSettingName, string appSettingValue)


		/// <summary>
		/// Returns the value stored under the given key, or an empty string.
		/// </summary>
		/// <param name="appSettingName"></param>
		/// <returns></returns>
		public static string GetAppSetting(string appSettingName)
		{	
			//initial
			string returnValue = "";

			XmlDocument oXMLDoc = new System.Xml.XmlDocument() ;		// XML 문서생성
			
			string sPath = System.AppDomain.CurrentDomain.BaseDirectory ;

			using (StreamReader sr = new StreamReader(sPath + @"\DbConnectAll.xml")) {
				oXMLDoc.Load( sr );
			}

			//XML ROOT Node
			XmlNode oRootNode = oXMLDoc["settings"];

			//zone that inquires each character string from a Setting node
			foreach( XmlNode oNode in oRootNode ) 
			{
				// With duplicate keys the last value wins; no match leaves the empty string.
				if( string.Compare(appSettingName, oNode.Attributes?["key"]?.Value) == 0) returnValue = oNode.Attributes["value"].Value;
			}
			return returnValue;
		} // GetAppSetting(string appSettingName)


		/// <summary>
		/// The appSettingName is added with the given value.
		/// When appSettingName already exists, its value is overwritten.
		/// </summary>
		/// <param name="appSettingName"></param>
		/// <param name="appSettingValue"></param>
		public static void AddAppSetting(string appSettingName, string appSettingValue)
		{
			XmlDocument oXMLDoc = new System.Xml.XmlDocument() ;
			string sPath = System.AppDomain.CurrentDomain.BaseDirectory ;	// config file path

			using (StreamReader sr = new StreamReader(sPath + @"\DbConnectAll.xml")) {
				oXMLDoc.Load( sr );
			}

			bool isExists = false;

			XmlNode oRootNode = oXMLDoc["settings"];
			//zone that inquires each character string from a Setting node
			foreach( XmlNode oNode in oRootNode ) 
			{
				// This only checks whether the key exists; on the update path this loaded document
				// is discarded.
				if( string.Compare(appSettingName, oNode.Attributes?["key"]?.Value)  == 0) isExists = true;
			}

			// if setting already has appsettingsname, update its value instead of adding.
			if (isExists)  
			{
				// SetAppSetting reloads and saves the file itself, so nothing is saved here.
				SetAppSetting(appSettingName, appSettingValue);
			}
			else
			{
				XmlNode oRoot = oXMLDoc.SelectSingleNode("/settings");
				XmlElement add = oXMLDoc.CreateElement("add");
				add.SetAttribute("key",appSettingName);
				add.SetAttribute("value",appSettingValue);
				// New entries are appended at the end of settings as an add element with key and
				// value attributes.
				oRoot.AppendChild(add); 

				//save
				oXMLDoc.Save( sPath + @"\DbConnectAll.xml" );
			}
		} // AddAppSetting(string appSettingName, string appSettingValue)

	} // DbConnectAll
} // ToolLib NameSpace
