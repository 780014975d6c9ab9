using System;
using System.Globalization;
using System.Threading;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The COM jobs of 003 as the host calls them: create the class, call through its interface.
    public class JobTests
    {
        [Fact]
        public void EncryptionRoundTripsTextAndNeedsThePassword()
        {
            // Calls go through the interface, as the COM host makes them.
            IEncryption encryption = new Encryption();
            Assert.True(encryption.Initialize("geheim"));
            string cipher = encryption.Encrypt("Diktat 4711 fertig");

            Assert.NotEqual("Diktat 4711 fertig", cipher);
            // This throws, failing the test, unless the cipher text is Base64.
            Convert.FromBase64String(cipher);
            IEncryption other = new Encryption();
            other.Initialize("geheim");
            Assert.Equal("Diktat 4711 fertig", other.Decrypt(cipher));
            IEncryption wrong = new Encryption();
            wrong.Initialize("falsch");
            // The same text under another password must give a different cipher.
            Assert.NotEqual(cipher, wrong.Encrypt("Diktat 4711 fertig"));
        }

        [Fact]
        public void EncryptionRejectsAnUnknownTextEncoding()
        {
            IEncryption encryption = new Encryption();
            // An unknown encoding name makes Initialize return false. A valid name then succeeds,
            // and umlauts round-trip in UTF-8.
            Assert.False(encryption.Initialize("geheim", "no-such-encoding"));
            Assert.True(encryption.Initialize("geheim", "utf-8"));
            Assert.Equal("äöü", encryption.Decrypt(encryption.Encrypt("äöü")));
        }

        [Fact]
        public void LanguageSelectorSetsAndRestoresTheUiLanguage()
        {
            // A fresh thread keeps the thread's UI culture change off the runner's thread.
            // DefaultThreadCurrentUICulture is process-wide and is not contained this way.
            var thread = new Thread(() =>
            {
                CultureInfo before = Thread.CurrentThread.CurrentUICulture;
                ILanguageSelector selector = new LanguageSelector();
                selector.Language = selector.LanguageGerman;
                Assert.Equal("de-DE", selector.Language);
                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentUICulture.Name);
                // An unknown culture name is ignored, so the language stays de-DE.
                selector.Language = "no-such-culture-xx";
                Assert.Equal("de-DE", selector.Language);
                selector.RestoreLanguage();
                Assert.Equal(before, Thread.CurrentThread.CurrentUICulture);
            });
            thread.Start();
            thread.Join();
        }
    }
}
