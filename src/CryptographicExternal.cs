/*
 * Computes digests and keyed hashes using the .NET Framework cryptography classes: MD5, SHA-1 and
 * SHA-256 digests, plus HMAC with MD5, SHA-1 and SHA-256. Each method creates its own algorithm
 * object and disposes it afterwards, so calls share no state.
 */
using System.Security.Cryptography;
using System.Text;

namespace CloudStorageService.DesktopExtension
{
    internal class CryptographicExternal : ICryptographicExternal
    {
        public byte[] MD5(byte[] contentByte)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                return md5.ComputeHash(contentByte);
            }
        }

        public byte[] HMAC_MD5(byte[] contentByte)
        {
            using (var hmacmd5 = new HMACMD5())
            {
                // The input becomes the HMAC key rather than the message, replacing the key the
                // constructor generated.
                hmacmd5.Key = contentByte;
                // The message is empty, so the result depends only on the supplied key bytes.
                return hmacmd5.ComputeHash(new byte[0]);
            }
        }

        public byte[] HMAC_SHA1(string sign, string secretKey)
        {
            var encoding = Encoding.UTF8;
            // Both strings are encoded as UTF-8 before use. The secret key becomes the HMAC key
            // and the sign string is the message.
            using (var hmac = new HMACSHA1(encoding.GetBytes(secretKey)))
            {
                byte[] buffertoSign = encoding.GetBytes(sign);
                return hmac.ComputeHash(buffertoSign);
            }
        }

        public byte[] SHA1(byte[] contentByte)
        {
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                return sha1.ComputeHash(contentByte);
            }
        }

        public byte[] SHA256(System.IO.Stream fs)
        {
            using (var sha256 = new SHA256Managed())
            {
                // Reads from the stream's current position to its end and leaves the stream open
                // for the caller.
                return sha256.ComputeHash(fs);
            }
        }

        public byte[] SHA256(byte[] contentByte)
        {
            using (var sha256 = new SHA256Managed())
            {
                return sha256.ComputeHash(contentByte);
            }
        }

        public byte[] HMAC_SHA256(byte[] key, byte[] data)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(data);
            }
        }
    }
}
