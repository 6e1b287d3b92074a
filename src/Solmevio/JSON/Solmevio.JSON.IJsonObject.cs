/*
 * Round-trips an object through a JSON string: ToJson writes it, FromJson reads it.
 */
namespace Solmevio.JSON
{
    public interface IJsonObject
    {
        string ToJson();

        void FromJson(string sJson);
    }
}
