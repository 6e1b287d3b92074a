// Stand-in for the Facebook SDK's result types (Facebook.Unity; outside sign-in service, not available here): what each call hands back to its callback, and the login's token, kept in the app's data folder.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
    }

    internal class LocalResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public Texture2D Texture { get; private set; }
        public IEnumerable<string> To { get; private set; }

        internal static LocalResult Ok(string sRawResult)
        {
            return new LocalResult { RawResult = sRawResult };
        }

        internal static LocalResult Fail(string sError)
        {
            Dictionary<string, object> dError = new Dictionary<string, object> { { "message", sError } };
            return new LocalResult { Error = sError, RawResult = LocalGraph.Json(new Dictionary<string, object> { { "error", dError } }) };
        }

        internal static LocalResult Picture(Texture2D pTexture)
        {
            return new LocalResult { RawResult = string.Empty, Texture = pTexture };
        }

        internal static LocalResult Request(string sRequestId, List<string> lTo)
        {
            string sRaw = LocalGraph.Json(new Dictionary<string, object> { { "request", sRequestId }, { "to", lTo } });
            return new LocalResult { RawResult = sRaw, To = lTo };
        }
    }

    /// <summary>
    /// The login's token, kept on the device as the SDK keeps it (a file in the app's data folder): a login lasts until a
    /// logout, across starts.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return File.Exists(TokenFile) ? new AccessToken(File.ReadAllText(TokenFile)) : null; }
            internal set
            {
                if (value == null)
                    File.Delete(TokenFile);
                else
                    File.WriteAllText(TokenFile, value.UserId);
            }
        }

        private static string TokenFile
        {
            get { return Path.Combine(Application.persistentDataPath, "facebook_token"); }
        }

        public string UserId { get; private set; }

        internal AccessToken(string sUserId)
        {
            UserId = sUserId;
        }
    }
}
