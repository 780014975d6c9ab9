using System;
using System.IO;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // Private-profile rules ValreRiaIni and the DeSync favourites rest on.
    public class IniTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own file, deleted in
        /// Dispose.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "RalviDorIni" + Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SectionsKeepTheirOwnKeys()
        {
            var ini = new Ini(path);
            ini.IniWriteValue("DN2000", "LocalBasePath", @"C:\Diktate");
            ini.IniWriteValue("CENTPARAM", "LocalBasePath", "zentral");
            // Section and key names match regardless of case: "dn2000" joins [DN2000], so the file
            // ends up with two sections.
            ini.IniWriteValue("dn2000", "NetBasePath", @"\\server\diktate");

            Assert.Equal(@"C:\Diktate", ini.IniReadValue("DN2000", "localbasepath", "", 0));
            Assert.Equal("zentral", ini.IniReadValue("CENTPARAM", "LocalBasePath", "", 0));
            Assert.Equal(@"\\server\diktate", ini.IniReadValue("DN2000", "NetBasePath", "", 0));
            Assert.Equal(2, Array.FindAll(File.ReadAllLines(path), l => l.StartsWith("[")).Length);
        }

        [Fact]
        public void MissingValuesGiveTheDefaultAndNullDeletes()
        {
            var ini = new Ini(path);
            Assert.Equal("100", ini.IniReadValue("DN2000", "PlaybackLatency", "100", 0));
            ini.IniWriteValue("DN2000", "PlaybackLatency", "250");
            Assert.Equal("250", ini.IniReadValue("DN2000", "PlaybackLatency", "100", 0));
            ini.IniDeleteValue("DN2000", "PlaybackLatency");
            Assert.Equal("100", ini.IniReadValue("DN2000", "PlaybackLatency", "100", 0));
            // A null default reads as "", not null.
            Assert.Equal("", Ini.ReadValue("DeSync", "MyContacts", null, path, 0));
        }

        [Fact]
        public void ValuesAreTrimmedUnquotedAndCutToTheBuffer()
        {
            // The file holds a comment line, padding around key and value, and a quoted value.
            File.WriteAllLines(path, new[] { "; comment", "[DN2000]", "  TypistShortcut =  \"ab c\"  ", "DeSyncYourEMailAdress=mail@example.org" });
            Assert.Equal("ab c", Ini.ReadValue("DN2000", "TypistShortcut", "", path, 0));
            // A buffer of 5 keeps four characters plus the terminator, giving "mail". A size of 0
            // returns the whole value, as the other reads show.
            Assert.Equal("mail", Ini.ReadValue("DN2000", "DeSyncYourEMailAdress", "", path, 5));
            Ini.WriteValue("DN2000", "TypistShortcut", "xy", path);
            // Rewriting a value keeps the comment line in place.
            Assert.Equal("; comment", File.ReadAllLines(path)[0]);
            Assert.Equal("xy", new Ini(path).IniReadValue("DN2000", "TypistShortcut", "", 0));
        }
    }
}
