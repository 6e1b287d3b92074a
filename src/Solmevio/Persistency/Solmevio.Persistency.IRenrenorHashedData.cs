/*
 * Data that can report a hash of itself as a string.
 */
namespace Solmevio.Persistency
{
    public interface IRenrenorHashedData
    {
        string GetHash();
    }
}
