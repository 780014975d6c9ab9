using System;
using System.IO;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // File and folder encryption jobs (FileEncryption, FolderPasswordManager) and the password search
    // of FileEncryption.Decryption as far as it needs no prompt.
    [Collection("password stores")]
    public class DialogsFileEncryptionTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "h6-enc-" + Guid.NewGuid().ToString("N"));

        public DialogsFileEncryptionTests()
        {
            Directory.CreateDirectory(dir);
            ContactPasswordManager.RepositoryPath = Path.Combine(dir, "cps.xml");
            SClipPasswordManager.RepositoryPath = Path.Combine(dir, "sps.xml");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void FileIsEncryptedAndDecryptedWithItsPassword()
        {
            IFileEncryption encryption = new FileEncryption();
            string plain = Write("diktat.wav", "RIFF Diktat 4711");
            string encrypted = plain + ".enc";
            string back = Path.Combine(dir, "zurueck.wav");

            Assert.True(encryption.EncryptFile(plain, "geheim1", encrypted));
            Assert.False(File.Exists(plain));
            Assert.DoesNotContain("Diktat", File.ReadAllText(encrypted));

            Assert.False(encryption.DecryptFile(encrypted, "falsch1", back, false));
            Assert.False(File.Exists(back));
            Assert.True(encryption.DecryptFile(encrypted, "geheim1", back));
            Assert.Equal("RIFF Diktat 4711", File.ReadAllText(back));
            Assert.False(File.Exists(encrypted));
        }

        [Fact]
        public void DecryptionNeedsTheTrailer()
        {
            string plain = Write("ohne.wav", "RIFF ohne Kennung");
            string encrypted = plain + ".enc";
            using (FileStream source = File.OpenRead(plain))
            using (FileStream target = File.Create(encrypted))
                FileEncryption.EncryptStream(source, Encryption.Create32ByteKey("geheim1"), target);

            Assert.False(new FileEncryption().DecryptFile(encrypted, "geheim1", Path.Combine(dir, "x.wav"), false));
            Assert.True(File.Exists(encrypted));
        }

        [Fact]
        public void DecryptionTriesSClipThenSenderThenRecipientPasswords()
        {
            var contacts = new ContactPasswordManager();
            contacts.AddContact("Absender", "falsch11");
            contacts.AddContact("Empfaenger", "richtig1", 12);
            string encrypted = Write("brief@@91$!ABCDEFGH@@.wav", "RIFF Brief");
            Assert.True(new FileEncryption().EncryptFile(encrypted, "richtig1", encrypted + ".enc"));
            SClipPasswordManager.SavePassword(encrypted, Encryption.Create32ByteKey("falsch22"));

            Assert.True(new FileEncryption().Decryption(encrypted + ".enc", "Absender", "Empfaenger", 3, false, 0));
            Assert.Equal("RIFF Brief", File.ReadAllText(encrypted));
            Assert.False(File.Exists(encrypted + ".enc"));
            // the wrong sClip password was dropped, the found one saved in its place
            Assert.Equal(Encryption.Create32ByteKey("richtig1"), SClipPasswordManager.GetPassword(encrypted));

            Assert.True(new FileEncryption().EncryptFile(encrypted, "richtig1", encrypted + ".enc"));
            Assert.True(new FileEncryption().Decryption(encrypted + ".enc", null, null, 0, false, 0));
            Assert.Equal("RIFF Brief", File.ReadAllText(encrypted));

            // encrypted with the fallback key: the saved sClip password is now wrong, the fallback opens it
            Assert.True(new FileEncryption().EncryptFile(encrypted, "encrypted by selvolio", encrypted + ".enc"));
            Assert.True(new FileEncryption().Decryption(encrypted + ".enc", null, null, 0, false, 0));
            Assert.Equal("RIFF Brief", File.ReadAllText(encrypted));
        }

        [Fact]
        public void FolderIsEncryptedAndItsPasswordKnown()
        {
            IFolderPasswordManager folders = new FolderPasswordManager();
            string folder = Path.Combine(dir, "Ordner" + Guid.NewGuid().ToString("N"));
            Assert.False(folders.MakeFolderEncrypted(folder, "kurz"));
            Assert.True(folders.MakeFolderEncrypted(folder, "geheim1"));
            Assert.False(folders.MakeFolderEncrypted(folder, "anders1"));

            Assert.True(folders.IsFolderEncrypted(folder));
            Assert.True(folders.FolderPasswordKnown(folder));
            Assert.Equal("geheim1", folders.GetFolderPassword(folder));
            Assert.True(folders.RemoveFolderEncryption(folder));
            Assert.False(folders.IsFolderEncrypted(folder));
            Assert.False(folders.FolderPasswordKnown(folder));
        }
    }
}
