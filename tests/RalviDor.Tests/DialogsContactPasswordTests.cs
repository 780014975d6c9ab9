using System;
using System.IO;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // Contact passwords (ContactPasswordManager) as the host, FileEncryption and VModeHelper use them.
    [Collection("password stores")]
    public class DialogsContactPasswordTests : IDisposable
    {
        private readonly string store = Path.Combine(Path.GetTempPath(), "h6-cps-" + Guid.NewGuid().ToString("N") + ".xml");

        public DialogsContactPasswordTests()
        {
            // RepositoryPath is static, so tests sharing it belong to the "password stores"
            // collection and don't run in parallel.
            ContactPasswordManager.RepositoryPath = store;
        }

        public void Dispose()
        {
            File.Delete(store);
        }

        [Fact]
        public void ContactPasswordIsAddedOnceAndQueriedAsFileKey()
        {
            IContactPasswordManager manager = new ContactPasswordManager();
            Assert.False(manager.ContactPasswordExists("Mueller"));
            Assert.True(manager.AddContact("Mueller", "geheim1"));
            // Names compare without case: "mueller" counts as a duplicate and is refused.
            Assert.False(manager.AddContact("mueller", "anders22"));

            Assert.True(manager.ContactPasswordExists("MUELLER"));
            // A new instance reads the store file. GetPassword returns the derived 32-byte key,
            // while GetFilePassword returns the plain password.
            Assert.Equal(Encryption.Create32ByteKey("geheim1"), new ContactPasswordManager().GetPassword("Mueller"));
            Assert.Equal("geheim1", manager.GetFilePassword("Mueller"));
            Assert.True(manager.CheckFilePassword("Mueller", "geheim1"));
            Assert.False(manager.CheckFilePassword("Mueller", "geheim2"));
            // The plain password never appears in the store file.
            Assert.DoesNotContain("geheim1", File.ReadAllText(store));
        }

        [Fact]
        public void FiltersTellEntriesOfOneNameApart()
        {
            var manager = new ContactPasswordManager();
            // -1 stands for an entry without a user number.
            manager.AddContact("Schmidt", "ohneNummer", -1, "", 0);
            manager.AddContact("Schmidt", "mitNummer7", 7, "", 0);

            Assert.Equal("mitNummer7", manager.GetFilePassword("Schmidt", 7));
            Assert.False(manager.ContactPasswordExists("Schmidt", 8));
            // Without the flag only the entry without a number is returned. With true, both are.
            Assert.Equal(new[] { Encryption.Create32ByteKey("ohneNummer") }, manager.GetAllPasswords("Schmidt"));
            Assert.Equal(2, System.Linq.Enumerable.Count(manager.GetAllPasswords("Schmidt", true)));
            // FindUserIndex gives -1 when no entry matches and otherwise the entry's position,
            // here 1 for the second.
            Assert.Equal(-1, ContactPasswordManager.FindUserIndex(manager.GetIndividualUserInfos(), "Schmidt", 8, null, 0));
            Assert.Equal(1, ContactPasswordManager.FindUserIndex(manager.GetIndividualUserInfos(), "Schmidt", 7, null, 0));
            Assert.True(manager.RemoveContact("Schmidt", 7));
            Assert.Null(manager.GetFilePassword("Schmidt", 7));
        }

        [Fact]
        public void ConnectPasswordMovesToTheContact()
        {
            var manager = new ContactPasswordManager();
            string token = manager.AddConnectPassword(new DateTime(2024, 5, 17, 8, 30, 0), "verbinden");
            // The token is the time as yyyyMMddHHmmss, then "^" and the password. Queries use the
            // time part alone.
            Assert.Equal("20240517083000^verbinden", token);
            Assert.Equal("verbinden", manager.QueryConnectPassword("20240517083000"));

            Assert.True(manager.MoveConnectPasswordToContactPassword("20240517083000", "App-Nutzer"));
            Assert.Null(manager.QueryConnectPassword("20240517083000"));
            Assert.Equal("verbinden", manager.GetFilePassword("App-Nutzer"));
            // A second move fails because the connect password is gone.
            Assert.False(manager.MoveConnectPasswordToContactPassword("20240517083000", "App-Nutzer"));
        }
    }
}
