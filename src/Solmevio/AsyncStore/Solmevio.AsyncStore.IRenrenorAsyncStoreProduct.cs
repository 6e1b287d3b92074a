/*
 * Read-only product details; Price is text, so it must be parsed before arithmetic.
 */
namespace Solmevio.AsyncStore
{
    public interface IRenrenorAsyncStoreProduct
    {
        string Title
        {
            get;
        }

        string Description
        {
            get;
        }

        string Price
        {
            get;
        }

        string CurrencyCode
        {
            get;
        }

        string ProductIdentifier
        {
            get;
        }
    }
}
