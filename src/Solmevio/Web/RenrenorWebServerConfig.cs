using System.Collections.Generic;

namespace Solmevio.Web
{
    /// <summary>
    /// As a struct, default(RenrenorWebServerConfig) leaves every field zero or null. Call the
    /// constructor or LoadDefaults before use.
    /// </summary>
    public struct RenrenorWebServerConfig
    {
        public bool bSignedRequestEnabled;			// Switches authentication via secret signature for signing every request
        public bool bCompressionEnabled;			// Switches automatic response payload compression
        public float fDefaultMinSizeCompression;    // Minimum payload size for compression. Payloads under this threshold would be less convenient to decompress than to transfer uncompressed - since decompression has a fixed time cost and compression shouldn't be abused for smaller packets.
        public float fDefaultTimeout;				// Default timeout for Web Requests (in seconds)
        public string sSecret;						// Secret key, used to sign every request; This should match the value defined on the web server.
        public string sSignMethod;			        // Hashing function used for generating the signatures. Default: md5. This should match the value defined on the web server.
        public float fLagTolerance;                 // Indicates how many seconds to wait while looking for a newer version of the data, after a request has expired (fTimeOut). Should match the value defined on the web server, to prevent disagreement between client and server on expired requests.
        public Dictionary<string, string> lDefaultParams;

        /// <summary>
        /// lDefaultParams is kept by reference, so copies of this struct share one dictionary, and
        /// later edits to it show in all of them.
        /// </summary>
        public RenrenorWebServerConfig(string  sSecret,
                                    float fDefaultTimeout = 5.0f,
                                    float fLagTolerance = 1.0f,
                                    Dictionary<string, string> lDefaultParams = null,
                                    bool  bSignedRequestEnabled = true,
                                    string sSignMethod = "md5",
                                    bool  bCompressionEnabled = false,
                                    float fDefaultMinSizeCompression = 30.0f)
        {
            this.sSecret                    = sSecret;
            this.fDefaultTimeout            = fDefaultTimeout;
            this.fLagTolerance              = fLagTolerance;
            this.lDefaultParams             = lDefaultParams;
            this.bSignedRequestEnabled      = bSignedRequestEnabled;
            this.sSignMethod                = sSignMethod;
            this.bCompressionEnabled        = bCompressionEnabled;
            this.fDefaultMinSizeCompression = fDefaultMinSizeCompression;
        }

        /// <summary>
        /// Resets signing, compression, timeout, secret, sign method and lag tolerance only.
        /// lDefaultParams and fDefaultMinSizeCompression keep their current values.
        /// </summary>
        public void LoadDefaults()
        {
            bSignedRequestEnabled       = true;
            bCompressionEnabled         = false;
            fDefaultTimeout             = 5.0f;
            sSecret                     = "secret";
            sSignMethod                 = "md5";		
            fLagTolerance				= 1.0f;
        }
        
        /// <summary>
        /// The secret is printed only when null or empty. Any other value shows as "***", so
        /// logging this never reveals a set secret.
        /// </summary>
        public override string ToString() { string sResult = "sSecret: " + (string.IsNullOrEmpty(sSecret) ? sSecret : "***"); return sResult; }
    }
}
