/*
 * Turns JSON text into an object of the requested type, using a single JavaScriptSerializer stored
 * in a static field and shared by every instance.
 */
using System.Web.Script.Serialization;

namespace CloudStorageService.DesktopExtension
{
    internal class SerializerExternal : ISerializerExternal
    {
        private static JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();

        public T DeserializeJSON<T>(string jsonString)
        {
            return javaScriptSerializer.Deserialize<T>(jsonString);
        }
    }
}
