/*
 * Serializes objects to text and deserializes JSON text into a requested type.
 */
namespace Clients.General.HttpClient.Interfaces
{
    public interface ISerializeService
    {
        string Serialize(object value);

        T Deserialize<T>(string json);
    }
}
