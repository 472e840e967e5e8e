/*
 * Converts a string to Base64 text sealed with Windows DPAPI under machine scope, and reverses it.
 * Only that same computer can unseal the value, and any account on it can.
 */
using System.Security.Cryptography;
using System.Text;

namespace ITSLibrary
{
    public class Encrypt
    {
        public static string MachineSpecificEncrypt(string text)
        {
            // Both directions use UTF-16, so text sealed here must be unsealed by
            // MachineSpecificDecrypt to read back correctly.
            var bytes = Encoding.Unicode.GetBytes(text);
            var encryptBytes = ProtectedData.Protect(bytes, null, DataProtectionScope.LocalMachine);
            return System.Convert.ToBase64String(encryptBytes);
        }
        public static string MachineSpecificDecrypt(string text)
        {
            var bytes = System.Convert.FromBase64String(text);
            var decryptedBytes = ProtectedData.Unprotect(bytes, null, DataProtectionScope.LocalMachine);
            return Encoding.Unicode.GetString(decryptedBytes);
        }
    }
}
