/*
 * Install assigns one shared cryptography, thread and serializer implementation to
 * ExternalManager. Calling it more than once reassigns the same three static objects.
 */
using System.Web.Script.Serialization;

namespace CloudStorageService.DesktopExtension
{
    public static class DesktopExtension
    {
        private static readonly ICryptographicExternal cryptographic = new CryptographicExternal();
        private static readonly IThreadExternal threadExternal = new ThreadExternal();
        private static readonly ISerializerExternal serializerExternal = new SerializerExternal();

        public static void Install()
        {
            ExternalManager.ExternalCryptographic = cryptographic;
            ExternalManager.ExternalThread = threadExternal;
            ExternalManager.ExternalSerializer = serializerExternal;
        }
    }
}
