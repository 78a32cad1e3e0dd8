/*
 * Turns JSON text into an object of the requested type.
 */
namespace CloudStorageService
{
    public interface ISerializerExternal
    {
        T DeserializeJSON<T>(string jsonString);
    }
}
