using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Types;
using Solmevio.Utils.Extensions;
namespace Solmevio.Managers
{
    //Renrenor WebServer Manager Helper Structs and Classes
        public struct RenrenorWebServerConfig
        {
            public bool bSignedRequestEnabled;
            public bool bCompressionEnabled;
            public float fDefaultMinSizeCompression;
            public float fDefaultTimeout;
            public string sSecret;
            public string sSignMethod;
            public float fLagTolerance;
            public Dictionary<string,string> lDefaultParams;


            /// <summary>
            /// Initializes a new instance of the <see cref="RenrenorWebServerConfig"/> struct.
            /// </summary>
            /// <param name="sSecret">S secret.</param>
            /// <param name="fDefaultTimeout">F default timeout.</param>
            public RenrenorWebServerConfig(string sSecret, float fDefaultTimeout = 5,float fLagTolerance = 1,Dictionary<string,string> lDefaultParams = null,bool bSignedRequestEnabled = true,string sSignMethod = "md5",bool bCompressionEnabled = false,float fDefaultMinSizeCompression = 30)
            {
                this.sSecret = sSecret;
                this.fDefaultTimeout = fDefaultTimeout;
                this.fLagTolerance = fLagTolerance;
                this.lDefaultParams = lDefaultParams;
                this.bSignedRequestEnabled = bSignedRequestEnabled;
                this.sSignMethod = sSignMethod;
                this.bCompressionEnabled = bCompressionEnabled;
                this.fDefaultMinSizeCompression = fDefaultMinSizeCompression;
            }

            /// <summary>
            /// Loads the defaults.
            /// </summary>
            public void LoadDefaults()
            {
                this.bSignedRequestEnabled = true;
                this.bCompressionEnabled = false;
                this.fDefaultTimeout = 5;
                this.sSecret = "secret";
                this.sSignMethod = "md5";
                this.fLagTolerance = 1;
            }

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents the current <see cref="Solmevio.Managers.RenrenorWebServerConfig"/>.
            /// </summary>
            /// <returns>A <see cref="System.String"/> that represents the current <see cref="Solmevio.Managers.RenrenorWebServerConfig"/>.</returns>
            public string ToString()
            {
                string sResult = "sSecret: " + this.sSecret;
                return sResult;
            }
        }
    
}
