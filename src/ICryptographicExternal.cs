/*
 * The hash and HMAC operations that the client library calls; each returns the raw digest bytes.
 */
namespace CloudStorageService
{
    public interface ICryptographicExternal
    {
        byte[] MD5(byte[] contentByte);

        byte[] HMAC_MD5(byte[] contentByte);

        byte[] HMAC_SHA1(string sign, string secretKey);

        byte[] SHA1(byte[] contentByte);

        /// <summary>
        /// The tests expect hashing from the current position to the end.
        /// </summary>
        byte[] SHA256(System.IO.Stream fs);

        byte[] SHA256(byte[] contentByte);

        byte[] HMAC_SHA256(byte[] key, byte[] data);
    }
}
