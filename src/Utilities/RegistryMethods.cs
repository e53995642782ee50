using System.IO;
using Microsoft.Win32;

namespace MeltaTix.Utilities
{
    /// <summary>
    /// Keeps the encrypted access pair under the current user's key that the Settings window
    /// creates.
    /// </summary>
    static class RegistryMethods
    {
        private const string KeyName = "Software\\BRADEMEX.com";

        /// <summary>
        /// Stores the encrypted token and secret, replacing any pair stored before.
        /// </summary>
        public static void SaveTokenToRegistry(byte[] token, byte[] secret)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue("Token", token, RegistryValueKind.Binary);
                key.SetValue("TokenSecret", secret, RegistryValueKind.Binary);
            }
        }

        /// <summary>
        /// Reads the encrypted pair. Throws when none is stored, i.e. the user is not signed in.
        /// </summary>
        public static void GetTokenFromRegistry(out byte[] token, out byte[] secret)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                token = key?.GetValue("Token") as byte[];
                secret = key?.GetValue("TokenSecret") as byte[];
            }

            if (token == null || secret == null)
                throw new InvalidDataException("No access token is stored.");
        }
    }
}
