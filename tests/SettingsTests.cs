/*
 * Jobs 1-3: reading, changing and adding settings in DbConnectAll.xml, on the copy beside the tests,
 * which each test restores.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ToolLib.Tests
{
	public class SettingsTests : IDisposable
	{
		/// <summary>
		/// The settings file is the copy beside the test binaries.
		/// </summary>
		private readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbConnectAll.xml");
		private readonly string saved;

		/// <summary>
		/// xUnit creates a new instance for each test and disposes it afterwards. The constructor
		/// saves the file text and Dispose writes it back, so every test starts from the same file.
		/// </summary>
		public SettingsTests() { saved = File.ReadAllText(path); }
		public void Dispose() { File.WriteAllText(path, saved); }

		private int Count(string _key)
		{
			// Counts the add elements whose key attribute equals _key.
			return XDocument.Load(path).Root.Elements("add").Count(e => (string)e.Attribute("key") == _key);
		}

		[Fact]
		public void GetDbConnectLooksUpAKeyAndPassesAConnectionStringThrough()
		{
			Assert.Contains("Initial Catalog", DbConnectAll.GetDbConnect("DbConnect"));
			// An unknown key gives "". Text that is itself a connection string, however, comes
			// back unchanged.
			Assert.Equal("", DbConnectAll.GetDbConnect("NoSuchKey"));
			Assert.Equal("Data Source=x;Initial Catalog=y", DbConnectAll.GetDbConnect("Data Source=x;Initial Catalog=y"));
		}

		[Fact]
		public void DuplicateKeyGivesTheFirstToGetDbConnectAndTheLastToGetAppSetting()
		{
			// The file is overwritten with two entries for one key, so the two readers can be told
			// apart.
			File.WriteAllText(path, "<settings><add key=\"Dup\" value=\"one\"/><add key=\"Dup\" value=\"two\"/></settings>");
			Assert.Equal("one", DbConnectAll.GetDbConnect("Dup"));
			Assert.Equal("two", DbConnectAll.GetAppSetting("Dup"));
			Assert.Equal("", DbConnectAll.GetAppSetting("NoSuchKey"));
		}

		[Fact]
		public void SetAppSettingChangesTheValueInTheFile()
		{
			DbConnectAll.SetAppSetting("DbConnect", "changed");
			Assert.Equal("changed", DbConnectAll.GetAppSetting("DbConnect"));
			// SetAppSetting changes the value in place and adds no second entry.
			Assert.Equal(1, Count("DbConnect"));
		}

		[Fact]
		public void AddAppSettingAppendsANewKeyAndOverwritesAnExistingOne()
		{
			DbConnectAll.AddAppSetting("NewKey", "first");
			// A new key is appended as the last add element.
			Assert.Equal("NewKey", (string)XDocument.Load(path).Root.Elements("add").Last().Attribute("key"));
			DbConnectAll.AddAppSetting("NewKey", "second");
			Assert.Equal("second", DbConnectAll.GetAppSetting("NewKey"));
			// A second AddAppSetting with the same key overwrites the value and adds no duplicate.
			Assert.Equal(1, Count("NewKey"));
		}
	}
}
