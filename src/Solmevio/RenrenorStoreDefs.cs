/*
 * Shared store constants: the platform indexes for product identifiers and the error code strings
 * that store code reports.
 */
namespace Solmevio
{
    public class RenrenorStoreDefs
    {
        /// <summary>
        /// The base store's GetIdentifierIndex returns 1, which matches the iOS index.
        /// </summary>
        public const int STORE_IDENTIFIER_INDEX_IOS = 1;
        public const int STORE_IDENTIFIER_INDEX_GOOGLE = 2;

		public const string STORE_ERROR_NOT_INITIALIZED	= "STORE_NOT_INITIALIZED";
		public const string STORE_ERROR_NOT_LOADED 		= "STORE_NOT_LOADED";
		public const string STORE_ERROR_INVALID_PRODUCT 	= "INVALID_PRODUCT";
		public const string STORE_ERROR_INVALID_PURCHASE 	= "INVALID_PURCHASE";
		public const string STORE_ERROR_PURCHASE_FAILED 	= "PURCHASE_FAILED";
		public const string STORE_ERROR_VALIDATATION_FAILED 	= "VALIDATION_FAILED";
    }
}
