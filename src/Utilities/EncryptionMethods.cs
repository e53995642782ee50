using System.Security.Cryptography;
using System.Text;

namespace MeltaTix.Utilities
{
    /// <summary>
    /// Encryption for the current user, for the stored tokens and the consumer pair.
    /// </summary>
    static class EncryptionMethods
    {
        /// <summary>
        /// Encrypts the UTF-8 bytes of the text so that only the current user can decrypt them.
        /// </summary>
        public static byte[] EncryptStringToBytes(string text)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// Decrypts bytes made by EncryptStringToBytes back into the text.
        /// </summary>
        public static string DecryptStringFromBytes(byte[] data)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
        }
    }
}
