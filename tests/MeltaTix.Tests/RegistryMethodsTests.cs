/*
 * Round-trips the login token and secret through the current user's registry: with the key
 * deleted, reading throws InvalidDataException, and after a save the stored bytes differ from the
 * plain text but decrypt back to it, non-ASCII included.
 */
using System.IO;
using MeltaTix.Utilities;
using Microsoft.Win32;
using Xunit;

namespace MeltaTix.Tests
{
    public class RegistryMethodsTests
    {
        [Fact]
        public void StoredTokensComeBackDecryptedAndNoneStoredThrows()
        {
            // Passing false keeps DeleteSubKeyTree from throwing when the key is absent; the call
            // also removes any token stored by a real login.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\BRADEMEX.com", false);
            Assert.Throws<InvalidDataException>(() => RegistryMethods.GetTokenFromRegistry(out _, out _));

            RegistryMethods.SaveTokenToRegistry(EncryptionMethods.EncryptStringToBytes("token"), EncryptionMethods.EncryptStringToBytes("sécret"));
            RegistryMethods.GetTokenFromRegistry(out byte[] token, out byte[] secret);

            Assert.NotEqual("token", System.Text.Encoding.UTF8.GetString(token));
            Assert.Equal("token", EncryptionMethods.DecryptStringFromBytes(token));
            Assert.Equal("sécret", EncryptionMethods.DecryptStringFromBytes(secret));
        }
    }
}
