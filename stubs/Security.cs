// Stand-in for the system's shared security, SMTP and Jira libraries: AES-256 encryption of stored secrets, the SMTP
// connection error and the Jira REST answer, with only the members that this service calls.
using System.Security.Cryptography;
using System.Text;
using Jalridex.Mddso.MdcsCommon.Encryption.Abstractions;
using Jalridex.Mddso.Security.Encryption;

namespace Jalridex.Mddso.MdcsCommon.Encryption.Abstractions
{
    public interface IManagedAes
    {
        string Encrypt(string plainText);
        string Decrypt(string cipherText);
    }
}

namespace jalridex.mdss.database.common
{
    public interface IManagedAesFactory
    {
        /// <summary>
        /// Null takes the service's configured key; otherwise a base64 key.
        /// </summary>
        IManagedAes Create(string key = null);
    }

    public class ManagedAesFactory(string configuredKey) : IManagedAesFactory
    {
        public IManagedAes Create(string key = null) => new ManagedAes(Convert.FromBase64String(key ?? configuredKey));
    }
}

namespace Jalridex.Mddso.Security.Encryption
{
    public class ManagedAes(byte[] key) : IManagedAes
    {
        public string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            return Convert.ToBase64String([.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV)]);
        }

        public string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}

namespace Jalridex.Mddso.MdcsCommon.Smtp
{
    public class SmtpConnectionException(string message, Exception innerException) : Exception(message, innerException);
}

namespace Jalridex.Mddso.Common.Jira
{
    public record JiraIssue(string Id, string Key, string Self);
}
