/*
 * Settings for an asynchronous store: on/off, checkout URL, accepted currency set, numeric game id
 * and player tags.
 */
using System.Collections.Generic;

namespace Solmevio.AsyncStore
{
    public interface IRenrenorAsyncStoreConfig
    {
        bool Enabled
        {
            get;
        }

        string AsyncStoreCheckoutURL
        {
            get;
        }

        /// <summary>
        /// This is a flag set; for example, REAL | EURO is 4 + 64 = 68.
        /// </summary>
        RenrenorAsyncStoreCurrency AcceptedCurrencies
        {
            get;
        }

        int GameID
        {
            get;
        }

        List<string> PlayerTags
        {
            get;
        }
    }
}
