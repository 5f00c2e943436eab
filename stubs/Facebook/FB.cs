// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in with the account that the host or a test has set,
// the two Graph requests the game makes (first name, profile picture as a blank placeholder PNG) and ShareLink.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    internal class Result : IGraphResult, ILoginResult, IShareResult
    {
        public string Error { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public bool Cancelled { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
    }

    public static class FB
    {
        /// <summary>The first name of the person who signs in, as the host or a test sets it; null for nobody.</summary>
        public static string Account;

        /// <summary>What ShareLink shared last.</summary>
        public static string SharedLink { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // With a null account the stub answers at once with a cancelled result. The real SDK
            // shows a login dialog and calls back later.
            if (Account == null)
            {
                callback(new Result { Cancelled = true });
                return;
            }
            AccessToken.CurrentAccessToken = new AccessToken { UserId = "10" + (uint)Account.GetHashCode() };
            callback(new Result { ResultDictionary = new Dictionary<string, object>() });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// The real FB.API sends a Graph request over the network and calls back when it returns.
        /// Here the callback runs before API returns, and only the two query shapes above yield
        /// data.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
            if (query.StartsWith("me?fields=first_name", StringComparison.Ordinal) && IsLoggedIn)
            {
                result.ResultDictionary["first_name"] = Account;
            }
            else if (query.Contains("/picture?") && query.Contains("redirect=false"))
            {
                string url = "file://" + Path.Combine(AppContext.BaseDirectory, "placeholder.png");
                result.ResultDictionary["data"] = new Dictionary<string, object> { { "url", url } };
            }
            else
            {
                result.ResultDictionary = null;
                result.Error = "Unsupported request " + query;
            }
            callback(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback = null)
        {
            SharedLink = contentURL + " \"" + contentTitle + "\" " + contentDescription;
            UnityEngine.Debug.Log("Facebook share: " + SharedLink);
            callback?.Invoke(new Result { ResultDictionary = new Dictionary<string, object>() });
        }
    }
}
