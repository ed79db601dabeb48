using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AACE;
using AACE.Encryption;
using Xunit;

namespace Tests
{
    public class AACETests
    {
        [Fact]
        public void ClientDataEncryptRoundTripsAndRefusesAnotherClientsKey()
        {
            string file = Path.Combine(TestEnv.NewFolder(), "config.xml");
            File.WriteAllText(file, "<configuration><add key=\"ShopName\" value=\"shop.test\" /></configuration>");
            byte[] plain = File.ReadAllBytes(file);

            foreach (var type in new[] { EncryptionFactory.EncyptType.SHA256, EncryptionFactory.EncyptType.MD5 })
            {
                byte[] encrypted = new ClientDataEncrypt(42, type).EncryptFile(file);
                Assert.NotEqual(plain, encrypted);
                string encryptedFile = file + "." + type;
                File.WriteAllBytes(encryptedFile, encrypted);
                Assert.Equal(plain, new ClientDataEncrypt(42, type).DecryptFile(encryptedFile));

                byte[] wrong = null;
                var error = Record.Exception(() => wrong = new ClientDataEncrypt(43, type).DecryptFile(encryptedFile));
                Assert.True(error is CryptographicException || !plain.SequenceEqual(wrong));
            }
        }

        [Fact]
        public void GeneratedKeyChangesWithTheDay()
        {
            string hash = Session.HashPassword("secret");
            Assert.NotEqual(hash, Session.HashPassword("Secret"));
            var morning = new DateTime(2026, 12, 13, 8, 0, 0);
            Assert.Equal(Session.GenerateKey(hash, morning), Session.GenerateKey(hash, morning.AddHours(15)));
            Assert.NotEqual(Session.GenerateKey(hash, morning), Session.GenerateKey(hash, morning.AddDays(1)));
            Assert.NotEqual(Session.GenerateKey(hash, morning), Session.GenerateKey(Session.HashPassword("other"), morning));
        }
    }
}
